/*
 * Turns camRoot by mouse movement while the cursor is locked, adding input scaled by sensitivity
 * to the stored pitch and yaw.
 */
using UnityEngine;

public class MouseMovement : MonoBehaviour {
	public int sensitivity =5;
	
	public float xRotation;
	public float yRotation;
		
	public float xRotationCurrent;
	public float yRotationCurrent;
		
	public float xRotationV;
	public float yRotationV;
	
	public float damp;
	
	public GameObject camRoot;
	
	public virtual void Start () {
	
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if(!Screen.lockCursor) return;
		// Subtracted so that moving the mouse up lowers the x angle, which tilts the view up.
		xRotation -= Input.GetAxis("Mouse Y")*sensitivity;
		yRotation += Input.GetAxis("Mouse X")*sensitivity;
		
		camRoot.transform.rotation = Quaternion.Euler(xRotation , yRotation , 0);

	}
}
