/*
 * Keeps a camera trailing a vehicle. Awake creates four chained helper transforms and a fifth,
 * free-standing one. Start re-applies the chain layout whenever the target changes, and Update and
 * FixedUpdate call it every step to check for that change. Update reads the stick and buttons,
 * sets the chain's distance, field of view and look-back yaw, and toggles the mode and the
 * position. FixedUpdate moves the root of the chain to the vehicle's centre of mass and turns it.
 * In the chase view it then eases the camera toward the last helper; otherwise it parents the
 * camera to the vehicle. Update and FixedUpdate share camAxis, lookForward, locked, pos and mode.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour {
	// Position
	private float delta;
	private float fixedDelta;
	public Transform target;
	public Transform target_old; // Only because we need to update camera relations in the editor...

	
	// Customization variables
	public bool mode; // false = behind , true = helicopter
	/// <summary>
	/// 0 uses the follower chain. Any other value parents the camera to the vehicle, and only 1
	/// sets its local position from camBack or camForward. The button toggles between 0 and 1.
	/// </summary>
	public int pos;
	/// <summary>
	/// Scales how far upSpeed and sideSpeed turn the in-car view.
	/// </summary>
	public float autoLook = 1.0f;
	
	// Script state
	private bool locked = true;
	
	// The distance and FOV values...
	public float distance = 9;
	/// <summary>
	/// Distance including the current vehicle's camZoom, recorded in Start. The crash pull-in in
	/// Update eases back toward it.
	/// </summary>
	private float initialDistance;
	/// <summary>
	/// Read from the camera in Awake; the field of view eases back to it whenever the vehicle is
	/// not boosting.
	/// </summary>
	private float initialFOV;
	public float boostFOV = 80;	
	
	// The angle values
	public float angle = 25;
	/// <summary>
	/// Pitch of follower4; it tilts the view back down after angle lifts follower2.
	/// </summary>
	public float angle2 = -15;
	/// <summary>
	/// Helicopter mode turns follower2 by this many degrees of yaw at full horizontal stick, and
	/// follower4 by modeAngle2 degrees of pitch at full vertical stick.
	/// </summary>
	public float modeAngle = 135;
	public float modeAngle2 = 40;
	/// <summary>
	/// Degrees the in-car view turns at full stick on either axis.
	/// </summary>
	public float inCarAngle = 60;
	
	// The main follower
	public Transform follower; // Shared
	/// <summary>
	/// The tempFollow objects hold the GameObjects that Awake creates; only their transforms are
	/// used elsewhere.
	/// </summary>
	private GameObject tempFollow;
	public Transform follower2; // Shared
	private GameObject tempFollow2;
	public Transform follower3; // Shared
	private GameObject tempFollow3;
	public Transform follower4; // Shared
	private GameObject tempFollow4;
	/// <summary>
	/// Follows the target's position every FixedUpdate and slowly turns toward norm's forward. It
	/// is the in-car parent for vehicles with at most one wheel.
	/// </summary>
	private Transform perspective;
	private GameObject tempPerspective;
	// locomotive    >    follower - follower2 - follower3 - follower4    >    camera
	// helicopter    >   perspective

	
	// Lerp/Slerp values
	private float lerpSpeed;
	/// <summary>
	/// Smoothed up vector used for the look rotations. upDirectionLerpless holds the same value
	/// unsmoothed and gives the direction of the ground raycast.
	/// </summary>
	private Vector3 upDirection;
	private Vector3 upDirectionLerpless;
	/// <summary>
	/// Heading that the follower turns toward while unlocked. While locked and faster than 5 units,
	/// it is reset to target.forward.
	/// </summary>
	private Vector3 unlockedDirection;
	private float lockDirLerp;
	
	/// <summary>
	/// moveLerp runs from 1 to 10 with the horizontal stick; moveLerp2 is 1 or 0.2. Both scale how
	/// fast the camera closes in on follower4.
	/// </summary>
	private float moveLerp = 1;
	private float moveLerp2 = 1;
	
	// Private customization variables
	private bool lookForward = true;
	/// <summary>
	/// lookForward is the direction the camera actually uses; wantsLookForward is the requested
	/// one, and it is copied over only under the rules in Update.
	/// </summary>
	private bool wantsLookForward = true;
	
	// Controller values...
	private VehicleParent targetScript;
	private Vector2 camAxis;
	private bool lookBackButton;
	private bool lookBackButtonDown;

	// Use this for initialization
	public virtual void Start () {
		// Start is also called from Update and FixedUpdate. It does work only when target is set and
		// differs from target_old, so the VehicleParent offsets are added once per new target, and
		// the previous target's come off.
		if(target != target_old && target){ // Update...
		
		// Target changed...
		if(targetScript){
			// Removes the previous target's offsets before the new ones are added. For example,
			// with initialDistance 12 and an old camZoom of 3, distance becomes 9; a new camZoom
			// of 2 then makes it 11.
			distance = initialDistance - targetScript.camZoom;
			angle -= targetScript.camAngleChange;
			angle2 += targetScript.camAngleChange;
		}
		// If the target has no VehicleParent, targetScript is null and the next line throws a
		// NullReferenceException.
		targetScript = ((VehicleParent)(target.GetComponent(typeof(VehicleParent))));

		distance += targetScript.camZoom;
		angle += targetScript.camAngleChange;
		angle2 -= targetScript.camAngleChange;
		
			// Follower 0
			follower.localPosition = Vector3.zero;
			follower.localEulerAngles = Vector3.zero;
			
			// Follower 2
			follower2.parent = follower;
			follower2.localPosition = Vector3.zero;
			follower2.localEulerAngles = new Vector3(angle , 0 , 0);
			
			// Follower 3
			follower3.parent = follower2;
			follower3.localPosition = new Vector3(0 , 0 , -distance);
			initialDistance = distance;
			follower3.localEulerAngles = Vector3.zero;
			
			// Follower 4
			follower4.parent = follower3;
			follower4.localPosition = Vector3.zero;
			follower4.localEulerAngles = new Vector3(angle2 , 0 , 0);

			// Up relations
			upDirection = target.up;
			upDirectionLerpless = upDirection;
			unlockedDirection = target.forward;
		}
	// Stored outside the if, so a null target is recorded too; assigning a vehicle again later
	// counts as a change.
	target_old=target;
	}
	
	
	
	// Update is called once per frame
	public virtual void Update () {
		Start();
		
		delta = ControlScript.delta;
		
		// Get axis
		camAxis = new Vector2(Input.GetAxis(ControlScript.camAxisXStatic), Input.GetAxis(ControlScript.camAxisYStatic)).normalized * Mathf.Clamp01(new Vector2(Input.GetAxis(ControlScript.camAxisXStatic), Input.GetAxis(ControlScript.camAxisYStatic)).magnitude);
		lookBackButton = Input.GetButton(ControlScript.lookBackButtonStatic);
		lookBackButtonDown = Input.GetButtonDown(ControlScript.lookBackButtonStatic);
		 
		// Follow the target
		if(target){
			// While the hit sound plays and the vehicle is crashing, distance eases toward
			// initialDistance-1 at rate delta. If the sound plays without a crash, distance eases
			// back at delta; if no sound plays, it eases back at 0.01*delta.
			if(targetScript.hitSource) {
				distance = Mathf.Lerp(distance , !targetScript.hitSource.isPlaying || !targetScript.crashing ?
				 initialDistance : initialDistance -1 , delta * (!targetScript.hitSource.isPlaying ? 0.01f : 1) ); 
			} else distance = initialDistance;
			// follower3 then moves 10% of delta of the way toward -distance each frame.
			follower3.localPosition = new Vector3(0 , 0 , Mathf.Lerp(follower3.localPosition.z , -distance , delta * 0.1f));
		}
		
		// Another lerp...
		
		lerpSpeed = Mathf.Min(1 , lerpSpeed + delta * 0.005f);
		
		// Behind camera
		if(target){
			float shiftedValue;
			Vector3 followerAngles;
			
			if(Input.GetButtonDown(ControlScript.changeCamModeButtonStatic) && pos == 0){
				mode = !mode;
			}
			
			camera.fieldOfView = Mathf.Lerp(camera.fieldOfView , !targetScript.boosting ? initialFOV : boostFOV , 0.003f * delta);
			
			if(pos == 0){ // There is only slow motion behind, not inside.
				// Slow motion effect based on position of the camera
				targetScript.volumeFactor = Mathf.Min(1 , Mathf.Max(0.3f , Vector3.Distance(this.transform.position , target.position) * 0.2f));
			
				// Behind camera
				if(!mode) {
					// The stick yaws up to ±90°, narrowing to ±45° as |y| reaches 1; pulling back
					// mirrors the yaw around 180. For example, (1,0) gives 90 and (0.5,-1) gives
					// 157.5.
					shiftedValue = 
					  camAxis.y >= 0 ? 
					  camAxis.x * (90 - 90 * Mathf.Abs(camAxis.y) * 0.5f)
					 :
					  180 - camAxis.x * (90 - 90 * Mathf.Abs(camAxis.y) * 0.5f);
					  
					followerAngles = follower2.localEulerAngles;
					followerAngles.y = shiftedValue;
					follower2.localEulerAngles = followerAngles;
					  
					followerAngles = follower2.localEulerAngles;
					followerAngles.x = angle;
					follower2.localEulerAngles = followerAngles;
					followerAngles = follower4.localEulerAngles;
					followerAngles.x = angle2;
					follower4.localEulerAngles = followerAngles;
				} else { // Helicopter camera
					followerAngles = follower2.localEulerAngles;
					followerAngles.x = angle + camAxis.y * 10;
					follower2.localEulerAngles = followerAngles;
					// Rotate the second "pull" rig so we don't see the surface of the ground.
					followerAngles = follower4.localEulerAngles;
					followerAngles.x = angle2 - camAxis.y * modeAngle2;
					follower4.localEulerAngles = followerAngles;
					shiftedValue = camAxis.x * modeAngle - // Controller input
					 ( lookForward && !lookBackButton ? 0 : 180); // Camera fully backwards? do that!
					followerAngles = follower2.localEulerAngles;
					followerAngles.y = shiftedValue;
					follower2.localEulerAngles = followerAngles;
				}
			}
			else targetScript.volumeFactor = 0.35f;
			
			// Look-back cases: the button held in the chase view, the button pressed inside,
			// already looking back with no horizontal stick, or the stick pulled back without a
			// full sideways push in the behind mode. Only reversing faster than 1 clears
			// wantsLookForward.
			if(	lookBackButton && pos == 0 ||
				lookBackButtonDown && pos > 0 ||
				!lookForward && camAxis.x == 0 ||
				!(camAxis.y >= 0) && !(Mathf.Abs(camAxis.x) >= 1) && !mode && pos == 0 ){
				if(!(targetScript.forwardSpeed >= -1)) wantsLookForward = false;
				if(Mathf.Abs(camAxis.x) == 0 || mode){
					// Helicopter turns on hard (REALLY HARD) press...
					shiftedValue = 180 + (!mode ? 0 : camAxis.x * modeAngle);
					followerAngles = follower2.localEulerAngles;
					followerAngles.y = shiftedValue;
					follower2.localEulerAngles = followerAngles;
				}
			}
			// Forward view is requested again when driving forward faster than 1, when the stick
			// is not pushed forward in the behind mode, or when the button is pressed inside while
			// looking back.
			if(targetScript.forwardSpeed > 1 || 
			   (camAxis.y <= 0 && !mode && pos==0) || (pos > 0 && lookBackButtonDown && !lookForward))
				wantsLookForward = true;
				
			// In the chase view, look-back only sticks while locked; unlocked always looks
			// forward.
			if(locked || pos>0) lookForward = wantsLookForward;
			else lookForward = true;
			
			if(Input.GetButtonDown(ControlScript.changeCamPosButtonStatic)){
				pos = pos == 0 ? 1 : 0;
				camera.nearClipPlane = pos > 0 ? 0.01f : 0.03f;
			}
		}
	}
	
	// FixedUpdate is called once per fixedDelta
	public virtual void FixedUpdate ()
	{
		// Same change check as in Update, so a target set between frames is laid out before
		// physics-rate positioning.
		Start();
		
		fixedDelta = ControlScript.fixedDelta;
		
		if(target){
			perspective.position = target.position;
			perspective.rotation = Quaternion.Lerp(perspective.rotation , Quaternion.LookRotation(targetScript.norm.transform.forward , target.up) , 0.1f * fixedDelta);
			if(pos == 0){
	
				follower.gameObject.SetActive(true);
				follower2.gameObject.SetActive(true);
				follower3.gameObject.SetActive(true);
				follower4.gameObject.SetActive(true);
				
				
				// Clears any parent left by the in-car view, so the chase camera moves in world
				// space.
				this.transform.parent = null;

				
				// Control the cameras direction
				if(targetScript.oneGrounded || (!lookForward && !targetScript.inWater && !targetScript.crashing) ||
				( !targetScript.oneGrounded &&   (target.rigidbody.angularVelocity.sqrMagnitude >= 1 || Vector3.Dot(Vector3.up , target.up) <= 0.8f ||
				 Mathf.Abs(target.rigidbody.velocity.y) >= 30 || targetScript.inWater || targetScript.crashing) ) ||
				(camAxis.x != 0 || camAxis.y != 0 && !targetScript.crashing && !(target.rigidbody.angularVelocity.sqrMagnitude >= 1)) ){
					// Each change of locked restarts lerpSpeed at 0.
					if(!locked) lerpSpeed = 0;
					 locked = true;
				} else {
					if(locked) lerpSpeed = 0;
					locked = false;
				}
				// Full rate 1 only when locked and airborne, with no stick or look-back, and the
				// camera facing within the 0.7 dot of the target's forward. Otherwise 0.2.
				moveLerp2 = locked && !targetScript.oneGrounded && camAxis.x == 0 && camAxis.y == 0 && !lookBackButton && !(Vector3.Dot(target.forward , this.transform.forward) <= 0.7f) ?
				 1 : 0.2f;
				
				// Without camRoll, or when crashing without rollCrash, the chain keeps world up
				// and follows only the target's yaw. Otherwise it aligns with normalAverage and
				// norm's rotation.
				if(!targetScript.camRoll || (!targetScript.rollCrash && targetScript.crashing) ){
					upDirection = Vector3.Lerp(upDirection , Vector3.up , 0.01f * fixedDelta);
					upDirectionLerpless = Vector3.up;
					
					follower.rotation = Quaternion.Lerp(follower.rotation , Quaternion.AngleAxis(target.eulerAngles.y , Vector3.up) , fixedDelta * 0.1f);
					follower.position = target.TransformPoint(target.rigidbody.centerOfMass);
				} else {
					upDirection = Vector3.Lerp(upDirection , targetScript.normalAverage , 0.01f * fixedDelta);
					upDirectionLerpless = targetScript.normalAverage;
					
					follower.rotation = Quaternion.Lerp(follower.rotation , targetScript.norm.transform.rotation , fixedDelta * 0.1f);
					follower.position = target.TransformPoint(target.rigidbody.centerOfMass);
				}
				// 0.1 when the velocity is mostly horizontal and within the 0.2 dot of the current
				// heading, otherwise 0.01.
				lockDirLerp = Mathf.Abs(Vector3.Dot(target.rigidbody.velocity.normalized , Vector3.up)) < 0.7f && Vector3.Dot(unlockedDirection , target.rigidbody.velocity.normalized) >= 0.2f ? 0.1f : 0.01f;
				// sqrMagnitude 25 means a speed above 5.
				if(target.rigidbody.velocity.sqrMagnitude > 25) {
					if(locked) unlockedDirection = target.forward;
					else unlockedDirection = Vector3.Lerp(unlockedDirection , target.rigidbody.velocity.normalized , lockDirLerp * fixedDelta);
				}
				if(!locked) follower.rotation = Quaternion.Lerp(follower.rotation , Quaternion.LookRotation(unlockedDirection , upDirection) , lerpSpeed * fixedDelta);

				// A stick x of 0.5 gives 5; zero gives the floor of 1.
				moveLerp = Mathf.Clamp(Mathf.Abs(camAxis.x)*10 , 1 , 10);
				
				
				// Grounded bob: follower2's pitch wobbles by up to 0.05° at sin(time*40), at full
				// strength from forwardSpeed 80.
				if(targetScript.oneGrounded) {
					Vector3 followerAngles = follower2.localEulerAngles;
					followerAngles.x = follower2.localEulerAngles.x + Mathf.Sin(Time.time * 40) * 0.05f * Mathf.Min(1 , Mathf.Abs(targetScript.forwardSpeed/80));
					follower2.localEulerAngles = followerAngles;
				}

				RaycastHit hit;
				// Lower
				float groundDistance = Mathf.Infinity; // Default
				// Casts down up to 3 units, only while locked. Ground closer than 3 pushes the
				// camera away by 3 - groundDistance along normalAverage: ground at 1 gives a push of 2.
				// Misses and "Spikes" count as 3, which means no push.
				if(Physics.Raycast(this.transform.position , -upDirectionLerpless , out hit , 3) && locked ) 
				  {
				  // No spikes
				 	if(hit.collider.tag != "Spikes") groundDistance = hit.distance; else groundDistance = 3;
				  }
				  else groundDistance = 3;
				// Each axis of the ground-pushed position, taken in follower4's space, is lerped
				// toward follower4.localPosition, which Start sets to zero, so toward follower4
				// itself. The rates are clamped to [0.1,1]. x uses 0.001 and y and z use 0.01, and
				// z leaves out moveLerp2. With velMag 20, fixedDelta 1 and both lerps at 1, y
				// moves 0.2 of the way and x the floor of 0.1.
				this.transform.position = follower4.TransformPoint(new Vector3(Mathf.Lerp(follower4.InverseTransformPoint(this.transform.position  + targetScript.normalAverage * Mathf.Max(0 , Mathf.Min(3 , 3 - groundDistance))).x , follower4.localPosition.x , Mathf.Max(0.1f , Mathf.Min(1 , 0.001f * moveLerp * moveLerp2 * targetScript.velMag * fixedDelta  ) ) ),
				Mathf.Lerp(follower4.InverseTransformPoint(this.transform.position  + targetScript.normalAverage * Mathf.Max(0 , Mathf.Min(3 , 3 - groundDistance))).y , follower4.localPosition.y , Mathf.Max(0.1f , Mathf.Min(1 , 0.01f * moveLerp * moveLerp2 * targetScript.velMag  * fixedDelta) ) ),
				Mathf.Lerp(follower4.InverseTransformPoint(this.transform.position  + targetScript.normalAverage * Mathf.Max(0 , Mathf.Min(3 , 3 - groundDistance))).z , follower4.localPosition.z , Mathf.Max(0.1f , Mathf.Min(1 , 0.01f * moveLerp * targetScript.velMag* fixedDelta) ) ) ));
				
				// Looks along follower4, turned toward the target with weight 0.5 times the ground
				// push, or weight 0 in helicopter mode with vertical stick. The camera has no
				// parent here, so localRotation equals rotation.
				this.transform.localRotation = Quaternion.Lerp(this.transform.rotation , 
				Quaternion.LookRotation(follower4.forward + (target.position - this.transform.position) * Mathf.Max(0 , Mathf.Min(3 , 3 - groundDistance)) * (mode && camAxis.y != 0 ? 0 : 0.5f) , upDirection) , moveLerp2 *  Mathf.Max(0.1f , Mathf.Min(1 , 0.001f * targetScript.velMag* fixedDelta) ) );
			} else {
				follower.gameObject.SetActive(false);
				follower2.gameObject.SetActive(false);
				follower3.gameObject.SetActive(false);
				follower4.gameObject.SetActive(false);
				
				this.transform.parent = targetScript.wheels.Length <= 1 ? perspective : target;
				
				// The else binds to the inner if, so camForward is used only when pos is 1 and the
				// camera looks forward.
				if(pos==1) if(!lookForward || lookBackButton) this.transform.localPosition = targetScript.camBack;
				else this.transform.localPosition = targetScript.camForward;
				
				  // Pitch comes from the vertical stick and upSpeed, yaw from the horizontal
				  // stick, sideSpeed and 180 for look-back. Dividing by timeScale keeps the turn
				  // rate under slow motion: at 0.5 the factor is 0.2*fixedDelta. At timeScale 0,
				  // Ceil gives 0 and the view stops turning.
				  this.transform.localRotation = Quaternion.Lerp(this.transform.localRotation ,
				   Quaternion.Euler(new Vector3(camAxis.y * -inCarAngle - targetScript.upSpeed * autoLook ,
				    camAxis.x *  inCarAngle + targetScript.sideSpeed * autoLook + 
				    (!lookForward || lookBackButton ? 180 : 0) , 0)) ,
				   0.1f * fixedDelta / Mathf.Max(0.0001f , Time.timeScale) * Mathf.Ceil(Time.timeScale));
			}
		}
	}
	
	/// <summary>
	/// In the chase view, a ray from the target toward the camera that hits this trigger's collider
	/// before reaching the camera moves the camera to the hit point. Hits on the target's own
	/// children and layer 4 are ignored.
	/// </summary>
	public virtual void OnTriggerStay (Collider trig) {
		if(pos == 0 && target && trig.gameObject.layer != 4){
			Ray ray = new Ray();
			ray.origin = target.position;
			ray.direction = this.transform.position - target.position;
			// Do not hit youself...!
			if(ray.direction == Vector3.zero) return;
			RaycastHit hit;
			if(trig.Raycast(ray , out hit , Vector3.Distance(transform.position , target.position))){
				if(!hit.collider.transform.IsChildOf(target)) this.transform.position = hit.point;
			}
		}
	}
	
	/// <summary>
	/// Creates the five helper objects. It must run before Start, which parents and positions them.
	/// </summary>
	public virtual void Awake () {
		initialFOV = camera.fieldOfView;
		tempFollow = new GameObject();
		follower = tempFollow.transform;
		tempFollow2 = new GameObject();
		follower2 = tempFollow2.transform;
		tempFollow3 = new GameObject();
		follower3 = tempFollow3.transform;
		tempFollow4 = new GameObject();
		follower4 = tempFollow4.transform;
		tempPerspective = new GameObject();
		perspective = tempPerspective.transform;
	}
}
