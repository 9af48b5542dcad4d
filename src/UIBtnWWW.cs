using UnityEngine;

/// <summary>
/// this button would use the url for anthor webpage.
/// </summary>
[AddComponentMenu("EZ GUI/Controls/Weblink Button")]
public class UIBtnWWW : UIButton
{
	/// <summary>
	///  external url
	/// </summary>
	public string		URL;

	public override void OnInput( ref POINTER_INFO ptr )
	{
		if ( deleted )
			return;
		// Base handling runs before the enabled check, so state still updates when disabled or
		// hidden, but no link opens then.
		base.OnInput( ref ptr );

		if ( ! m_controlIsEnabled || IsHidden() )
			return;

		// DoURL is scheduled by method name after delay seconds, so renaming DoURL silently stops
		// the link opening.
		if ( ptr.evt == whenToInvoke )
		{
			// delayed invoke, for sound
			base.Invoke( "DoURL", delay );
		}
	}
	
	/// <summary>
	///  do the action for this event 
	/// </summary>
	protected void DoURL()
	{
		Application.OpenURL( URL );
	}

	/// <summary>
	/// Copy the specified s.
	/// </summary>
	/// <param name='s'>
	/// S.
	/// </param>
	public override void Copy( SpriteRoot s )
	{
		// The one-argument form copies with every flag.
		Copy( s, ControlCopyFlags.All );
	}

	/// <summary>
	/// Copy the specified s and flags.
	/// </summary>
	/// <param name='s'>
	/// S.
	/// </param>
	/// <param name='flags'>
	/// Flags.
	/// </param>
	public override void Copy( SpriteRoot s, ControlCopyFlags flags )
	{
		base.Copy( s, flags );

		// Only another UIBtnWWW carries a URL; other sources copy just the base fields.
		if ( ! ( s is UIBtnWWW ) )
			return;
		UIBtnWWW newControl = (UIBtnWWW)s;

		// The URL is copied only when the Settings flag is set.
		if ( ( flags & ControlCopyFlags.Settings ) == ControlCopyFlags.Settings )
		{
			URL = newControl.URL;
		}
	}

	/// <summary>
	/// Create the specified name with pos.
	/// </summary>
	/// <param name='name'>
	/// Name.
	/// </param>
	/// <param name='pos'>
	/// Position.
	/// </param>
	public static new UIBtnWWW Create( string name, Vector3 pos )
	{
		GameObject goNew = new GameObject( name );
		goNew.transform.position = pos;
		return (UIBtnWWW)( goNew.AddComponent( typeof( UIBtnWWW ) ) );
	}

	/// <summary>
	/// Create the specified name with pos and rotation.
	/// </summary>
	/// <param name='name'>
	/// Name.
	/// </param>
	/// <param name='pos'>
	/// Position.
	/// </param>
	/// <param name='rotation'>
	/// Rotation.
	/// </param>
	public static new UIBtnWWW Create( string name, Vector3 pos, Quaternion rotation )
	{
		GameObject goNew = new GameObject( name );
		goNew.transform.position = pos;
		goNew.transform.rotation = rotation;
		return (UIBtnWWW)( goNew.AddComponent( typeof( UIBtnWWW ) ) );
	}
}
