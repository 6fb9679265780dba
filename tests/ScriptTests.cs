/*
 * Checks two scripts without a scene: GALTENOR.MouseInput, which turns from the mouse axes only
 * while the cursor is locked, and ScreenLayout, which scales positions and rects to the screen
 * size. Both tests put the shared screen and input state back before asserting.
 */
using UnityEngine;
using Xunit;

public class ScriptTests
{
	[Fact]
	public void MouseInputTurnsOnlyWhileTheCursorIsLockedAndClampsPitch ()
	{
		GALTENOR.MouseInput mouse = new GALTENOR.MouseInput();
		Input.axes["Mouse X"] = 2;
		Input.axes["Mouse Y"] = -100;
		Screen.lockCursor = false;
		Assert.Equal(Vector3.zero, mouse.getQuaternion().eulerAngles);
		Screen.lockCursor = true;
		Vector3 angles = mouse.getQuaternion().eulerAngles;
		Screen.lockCursor = false;
		Input.axes.Clear();
		// Mouse X 2 gives yaw 5, and the pitch from Mouse Y -100 is clamped at 89.
		Assert.Equal(89, angles.x, 3);
		Assert.Equal(5, angles.y, 3);
	}

	[Fact]
	public void ScreenLayoutScalesToTheScreen ()
	{
		Screen.width = 1280;
		Screen.height = 960;
		Vector2 pos = ScreenLayout.NormalViewPos(new Vector2(0.5f, 0.25f));
		Rect rect = ScreenLayout.QuakeRect(400, 40, 160, 20);
		Screen.width = 640;
		Screen.height = 480;
		// At 1280 by 960, the point (0.5, 0.25) maps to (640, 240), and the rect doubles in every
		// value.
		Assert.Equal(new Vector2(640, 240), pos);
		Assert.Equal(new Rect(800, 80, 320, 40), rect);
	}
}
