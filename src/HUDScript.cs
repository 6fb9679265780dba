using UnityEngine;

/// <summary>
/// Shows the target's speed, in km/h when ControlScript.metricUnits is set, else in mph. Shows
/// nothing without a target.
/// </summary>
public class HUDScript : MonoBehaviour {
	public Transform target;
	private Transform target_old;
	private VehicleParent targetScript;
	
	// Called again by ControlScript when it sets a new target.
	public virtual void Start () {
		if(target) targetScript = ((VehicleParent)(target.GetComponent(typeof(VehicleParent))));
		target_old = target;
	}
	
	public virtual void OnGUI () {
		// DoorEnter sets the target without calling Start.
		if(target != target_old) Start();
		if(!target) return;
		// velMag is in m/s.
		float speed = targetScript.velMag * (ControlScript.metricUnits ? 3.6f : 2.237f);
		GUI.Label(ScreenLayout.QuakeRect(20 , 440 , 160 , 20) , speed.ToString("0") + (ControlScript.metricUnits ? " km/h" : " mph"));
	}
}
