/*
 * Moves the player into and out of a vehicle. While a "Player" collider overlaps the door,
 * OnTriggerEnter polls the "Use" button every 0.05 s. On a press it calls EnterCar to enter and
 * then starts CarExit. CarExit waits, then waits for a full press and release of "Use", and calls
 * EnterCar to leave. EnterCar switches the shared ControlScript state, the vehicle's controls, the
 * camera, the HUD target and the ego object.
 */
using UnityEngine;
using System.Collections;

public class DoorEnter : MonoBehaviour {
	// Use this for initialization
	public virtual void  Start (){

}

	// Update is called once per frame
	public virtual void  Update (){

}

	/// <summary>
	/// Returns false only when entering while ControlScript.inCar is already set; every other path
	/// returns true.
	/// </summary>
	public static bool EnterCar (GameObject player , GameObject car , bool enter ){
		if(enter && ControlScript.inCar){
			print("You are already in car: " + ControlScript.inCar);
			return false;
		}
		
		if(enter){
			ControlScript.inCar=car;
		}
		
		VehicleParent script = ((VehicleParent)(car.GetComponent(typeof(VehicleParent))));
		
		if(enter){
			script.drivingmode = DrivingMode.Forward;
		} else {
			script.drivingmode = DrivingMode.NoControl;
		}
		script.wantsToBeOn = enter;
		script.handbrake = !enter;
		
		// Only entering switches cameras: the car camera and its CameraScript are enabled and
		// aimed at the car, and the player camera is turned off.
		if(enter){
			GameObject cameraCarObject = ControlScript.cameraCar.gameObject;
			Camera carCamera = ((Camera)(cameraCarObject.GetComponent(typeof(Camera))));
			carCamera.enabled=enter;
			CameraScript cameraScript = ((CameraScript)(cameraCarObject.GetComponent(typeof(CameraScript))));
			cameraScript.enabled = enter;
			cameraScript.target = car.transform;
			((Camera)(ControlScript.cameraPlayer.GetComponent(typeof(Camera)))).enabled = false;
		}
		
		player.SetActive(!enter);
		
		GameObject hudObject = GameObject.Find("/GameLogic/HUD");
		HUDScript hudObjectScript = ((HUDScript)(hudObject.GetComponent(typeof(HUDScript))));
		if(enter){
			hudObjectScript.target = car.transform;
		} else {
			hudObjectScript.target = null;
		}
		
		ControlScript.SetEgo(enter ? car : player);
		
		// After leaving, the player is placed 2 units to the car's left, facing the car's yaw,
		// with MouseMovement's angles taken from the car.
		if(player.activeSelf){
			player.transform.position = car.transform.position + car.transform.right * -2;
			MouseMovement mouseMovement = ((MouseMovement)(player.GetComponent(typeof(MouseMovement))));
			Vector3 newRot = player.transform.eulerAngles;
			newRot.y = car.transform.eulerAngles.y;
			player.transform.eulerAngles = newRot;
			if(mouseMovement){
				mouseMovement.xRotation = car.transform.rotation.eulerAngles.x;
				mouseMovement.yRotation = car.transform.rotation.eulerAngles.y;
			}
		}
		
		if(!enter) {
			ControlScript.inCar=null;
			
			ControlScript.SpawnPlayer(player);
		}
		
		return true;
	}
	
	public static IEnumerator CarExit (GameObject player , GameObject car) {
		print ("Enter car...");
		// Without this wait, a "Use" press still held from entering would pass the first loop and
		// exit the car on release.
		yield return new WaitForSeconds (1);
		while (true){
			while(!Input.GetButton("Use")){
				yield return new WaitForSeconds (0.05f);
			}
			while(Input.GetButton("Use")){
				yield return new WaitForSeconds (0.05f);
			}
			EnterCar(player , car , false);
			
			break;
		}
	}
	
	/// <summary>
	/// Unity runs this as a coroutine. It ends when the bounds stop overlapping or after one "Use"
	/// press.
	/// </summary>
	public virtual IEnumerator OnTriggerEnter (Collider other) {
		// Don't use if it's not the player or... new player, more players...
		if(other.gameObject.tag != "Player"){
			yield break; 
		}
		while (true){
			if(!other.bounds.Intersects(this.collider.bounds)){
				break;
			}
			if(Input.GetButton("Use")){
				print ("Use! Enter Car: " + this.transform.parent);
				GameObject player = other.gameObject;
				GameObject car = this.transform.parent.gameObject;
				// Enter car...
				if(DoorEnter.EnterCar(player , car , true)){
					StartCoroutine(CarExit( player , car ));
				}
				break;
			}
			yield return new WaitForSeconds (0.05f);
		}
		print ("quit car door function");
	}
}
