/*
 * Runs HTTP GET and POST requests through one lazily created shared instance. Post and Get return
 * coroutines, so they must be run as coroutines for their polling wait to happen. Each polls its
 * request every yieldWait seconds until it finishes or waitTime seconds pass. HandleLogic then
 * turns the reply into a code and message, logs it, raises OnCommonLogic and calls success or
 * fail.
 */
using System;
using System.Collections;
using UnityEngine;

public class HttpRequest {
  private HttpRequest() {
  }
  private static HttpRequest instance;
  private static readonly object lockHelper = new System.Object();

  public static HttpRequest Instance {
    get {
      if (instance == null) {
        lock (lockHelper) {
          if (instance == null) {
            instance = new HttpRequest();
          }
        }
      }
      return instance;
    }
    // Assignments to Instance are ignored.
    set { }
  }
  
  public float waitTime = 10;
  public float yieldWait = 0.5f;
  public Action<string> OnCommonLogic = delegate(string param) { };

  public IEnumerator Post(string url, WWWForm wwwForm, Action<string> success = null, Action<string> fail = null) {
    WWW player_post = new WWW(url, wwwForm);
    // With waitTime 10 at Time.time 3, stop is 13; a request still running after that reaches
    // HandleLogic unfinished and gets code "100".
    float stop = Time.time + waitTime;
    while (!player_post.isDone && stop > Time.time) {
      yield return new WaitForSeconds(yieldWait);
    }
    HandleLogic(player_post, success, fail);
    player_post.Dispose();
  }

  public IEnumerator Get(string url, string param, Action<string> success = null, Action<string> fail = null) {
    // The parameters are appended with no separator, so param must carry its own leading "?" and
    // encoding.
    WWW player_get = new WWW(url + param);
    float stop = Time.time + waitTime;
    while (!player_get.isDone && stop > Time.time) {
      yield return new WaitForSeconds(yieldWait);
    }
    HandleLogic(player_get, success, fail);
    player_get.Dispose();
  }

  private void HandleLogic(WWW www, Action<string> success = null, Action<string> fail = null) {
    string _code = string.Empty;
    string _msg = string.Empty;
    // Checks run in order, so a transport error wins over any body text, and only the first
    // matching prefix applies.
    if (!www.isDone) {
      _code = "100";
      _msg = "An error occured while retrieving data from server.";
    } else if (www.error != null) {
      _code = "110";
      _msg = "There was an error getting info: " + www.error;
    } else if (www.text.StartsWith("<br />")) {
      _code = "-2";
      _msg = "Some error in script!" + www.text;
    } else if (www.text.StartsWith("<html>")) {
      _code = "-3";
      _msg = "Some Unknown error!" + www.text;
    } else if (www.text.StartsWith("Error|")) {
      // "Error|-1|x" yields code "-1"; a reply of just "Error|" yields an empty code, which still
      // goes to fail.
      string code = www.text.Split('|')[1];
      if (code.Equals("-1")) {
        _code = code;
        _msg = "ErrorThe SecretKey provided is different compared to the one in the database.";
      } else {
        _code = code;
        _msg = "ErrorSome Other Error!" + code;
      }
    } else if (www.text.StartsWith("Info|")) {
      // "Info|done" gives code "0" and message "done", the only path that reaches success.
      string msg = www.text.Split('|')[1];
      _code = "0";
      _msg = msg;
    }
    // A reply matching no prefix keeps an empty code and message, so fail is called with an empty
    // string.
    Debug.LogError(_msg);
    OnCommonLogic(_msg);
    if (_code.Equals("0")) {
      if (success != null) {
        success(_msg);
      }
    } else {
      if (fail != null) {
        fail(_msg);
      }
    }
  }
}
