/*
 * Snapshots a SimpleSprite's pixel rectangle on top of the base mirrored state, so later frames
 * can detect edits. Both methods cast their argument to SimpleSprite and throw on any other sprite
 * type.
 */
using UnityEngine;

/// A concrete mirrorer for SimpleSprites.
public class SimpleSpriteMirror : SpriteRootMirror {

	public SimpleSpriteMirror() : base() {
	}
	
	public override void Mirror( SpriteRoot s )
	{
		base.Mirror( s );
		lowerLeftPixel = ((SimpleSprite)s).lowerLeftPixel;
		pixelDimensions = ((SimpleSprite)s).pixelDimensions;	
	}
	
	public Vector2 lowerLeftPixel;
	public Vector2 pixelDimensions;
	
	public override bool DidChange( SpriteRoot s )
	{

		// A base-level change returns at once without clearing uvsInitialized.
		if( base.DidChange( s ) )
			return true;
		
		// A moved or resized pixel rectangle clears uvsInitialized before reporting the change.
		if( ((SimpleSprite)s).lowerLeftPixel != lowerLeftPixel )
		{
			s.uvsInitialized = false;
			return true;
		}
		
		if( ((SimpleSprite)s).pixelDimensions != pixelDimensions )
		{
			s.uvsInitialized = false;
			return true;
		}
			
		return false;
		
	}
	
	
}
