/*
 * Builds the example's scene in one call, as Program passes Build to Engine.Load. Every object
 * comes from Make with a name, an optional parent and a local position, and every box collider
 * comes from Box. Vehicle builds the two vehicles. The ControlScript on GameLogic is wired to the
 * other objects only at the end, once they all exist.
 */
using UnityEngine;
using RAIN.Navigation.NavMesh;

/// <summary>
/// The scene that the scripts expect, with the values that a Unity inspector would hold. The
/// tests load this very scene.
/// </summary>
public static class Scene
{
	public static void Build ()
	{
		GameObject gameLogic = Make("GameLogic", null, 0, 0, 0);
		ControlScript control = (ControlScript)gameLogic.AddComponent(typeof(ControlScript));
		GameObject hud = Make("HUD", gameLogic, 0, 0, 0);
		hud.AddComponent(typeof(HUDScript));
		GameObject title = Make("Title", null, 0, 0, 0);
		GameObject playerCamera = Make("PlayerCamera", null, 0, 3, -8);
		playerCamera.AddComponent(typeof(Camera));
		playerCamera.AddComponent(typeof(AudioListener));
		GameObject carCamera = Make("CarCamera", null, 0, 5, -12);
		((Camera)carCamera.AddComponent(typeof(Camera))).enabled = false;
		carCamera.AddComponent(typeof(CameraScript));
		Box(carCamera, new Vector3(0.5f, 0.5f, 0.5f), true);

		GameObject player = Make("Player", null, 0, 1, -4);
		player.tag = "Player";
		Box(player, new Vector3(1, 2, 1), false);
		((MouseMovement)player.AddComponent(typeof(MouseMovement))).camRoot = player;
		Make("CamPos", player, 0, 0.8f, 0);

		GameObject vehicleSpawn = Make("VehicleSpawn", null, 0, 1, 0);
		GameObject car = Vehicle("Car", -10);
		GameObject truck = Vehicle("Truck", 10);
		GameObject ground = Make("Ground", null, 0, 0, 0);
		ground.AddComponent(typeof(MeshPlane));
		// The 200 by 1 by 200 box is lowered by half its height, so its top face lies at y = 0 and
		// its underside at y = -1.
		Box(ground, new Vector3(200, 1, 200), false).center = new Vector3(0, -0.5f, 0);
		Box(Make("Wall", null, 0, 2, -20), new Vector3(20, 4, 1), false);

		GameObject navMesh = Make("NavMesh", null, 0, 0, 0);
		((NavMeshRig)navMesh.AddComponent(typeof(NavMeshRig))).NavMesh.Size = new Vector3(100, 2, 100);
		GameObject goal = Make("Goal", null, 20, 0, 20);
		MyAI ai = (MyAI)Make("AI", null, 0, 0, 5).AddComponent(typeof(MyAI));
		ai.navmesh = navMesh;
		ai.obj_goto = goal;

		GameObject hint = Make("Hint", null, 0, 0, 0);
		hint.AddComponent(typeof(GUIText));
		hint.AddComponent(typeof(guiTextSet));
		GameObject network = Make("Network", null, 0, 0, 0);
		((UDP)network.AddComponent(typeof(UDP))).IP = "127.0.0.1";
		network.AddComponent(typeof(WebSocketServer));

		// These fields are set last. The ControlScript's Awake already ran when it was added and
		// its Start comes with the first frame, so the values are in place only from Start on.
		control.vehicles = new GameObject[] { car, truck };
		control.players = new GameObject[] { player };
		control.vehicleSpawn = vehicleSpawn.transform;
		control.cameraPlayer_ = playerCamera.transform;
		control.cameraCar_ = carCamera.transform;
		control.title = title;
		control.hud = hud.transform;
	}

	// A parked vehicle with four wheels and a door on its left side.
	static GameObject Vehicle (string name, float x)
	{
		GameObject vehicle = Make(name, null, x, 1, 10);
		vehicle.AddComponent(typeof(Rigidbody));
		Box(vehicle, new Vector3(2, 1.5f, 4), false);
		VehicleParent script = (VehicleParent)vehicle.AddComponent(typeof(VehicleParent));
		script.norm = vehicle.transform;
		script.wheels = new Transform[4];
		// Even indices go left and the first two go front: i = 0 gives (-1, -0.5, 1.5), 1 gives
		// (1, -0.5, 1.5), 2 gives (-1, -0.5, -1.5) and 3 gives (1, -0.5, -1.5).
		for (int i = 0; i < 4; i++) script.wheels[i] = Make("Wheel", vehicle, i % 2 == 0 ? -1 : 1, -0.5f, i < 2 ? 1.5f : -1.5f).transform;
		script.camForward = new Vector3(-0.4f, 0.5f, 0.2f);
		script.camBack = new Vector3(-0.4f, 0.5f, -0.5f);
		// The body is 2 wide, so its left face is at local x = -1. The door's 1-wide trigger box
		// spans x from -2 to -1 and touches that face from outside.
		GameObject door = Make("Door", vehicle, -1.5f, 0, 0);
		Box(door, new Vector3(1, 2, 2), true);
		door.AddComponent(typeof(DoorEnter));
		return vehicle;
	}

	static GameObject Make (string name, GameObject parent, float x, float y, float z)
	{
		GameObject g = new GameObject(name);
		// The parent is set before the local position, so x, y and z count from the parent. For
		// example, CamPos at (0, 0.8, 0) under Player at (0, 1, -4) lies at (0, 1.8, -4) in the
		// world.
		if (parent) g.transform.parent = parent.transform;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	static BoxCollider Box (GameObject g, Vector3 size, bool isTrigger)
	{
		BoxCollider box = (BoxCollider)g.AddComponent(typeof(BoxCollider));
		box.size = size;
		box.isTrigger = isTrigger;
		return box;
	}
}
