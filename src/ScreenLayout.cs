/*
 * Maps 0 to 1 view fractions to pixels, and scales rectangles laid out for 640×480 to the screen:
 * left 320 at 1280 wide becomes 640.
 */
using UnityEngine;
using System;

[Serializable]
public class ScreenLayout : MonoBehaviour
{
	static public Vector2 NormalViewPos (Vector2 pos)
	{
		return new Vector2(pos.x * Screen.width, pos.y * Screen.height);
	}
	
	
	static public Rect QuakeRect (float left, float top, float width, float height)
	{
		float scaleX = Screen.width / 640f;
		float scaleY = Screen.height / 480f;
		
		return new Rect(left * scaleX, top * scaleY, width * scaleX, height * scaleY);
	}
	
	
}
