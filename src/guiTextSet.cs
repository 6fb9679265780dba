using UnityEngine;

public class guiTextSet : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// The leading newline leaves the first line of the hint blank.
		guiText.text = "\nArrow Keys: Move\nLeft Shift: Sneak\nZ: Use Switch\nX: Attract Attention";
	}
}
