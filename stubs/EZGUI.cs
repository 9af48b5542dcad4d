// Replacement for the EZ GUI controls library, which can't be had here: only the members that src/
// calls, written from those callers.
using System;
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	// The sprite's UVs are built; a mirror that sees a change marks them for a rebuild.
	public bool uvsInitialized = true;
}

public class SimpleSprite : SpriteRoot
{
	public Vector2 lowerLeftPixel;
	public Vector2 pixelDimensions;
}

/// Records a sprite's settings so that a later change can be told; SpriteRoot holds none of its own.
public class SpriteRootMirror
{
	public virtual void Mirror(SpriteRoot s)
	{
	}

	public virtual bool DidChange(SpriteRoot s)
	{
		return false;
	}
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP
	}

	public INPUT_EVENT evt;
}

public enum CONTROL_STATE
{
	NORMAL,
	ACTIVE
}

[Flags]
public enum ControlCopyFlags
{
	Settings = 1,
	All = ~0
}

public class UIManager : MonoBehaviour
{
	public enum RAY_ACTIVE_STATE
	{
		Inactive,
		Momentary,
		Constant
	}

	public static UIManager instance;
	public RAY_ACTIVE_STATE RayActive;

	void Awake()
	{
		instance = this;
	}
}

public class UIButton : SpriteRoot
{
	public bool deleted;
	protected bool m_controlIsEnabled = true;
	bool m_hidden;
	public bool repeat;
	public CONTROL_STATE controlState;
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public float delay;

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	// The state follows the pointer even when the control is disabled or hidden.
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
			controlState = CONTROL_STATE.ACTIVE;
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
			controlState = CONTROL_STATE.NORMAL;
	}

	public virtual void Copy(SpriteRoot s)
	{
		Copy(s, ControlCopyFlags.All);
	}

	public virtual void Copy(SpriteRoot s, ControlCopyFlags flags)
	{
		UIButton b = s as UIButton;
		if (b == null || (flags & ControlCopyFlags.Settings) != ControlCopyFlags.Settings)
			return;
		repeat = b.repeat;
		whenToInvoke = b.whenToInvoke;
		delay = b.delay;
	}
}
