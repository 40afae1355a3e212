/*
 * Adds to UnityEngine.GUI a static double-scale mode for large mobile screens, plus helpers that
 * draw sprites. EnableRetina sets the retina flag and installs a cached 2x GUI matrix. Scale,
 * Width and Height all derive the logical GUI size from that flag. The sprite helpers turn a
 * sprite's pixel rectangle inside its texture into normalized UV coordinates for
 * DrawTextureWithTexCoords.
 */
using UnityEngine;

public class GUI : UnityEngine.GUI
{
	static bool retina = false;
	
	private static Matrix4x4 retinaMatrix = Matrix4x4.zero;
	public static Matrix4x4 RetinaMatrix
    {
        get
        {
            // The zero matrix means not built yet. ScaleAroundPivot changes the current GUI
            // matrix, which is then read back and cached, so the cached value includes whatever
            // matrix was active the first time it was read.
            if (retinaMatrix == Matrix4x4.zero)
            {
                UnityEngine.GUIUtility.ScaleAroundPivot((Vector2.one * 2.0f), Vector2.zero);
                retinaMatrix = matrix;
            }
            return retinaMatrix;
        }
    }

    public static void EnableRetina()
    {
		// On platforms that are not mobile, neither the flag nor the matrix is changed, so Scale
		// stays 1.
		if (Application.isMobilePlatform)
		{
			// ipad retina fix:
			if (Screen.width > 1024 || Screen.height > 1024)
			{
	        	retina = true;
				matrix = RetinaMatrix;
			}
			else
			{
				retina = false;
			}
		}
    }
    
	public static bool IsRetinaEnabled
    {
        get { return retina; }
    }
    
    public static float Scale
    {
        get { return retina ? 2 : 1; }
    }
    
    public static int Width
    {
		// Uses integer division: a screen 2048 wide with retina on gives a GUI width of 1024.
		get { return Screen.width / (int)Scale; }
    }
    
    public static int Height
    {
		get { return Screen.height / (int)Scale; }
    }

    public static void DrawSprite(Rect rect, Sprite sprite)
    {
		Texture texture = sprite.texture;
		Rect textureRect = sprite.textureRect;
		// A 64 by 64 sprite at (128,0) inside a 512 by 512 texture gives the UV rectangle (0.25,
		// 0, 0.125, 0.125).
		Rect uvRect = new Rect( textureRect.x / texture.width,
		                        textureRect.y / texture.height,
		                        textureRect.width / texture.width,
	    	                    textureRect.height / texture.height);
      
    	DrawTextureWithTexCoords(rect, texture, uvRect);
    }
    
    public static bool Button(Rect rect, Sprite sprite, GUIStyle style = null)
    {
        DrawSprite(rect, sprite);
        // The sprite is drawn first, and then a button with no text is placed over it to catch the
        // click; the style decides whether the button paints anything over the sprite.
        return GUI.Button(rect, string.Empty, style);
    }
    
    public static void DrawSpriteWithTexOffset(Rect rect, Sprite sprite, Vector2 texOffset)
    {
		Texture texture = sprite.texture;
		Rect textureRect = sprite.textureRect;
		Rect uvRect = new Rect( textureRect.x / texture.width,
		                        textureRect.y / texture.height,
		                        textureRect.width / texture.width,
	    	                    textureRect.height / texture.height);

		// The offset is measured in sprite sizes, so (1,0) moves the sampled window one sprite
		// width to the right in the texture.
		Rect uvRectWithOffset = new Rect(  uvRect.position.x + texOffset.x * uvRect.width
			                             , uvRect.position.y + texOffset.y * uvRect.height
			                             , uvRect.width
			                             , uvRect.height);

		DrawTextureWithTexCoords(rect, texture, uvRectWithOffset);
    }

	public static void Label(Rect rect, string text, Vector2 shadowOffset, Color shadowColor, GUIStyle style)
	{
		// The style is changed in place, so its text color is saved here and restored after the
		// shadow is drawn in the shadow color; the real text is then drawn on top.
		Color tmp = style.normal.textColor;
		
		style.normal.textColor = shadowColor;
		Rect shadowRect = rect;
		shadowRect.position += shadowOffset;
		Label(shadowRect, text, style);

		style.normal.textColor = tmp;
		Label(rect, text, style);
	}
}
