/*
 * Copies inspector settings into static fields in Start so other scripts can read input names,
 * spawn data, tire-mark settings and cameras without holding a reference. Start also builds a
 * "Runtime" object with "Vehicles" and "Particles" children. Update turns frame times into
 * millisecond deltas, handles restart, returns a fallen spawned vehicle to the spawn point and
 * shows the HUD. OnGUI draws a time-scale slider and, while the menu is open, option buttons plus
 * player and vehicle lists. A vehicle button parents the new vehicle under "Vehicles", so Start
 * must have run first.
 */
using UnityEngine;
using System;

[Serializable]
public class ControlScript : MonoBehaviour
{
	/// <summary>
	/// Scaled frame time in milliseconds, refreshed each Update; at 60 fps it is about 16.7.
	/// </summary>
	static public float delta = 0;
	/// <summary>
	/// Same as delta but unscaled, so it keeps advancing while the slider holds timeScale at 0.
	/// </summary>
	static public float frameDelta = 0;

	/// <summary>
	/// Fixed step times 100, so the 0.01 step that OnGUI sets at timeScale 1 gives 1.
	/// </summary>
	static public float fixedDelta = 0;

	public bool noMenu;
	public bool noHud;
	
	/// <summary>
	/// Loop variable of the vehicle menu; newVehicle is the last spawned instance, which Update
	/// checks against fallLimit.
	/// </summary>
	GameObject vehicle;
	GameObject newVehicle;
	VehicleParent newVehicleScript;
	public GameObject[] vehicles;
	public GameObject[] players;
	/// <summary>
	/// Object currently carrying the AudioListener, replaced only through SetEgo.
	/// </summary>
	static public GameObject ego;
	public Transform vehicleSpawn;
	/// <summary>
	/// These statics stay at default values until Start copies the matching inspector fields into
	/// them.
	/// </summary>
	static public Vector3 spawnPoint;
	public Vector3 spawnPointSet = new Vector3(0, 7, 0);
	static public Vector3 spawnRot;
	public Vector3 spawnRotation = Vector3.forward;
	static public Transform cameraPlayer;
	public Transform cameraPlayer_;
	static public Transform cameraCar;
	public Transform cameraCar_;
	static public CameraScript camScript;
	public GameObject title;
	bool automaticShift = true;
	/// <summary>
	/// Cycles 0 to 4 from the menu; values 2 to 4 raise boost minimums when setBoostPower is on.
	/// </summary>
	int boostType = 0;
	public bool useMetricUnits = false;
	static public bool metricUnits;
	public bool setBoostPower = true;
	public Transform hud;
	public Material[] hudBoostMaterials;
	HUDScript hudScript;
	static public Material[] boostMaterials;
	public float fallLimit = -300;
	
	static public Transform tireMark;
	public Transform tireMarkObject;
	static public int  tireMarkLength;
	public int tireMarkLengthSet = 100;
	static public int tireMarkQuality;
	public int tireMarkQualitySet = 10;
	static public int tireMarkTime;
	public int tireMarkTimeSet = 10000;
	
	/// <summary>
	/// Input axis and button names, copied from the instance strings below in Start.
	/// </summary>
	static public string accelAxisStatic;
	static public string gasAxisStatic;
	static public string brakeAxisStatic;
	static public string steerAxisStatic;
	static public string flipAxisStatic;
	static public string rollAxisStatic;
	static public string boostButtonStatic;
	static public string ebrakeButtonStatic;
	static public string upShiftButtonStatic;
	static public string downShiftButtonStatic;
	static public string camAxisXStatic;
	static public string camAxisYStatic;
	static public string changeCamModeButtonStatic;
	static public string changeCamPosButtonStatic;
	static public string lookBackButtonStatic;
	static public string resetButtonStatic;
	static public string respawnButtonStatic;
	static public string restartButtonStatic;
	
	public string accelAxis = "Accel";
	public string gasAxis = "Gas";
	public string brakeAxis = "Brake";
	public string steerAxis = "Horizontal";
	public string flipAxis = "Vertical";
	public string rollAxis = "Roll";
	public string boostButton = "Boost";
	public string ebrakeButton = "EBrake";
	public string upShiftButton = "UpShift";
	public string downShiftButton = "DownShift";
	public string camAxisX = "CameraX";
	public string camAxisY = "CameraY";
	public string changeCamModeButton = "Camera Mode";
	public string changeCamPosButton = "Camera Pos";
	public string lookBackButton = "Fire2";
	public string resetButton = "Reset";
	public string respawnButton = "Respawn";
	public string restartButton = "Restart";
	
	public GameObject runtime;
	public GameObject runtime_vehicles;
	public GameObject runtime_particles;
	
	/// <summary>
	/// While set, SpawnPlayer refuses to switch to another player.
	/// </summary>
	static public GameObject inCar;
	
	
	/// <summary>
	/// Removes the player camera's listener on every call; only when the ego changes does it strip
	/// the old ego's listener and add one to the new ego, so repeated calls with the same object
	/// add nothing.
	/// </summary>
	static public void SetEgo (GameObject ego_)
	{
		AudioListener audListen = (AudioListener)ControlScript.cameraPlayer.GetComponent(typeof(AudioListener));
		if (audListen) Destroy(audListen);
		if (ControlScript.ego != ego_)
		{
			if (ControlScript.ego) Destroy(ControlScript.ego.GetComponent(typeof(AudioListener)));
			ego_.AddComponent(typeof(AudioListener));
		}
		ControlScript.ego = ego_;
	}
	
	/// <summary>
	/// Depth-first search that tests target itself, then each child in index order, returning the
	/// first object whose name matches or null; a matching grandchild under child 0 wins over a
	/// match at child 1.
	/// </summary>
	static public GameObject transform_search (GameObject target, string name)
	{
		GameObject foundIt;
		
		if (target.name == name)
		{
			foundIt = target;
			
		} else {
			
			for (int i = 0; i < target.transform.childCount; i++) {
				
				GameObject candidate = transform_search(target.transform.GetChild(i).gameObject, name);
				
				if (candidate != null) {
					return candidate;
				}
			}
			
			foundIt = null;
		}
		return foundIt;
	}
	
	
	static public void SpawnPlayer (GameObject player)
	{
		if (inCar)
		{
			Debug.Log("Leave car to spawn as diferent player");
			return;
		}
		
		ControlScript.SetEgo(player);
		GameObject cPos = ControlScript.transform_search(player, "CamPos"); 
		// Parents the player camera to the CamPos marker and zeroes its local pose so it sits
		// exactly on that marker.
		ControlScript.cameraPlayer.transform.parent = cPos.transform;
		ControlScript.cameraPlayer.transform.localRotation = Quaternion.identity;
		ControlScript.cameraPlayer.transform.localPosition = Vector3.zero;
		
		
		((Camera)ControlScript.cameraPlayer.GetComponent(typeof(Camera))).enabled = true;
	}
	
	
	public virtual void Start ()
	{
		float maxFrameRate = float.PositiveInfinity;
		
		// Publishes the inspector values as statics for other scripts to read.
		accelAxisStatic = accelAxis;
		gasAxisStatic = gasAxis;
		brakeAxisStatic = brakeAxis;
		steerAxisStatic = steerAxis;
		flipAxisStatic = flipAxis;
		rollAxisStatic = rollAxis;
		boostButtonStatic = boostButton;
		ebrakeButtonStatic = ebrakeButton;
		upShiftButtonStatic = upShiftButton;
		downShiftButtonStatic = downShiftButton;
		camAxisXStatic = camAxisX;
		camAxisYStatic = camAxisY;
		changeCamModeButtonStatic = changeCamModeButton;
		changeCamPosButtonStatic = changeCamPosButton;
		lookBackButtonStatic = lookBackButton;
		resetButtonStatic = resetButton;
		respawnButtonStatic = respawnButton;
		restartButtonStatic = restartButton;
		spawnPoint = spawnPointSet;
		spawnRot = spawnRotation;
		cameraPlayer = cameraPlayer_;
		cameraCar = cameraCar_;
		boostMaterials = hudBoostMaterials;
		metricUnits = useMetricUnits;
		tireMark = tireMarkObject;
		tireMarkLength = tireMarkLengthSet;
		tireMarkQuality  = tireMarkQualitySet;
		tireMarkTime =  tireMarkTimeSet;
		
		// If No Menu then disable Title.
		if (noMenu && title) title.SetActive(false); 
		if (cameraCar) camScript = (CameraScript)cameraCar.GetComponent(typeof(CameraScript));
		if (hud) hudScript = (HUDScript)hud.GetComponent(typeof(HUDScript));
		
		Application.targetFrameRate = (int)maxFrameRate;
		
		
		// Spawned vehicles and particles are grouped under this hierarchy.
		runtime = new GameObject();
		runtime.name = "Runtime";
		
		runtime_vehicles = new GameObject();
		runtime_vehicles.name = "Vehicles";
		runtime_vehicles.transform.parent = runtime.transform;
		
		runtime_particles = new GameObject();
		runtime_particles.name = "Particles";
		runtime_particles.transform.parent = runtime.transform;
	}
	
	
	public virtual void Update ()
	{
		// Calculates the delta-time for this frame, so that they can be compensated for later in all physics calculations (for making the game over-all appear at a near-constant speed regardless of device framerate):
		delta = Time.deltaTime * 1000; //deltaTime is already adjusted for timeScale
		frameDelta = Time.unscaledDeltaTime * 1000;
		
		
		// Resets timeScale before reloading because the slider may have left it at 0 and timeScale
		// is kept across scene loads.
		if (Input.GetButtonDown(restartButton))
		{
			Time.timeScale = 1;
			Application.LoadLevel(Application.loadedLevel);
		}
		
		// Written as a negated comparison, so a NaN height also counts as fallen; velocities are
		// cleared after the move so the vehicle does not keep falling.
		if (newVehicle) if (!(newVehicle.transform.position.y >= fallLimit)) 
		{
			newVehicle.rigidbody.MovePosition(spawnPoint); 
			newVehicle.rigidbody.MoveRotation(Quaternion.LookRotation(spawnRot,Vector3.up)); 
			newVehicle.rigidbody.velocity = Vector3.zero; 
			newVehicle.rigidbody.angularVelocity = Vector3.zero;
		}
		
		// Shows the HUD once the car camera has a target while the menu is off.
		if (hud && noMenu && !noHud && !hud.gameObject.activeSelf && camScript.target)
		{
			hud.gameObject.SetActive(true);
			hudScript.target = camScript.target; 
			hudScript.Start();
		}
		
		// Passing noMenu makes Escape a toggle: with the menu hidden it is shown, and with it
		// shown it stays shown.
		if (Input.GetKeyDown(KeyCode.Escape)) MenuShow(noMenu);
	}
	
	
	public virtual void FixedUpdate ()
	{
		// Calculates the fixedDelta-time for this frame, so that they can be compensated for later in specifically Wheel physics calculations (for making the game over-all appear at a near-constant speed regardless of device framerate):
		fixedDelta = Time.fixedDeltaTime * 100;
	}
	
	
	public virtual void MenuShow (bool show)
	{
		// Locks the cursor while the menu is hidden; noMenu stores the inverse of show.
		Screen.lockCursor = !show;
		noMenu = !show; 
		if (title) title.SetActive(show);
	}
	
	
	public virtual void OnGUI ()
	{
		if (!noHud)
		{
			GUI.Label(new Rect(ScreenLayout.NormalViewPos(new Vector2(0.02f,0.05f)).x,ScreenLayout.NormalViewPos(new Vector2(0.02f,0.05f)).y,100,100), "Time Scale"); 
			// Slider runs 0 to 1; scaling fixedDeltaTime with it keeps about 100 physics steps per
			// real second, e.g. timeScale 0.5 gives 0.005 scaled seconds per step.
			Time.timeScale = GUI.HorizontalSlider(new Rect(ScreenLayout.NormalViewPos(new Vector2(0.02f,0.1f)).x,ScreenLayout.NormalViewPos(new Vector2(0.02f,0.1f)).y,ScreenLayout.NormalViewPos(new Vector2(0.1f,0.01f)).x,20), Time.timeScale, 0, 1); 
			Time.fixedDeltaTime = Time.timeScale * 0.01f;
		}
			
		// Everything below draws only while the menu is open.
		if (noMenu) return;
		
		if (GUI.Button(ScreenLayout.QuakeRect(400,40,160,20), !automaticShift ? "Auto Shift : Off" : "Auto Shift : On")) automaticShift = !automaticShift;
		// Wraps from 4 back to 0.
		if (GUI.Button(ScreenLayout.QuakeRect(400,62,160,20), "Boost Type: " + boostType)) boostType = boostType >= 4 ? 0 : boostType + 1;
		// Toggles between quality levels 0 and 1; any nonzero level is labelled High.
		if (GUI.Button(ScreenLayout.QuakeRect(400,84,160,20), QualitySettings.GetQualityLevel() != 0 ? "Quality: High" : "Quality: Low")) QualitySettings.SetQualityLevel(QualitySettings.GetQualityLevel() != 0 ? 0 : 1);
		if (GUI.Button(ScreenLayout.QuakeRect(400,106,160,20), !metricUnits ? "Units: Imperial" : "Units: Metric")) metricUnits = !metricUnits;
		if (GUI.Button(ScreenLayout.QuakeRect(400,128,160,20), "Leave Game")) Application.Quit(); 
		
		for (int i = 0; i < players.Length; i++)
		{
			GameObject player = players[i];
			// Player buttons follow the five option buttons: row 6+i, so the first sits at top
			// 172.
			if (GUI.Button(ScreenLayout.QuakeRect(400,40+(6+i)*22,160,20), player.name))
			{
				Debug.Log ("Player selected: " + player.name);
				ControlScript.SpawnPlayer(player);
				MenuShow(false);
				// Returning ends this OnGUI pass, so no vehicle buttons are handled after a player
				// is chosen.
				return;
			}
		}
		for (int i = 0; i < vehicles.Length; i++)
		{
			vehicle = vehicles[i];
			if (GUI.Button(ScreenLayout.QuakeRect(150,40+i*22,160,20), vehicle.name)) 
			{
				// Spawns at vehicleSpawn; spawnPoint is used only to recover from falls.
				newVehicle = (GameObject)Instantiate(vehicle, vehicleSpawn.position, vehicleSpawn.rotation);
				AudioListener childAudioListener = (AudioListener)newVehicle.GetComponent(typeof(AudioListener));
				// Drops any listener on the prefab so it does not compete with the ego's.
				if (childAudioListener) Destroy(childAudioListener);
				newVehicle.transform.parent = runtime_vehicles.transform;
				newVehicleScript =  (VehicleParent)newVehicle.GetComponent(typeof(VehicleParent));
				newVehicleScript.autoShift = automaticShift;
				newVehicleScript.boostType = boostType;
				newVehicleScript.ignition = true;
				newVehicleScript.drivingmode = DrivingMode.Idle;
				
				if (setBoostPower) {
					if (boostType == 2) {
						// Mathf.Max only raises values to a minimum: type 3 turns a burn rate of 2
						// into 3 but leaves 6 unchanged.
						newVehicleScript.boostBurnRate =  Mathf.Max(5f, newVehicleScript.boostBurnRate);
						newVehicleScript.boostPower = Mathf.Max(0.8f, newVehicleScript.boostPower);
					}
					if (boostType == 3) newVehicleScript.boostBurnRate =  Mathf.Max(3f, newVehicleScript.boostBurnRate);
					if (boostType == 4) {
						newVehicleScript.boostBurnRate =  Mathf.Max(3f, newVehicleScript.boostBurnRate);
						newVehicleScript.boostPower = Mathf.Max(2f, newVehicleScript.boostPower);
					}
				}
				
				// Puts the first listed player into the new vehicle and starts the CarExit
				// coroutine for the same pair when EnterCar returns true.
				if (DoorEnter.EnterCar(players[0], newVehicle, true)) StartCoroutine(DoorEnter.CarExit(players[0], newVehicle));
				
				if (hud && !noHud)
				{
					hud.gameObject.SetActive(true);
					hudScript.target = newVehicle.transform; 
					hudScript.Start();
				}
				
				// Hiding the menu sets noMenu, so later OnGUI passes stop drawing these buttons.
				MenuShow(false);
			}
		}
	}
	
	
}
