/*
 * Bundles a game key, a user ID and a redeem key, all set through the constructor and read-only
 * outside it. Each private setter stores its value and then raises the matching static callback,
 * so every listener hears about every instance ever built. The callbacks start as empty delegates,
 * so assigning with no subscribers does nothing.
 */
using System;
using UnityEngine;

public class GiftModuleIDClass {
  /// <summary>
  /// Assigns in a fixed order, so listeners fire for the game key, then the user ID, then the
  /// redeem key.
  /// </summary>
  public GiftModuleIDClass(string giftModule_GameUniqueKeyId, string userUniqueID, string redeemCDKey) {
    GiftModule_GameUniqueKeyId = giftModule_GameUniqueKeyId;
    UserUniqueID = userUniqueID;
    RedeemCDKey = redeemCDKey;
  }
  public static Action<string> OnSetGameUniqueKeyId = delegate(string obj) { };
  private string giftModule_GameUniqueKeyId;

  public string GiftModule_GameUniqueKeyId {
    get { return giftModule_GameUniqueKeyId; }
    private set {
      giftModule_GameUniqueKeyId = value;
      OnSetGameUniqueKeyId(value);
    }
  }

  public static Action<string> OnSetUserUniqueID = delegate(string obj) { };
  private string userUniqueID;

  public string UserUniqueID {
    get { return userUniqueID; }
    private set {
      userUniqueID = value;
      OnSetUserUniqueID(value);
    }
  }

  public static Action<string> OnSetRedeemCDKey = delegate(string obj) { };
  private string redeemCDKey;

  public string RedeemCDKey {
    get { return redeemCDKey; }
    private set {
      redeemCDKey = value;
      OnSetRedeemCDKey(value);
    }
  }
}
