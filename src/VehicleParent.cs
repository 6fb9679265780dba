using UnityEngine;

/// <summary>
/// The vehicle's state that the camera, the doors, the menu and the HUD read and set. Its speeds
/// come from its rigidbody's velocity in the vehicle's own axes.
/// </summary>
public class VehicleParent : MonoBehaviour {
	// Camera
	public float camZoom;
	public float camAngleChange;
	public bool camRoll;
	public bool rollCrash;
	public Vector3 camBack;
	public Vector3 camForward;
	public Transform norm; // The camera aligns to it.
	public Transform[] wheels;
	
	// State
	public AudioSource hitSource;
	public bool crashing;
	public bool boosting;
	public bool oneGrounded;
	public bool inWater;
	public float volumeFactor = 1;
	public Vector3 normalAverage = Vector3.up;
	
	// Speeds, set each FixedUpdate
	public float velMag;
	public float forwardSpeed;
	public float sideSpeed;
	public float upSpeed;
	
	// Controls
	public DrivingMode drivingmode = DrivingMode.NoControl;
	public bool wantsToBeOn;
	public bool handbrake = true;
	public bool autoShift = true;
	public int boostType;
	public bool ignition;
	public float boostBurnRate = 1;
	public float boostPower = 0.5f;
	
	public virtual void FixedUpdate () {
		Vector3 velocity = rigidbody.velocity;
		velMag = velocity.magnitude;
		forwardSpeed = Vector3.Dot(velocity , transform.forward);
		sideSpeed = Vector3.Dot(velocity , transform.right);
		upSpeed = Vector3.Dot(velocity , transform.up);
	}
}
