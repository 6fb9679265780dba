/*
 * Adds mouse movement to pitch and yaw angles while the cursor is locked, and returns them as a
 * rotation with no roll.
 */
using UnityEngine;

namespace GALTENOR
{
	[System.Serializable]
	public class MouseInput
	{
		public float x, y, smooth_x, smooth_y, vec_x, vec_y, hor, ver, sens = 2.5F, smoothTime = 0.1F;

		public Quaternion getQuaternion()
		{	
			if (Screen.lockCursor)
			{
				x -= Input.GetAxis("Mouse Y") * sens;
				y += Input.GetAxis("Mouse X") * sens;
				
				// Keeps pitch within 89 degrees either way, short of straight up or down.
				x = Mathf.Clamp(x, -89, 89);
			}
			
			return Quaternion.Euler(x, y, 0);
		}
	}
}
