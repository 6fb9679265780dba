/*
 * Drives the example's scene frame by frame through Play and checks the menu, spawning, doors, the
 * chase camera, per-frame housekeeping and the HUD. Each test opens a fresh Play, feeds input
 * through the GUI, Input and Screen classes, runs 0.02 s frames, then reads back scene objects,
 * ControlScript's statics, the drawn screen lines in Engine.screen and the game's log. Click,
 * Press and Escape cover the three ways input reaches the game, each followed by the frames it
 * needs. Tests that stop the game go through Play.Quit so that port 1337 is free for the next
 * test.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

// The menu, spawning, doors, the chase camera, frame housekeeping and the HUD.
public class DrivingTests
{
	/// <summary>
	/// Sets the label that GUI treats as clicked, then runs one frame so the menu can act on it
	/// before the caller checks anything.
	/// </summary>
	static void Click (Play play, string text)
	{
		GUI.clicked = text;
		play.Step();
	}

	/// <summary>
	/// Holds the button for exactly the given number of frames; the release only shows on whatever
	/// frame runs next.
	/// </summary>
	static void Press (Play play, string button, int frames)
	{
		Input.Press(button);
		play.Step(frames);
		Input.Release(button);
	}

	/// <summary>
	/// One frame with Escape down toggles the menu and the cursor lock, as
	/// EscapeHidesAndShowsTheMenu checks.
	/// </summary>
	static void Escape (Play play)
	{
		Input.PressKey(KeyCode.Escape);
		play.Step();
	}

	static VehicleParent Vehicle (GameObject g)
	{
		return (VehicleParent)g.GetComponent(typeof(VehicleParent));
	}

	[Fact]
	public void MenuSetsTimeScaleTogglesSettingsAndLeaves ()
	{
		using (Play play = new Play())
		{
			// At slider 0.5 the time scale halves, and the fixed step follows it, reading 0.005 to
			// five decimals.
			GUI.slid = 0.5f;
			play.Step();
			Assert.Equal(0.5f, Time.timeScale);
			Assert.Equal(0.005f, Time.fixedDeltaTime, 5);
			Click(play, "Auto Shift : On");
			// The quality label depends on the current level, so the click uses whichever label is
			// showing.
			Click(play, "Quality: " + (QualitySettings.GetQualityLevel() != 0 ? "High" : "Low"));
			Click(play, "Units: Imperial");
			// One more frame redraws the menu, so the labels show the toggled states: auto shift
			// now off, and metric units chosen.
			play.Step();
			Assert.Contains("button: Auto Shift : Off", Engine.screen);
			Assert.Contains("button: Units: Metric", Engine.screen);
			Assert.True(ControlScript.metricUnits);
			int quality = QualitySettings.GetQualityLevel();
			Click(play, "Quality: " + (quality != 0 ? "High" : "Low"));
			// A nonzero level drops to 0, and level 0 rises to 1.
			Assert.Equal(quality != 0 ? 0 : 1, QualitySettings.GetQualityLevel());
			// Play.Quit connects a client to keep the server thread serving, so the server has to
			// be listening first.
			play.WaitFor("Start server");
			// Leave Game ends the run, so Step reports false.
			play.Quit(() => { GUI.clicked = "Leave Game"; Assert.False(play.Step()); });
		}
	}

	[Fact]
	public void EscapeHidesAndShowsTheMenu ()
	{
		using (Play play = new Play())
		{
			// The first Escape locks the cursor and removes the title and the menu; the second
			// brings both back.
			Escape(play);
			Assert.True(Screen.lockCursor);
			Assert.Null(GameObject.Find("/Title"));
			Assert.DoesNotContain("button: Leave Game", Engine.screen);
			Escape(play);
			Assert.False(Screen.lockCursor);
			Assert.NotNull(GameObject.Find("/Title"));
			Assert.Contains("button: Leave Game", Engine.screen);
		}
	}

	[Fact]
	public void SpawningAsThePlayerMovesTheCameraAndListenerToIt ()
	{
		using (Play play = new Play())
		{
			Click(play, "Player");
			// The player camera sits at the origin of the spawned player's CamPos, and the audio
			// listener moves from the camera onto the player object.
			Transform camera = GameObject.Find("/Player/CamPos/PlayerCamera").transform;
			Assert.Equal(Vector3.zero, camera.localPosition);
			Assert.True(camera.camera.enabled);
			Assert.Null(camera.GetComponent(typeof(AudioListener)));
			Assert.NotNull(GameObject.Find("/Player").GetComponent(typeof(AudioListener)));
			Assert.True(Screen.lockCursor);
		}
	}

	[Fact]
	public void SpawningAsThePlayerIsRefusedInACar ()
	{
		using (Play play = new Play())
		{
			Click(play, "Car");
			Escape(play);
			Click(play, "Player");
			// Clicking Player while in the car only logs; the camera stays at the scene root and
			// no player object appears.
			Assert.Contains("Leave car to spawn as diferent player", play.Log);
			Assert.Null(GameObject.Find("/PlayerCamera").transform.parent);
			Assert.Null(GameObject.Find("/Player"));
		}
	}

	[Fact]
	public void SpawningAVehiclePutsThePlayerInACopyOfIt ()
	{
		using (Play play = new Play())
		{
			Click(play, "Car");
			GameObject car = GameObject.Find("/Runtime/Vehicles/Car(Clone)");
			VehicleParent script = Vehicle(car);
			// The clone is placed at (0, 1, 0) and left running with auto shift on and the
			// handbrake off.
			Assert.Equal(new Vector3(0, 1, 0), car.transform.position);
			Assert.True(script.autoShift && script.ignition && script.wantsToBeOn && !script.handbrake);
			Assert.Equal(DrivingMode.Forward, script.drivingmode);
			Assert.Same(car.transform, script.norm);
			Assert.True(script.wheels[3].IsChildOf(car.transform));
			Assert.Same(car, ControlScript.inCar);
			// The car carries the single listener, and the walking player object is gone.
			Assert.Single(car.GetComponents(typeof(AudioListener)));
			Assert.Null(GameObject.Find("/Player"));
			Assert.Same(car.transform, Play.Get<CameraScript>("/CarCamera").target);
			Assert.Same(car.transform, Play.Get<HUDScript>("/GameLogic/HUD").target);
			Assert.True(Screen.lockCursor);
			Assert.Contains("Enter car...", play.Log);
		}
	}

	[Fact]
	public void BoostTypeWrapsAndRaisesBoostToItsFloors ()
	{
		// Expected burn rate and power, indexed by boost type 0 to 4.
		float[] burnRates = { 1, 1, 5, 3, 3 }, powers = { 0.5f, 0.5f, 0.8f, 0.5f, 2 };
		using (Play play = new Play())
		{
			Transform vehicles = GameObject.Find("/Runtime/Vehicles").transform;
			for (int type = 0; type <= 4; type++)
			{
				// Type 0 is the default; clicking the label for type n selects n + 1, so each pass
				// selects its type before it spawns.
				if (type > 0) Click(play, "Boost Type: " + (type - 1));
				Click(play, "Car");
				// A spawn made while already in a car still adds a clone, as
				// EnteringACarWhileInOneIsRefused shows, so the clone for each type is child
				// number type.
				VehicleParent script = Vehicle(vehicles.GetChild(type).gameObject);
				Assert.Equal(type, script.boostType);
				Assert.Equal(burnRates[type], script.boostBurnRate);
				Assert.Equal(powers[type], script.boostPower);
				Escape(play);
			}
			// From type 4 the choice wraps back to 0.
			Click(play, "Boost Type: 4");
			play.Step();
			Assert.Contains("button: Boost Type: 0", Engine.screen);
		}
	}

	[Fact]
	public void UseAtADoorEntersTheCarAndLaterLeavesIt ()
	{
		using (Play play = new Play())
		{
			GameObject player = GameObject.Find("/Player"), truck = GameObject.Find("/Truck");
			// With the truck turned 90 degrees about y, the player later leaves it facing yaw 90.
			truck.transform.rotation = Quaternion.Euler(0, 90, 0);
			player.transform.position = GameObject.Find("/Truck/Door").transform.position;
			// One frame puts the player at the door before Use is held for four frames to enter.
			play.Step();
			Press(play, "Use", 4);
			VehicleParent script = Vehicle(truck);
			CameraScript camera = Play.Get<CameraScript>("/CarCamera");
			Assert.Same(truck, ControlScript.inCar);
			Assert.True(script.wantsToBeOn && !script.handbrake && script.drivingmode == DrivingMode.Forward);
			Assert.False(player.activeSelf);
			Assert.True(camera.enabled && camera.camera.enabled);
			Assert.Same(truck.transform, camera.target);
			Assert.False(Play.Get<Camera>("/PlayerCamera").enabled);
			Assert.Same(truck.transform, Play.Get<HUDScript>("/GameLogic/HUD").target);

			// After 50 frames in the truck, Use is pressed again to leave, and four more frames
			// run before the checks.
			play.Step(50);
			Press(play, "Use", 4);
			play.Step(4);
			Assert.Null(ControlScript.inCar);
			// Leaving sets the handbrake and takes control away; the player comes back at (10, 1,
			// 12), and MouseMovement's yRotation matches the transform's yaw.
			Assert.True(script.handbrake && script.drivingmode == DrivingMode.NoControl);
			Assert.True(player.activeSelf);
			Assert.Equal(new Vector3(10, 1, 12), player.transform.position);
			Assert.Equal(90, player.transform.eulerAngles.y, 3);
			Assert.Equal(90, ((MouseMovement)player.GetComponent(typeof(MouseMovement))).yRotation, 3);
			Assert.Null(Play.Get<HUDScript>("/GameLogic/HUD").target);
			Assert.NotNull(GameObject.Find("/Player/CamPos/PlayerCamera"));
		}
	}

	[Fact]
	public void EnteringACarWhileInOneIsRefused ()
	{
		using (Play play = new Play())
		{
			Click(play, "Car");
			Escape(play);
			Click(play, "Truck");
			// The second spawn logs a refusal naming the current car; the truck clone is still
			// made but left Idle.
			Assert.Contains("You are already in car: Car(Clone)", play.Log);
			Assert.Equal("Car(Clone)", ControlScript.inCar.name);
			Assert.Equal(DrivingMode.Idle, Vehicle(GameObject.Find("/Runtime/Vehicles/Truck(Clone)")).drivingmode);
		}
	}

	[Fact]
	public void ChaseCameraFollowsBehindAndSwitchesViews ()
	{
		using (Play play = new Play())
		{
			Click(play, "Car");
			// After 150 frames the camera has settled about 9 units from the car, behind it (z
			// below -7) and above it (y above 3).
			play.Step(150);
			CameraScript camera = Play.Get<CameraScript>("/CarCamera");
			GameObject car = ControlScript.inCar;
			Vector3 behind = camera.transform.position - car.transform.position;
			Assert.Equal(9, behind.magnitude, 0);
			Assert.True(behind.z < -7 && behind.y > 3);

			// Each one-frame press of Camera Mode flips mode.
			Press(play, "Camera Mode", 1);
			Assert.True(camera.mode);
			Press(play, "Camera Mode", 1);
			Assert.False(camera.mode);

			// Holding Camera Pos for 60 frames mounts the camera on the car at camForward, with a
			// 0.01 near plane and looking the car's way; holding Fire2 then moves it to camBack,
			// looking the opposite way.
			Press(play, "Camera Pos", 60);
			Assert.Same(car.transform, camera.transform.parent);
			Assert.Equal(0.01f, camera.camera.nearClipPlane);
			Assert.Equal(Vehicle(car).camForward, camera.transform.localPosition);
			Assert.True(Vector3.Dot(camera.transform.forward, car.transform.forward) > 0.9f);
			Press(play, "Fire2", 60);
			Assert.Equal(Vehicle(car).camBack, camera.transform.localPosition);
			Assert.True(Vector3.Dot(camera.transform.forward, car.transform.forward) < -0.9f);
			// A short press unmounts the camera and restores the 0.03 near plane.
			Press(play, "Camera Pos", 2);
			Assert.Null(camera.transform.parent);
			Assert.Equal(0.03f, camera.camera.nearClipPlane);

			// After 100 boosting frames the field of view has widened past 79.
			Vehicle(car).boosting = true;
			play.Step(100);
			Assert.True(camera.camera.fieldOfView > 79);

			// A cleared target is passed over; each new target's offsets replace the last one's.
			GameObject truck = GameObject.Find("/Truck");
			// The truck gets a zoom and an angle change, so if they carried over, distance and
			// angles would differ from the car's 9, 25 and -15.
			Vehicle(truck).camZoom = 3;
			Vehicle(truck).camAngleChange = 5;
			camera.target = truck.transform;
			play.Step();
			camera.target = null;
			play.Step();
			camera.target = car.transform;
			play.Step();
			Assert.DoesNotContain("NullReferenceException", play.Log);
			Assert.Equal(9, camera.distance);
			Assert.Equal(25, camera.angle);
			Assert.Equal(-15, camera.angle2);
		}
	}

	[Fact]
	public void GroundPushesAndObstaclesPullTheChaseCamera ()
	{
		using (Play play = new Play())
		{
			// With the ground raised to y 3, the settled camera is pushed above 5.5.
			GameObject.Find("/Ground").transform.position = new Vector3(0, 3, 0);
			Click(play, "Car");
			// The push works while the camera is locked, as it is behind a grounded car.
			Vehicle(ControlScript.inCar).oneGrounded = true;
			play.Step(150);
			Transform camera = GameObject.Find("/CarCamera").transform;
			Assert.True(camera.position.y > 5.5f);
			// A wall at z -8 on the camera's side pulls the camera forward to z -7.5 within two
			// frames.
			GameObject.Find("/Wall").transform.position = new Vector3(0, 4, -8);
			play.Step(2);
			Assert.Equal(-7.5f, camera.position.z, 2);
		}
	}

	[Fact]
	public void FrameHousekeepingKeepsDeltasAndRestartReloads ()
	{
		using (Play play = new Play())
		{
			// After the first frame the camera-mode button name is in a static, and
			// Runtime/Particles exists.
			Assert.Equal("Camera Mode", ControlScript.changeCamModeButtonStatic);
			Assert.NotNull(GameObject.Find("/Runtime/Particles"));
			GUI.slid = 0.5f;
			// With 0.02 s frames at time scale 0.5, delta reads 10, frameDelta 20 and fixedDelta
			// 0.5.
			play.Step(2);
			Assert.Equal(10, ControlScript.delta, 3);
			Assert.Equal(20, ControlScript.frameDelta, 3);
			Assert.Equal(0.5f, ControlScript.fixedDelta, 3);

			play.WaitFor("Start server");
			GameObject gameLogic = GameObject.Find("/GameLogic");
			WebSocketServer server = Play.Get<WebSocketServer>("/Network");
			// Restart sets the time scale back to 1 and reloads, so the old GameLogic reads as
			// destroyed and a new one is found.
			Press(play, "Restart", 1);
			Assert.Equal(1, Time.timeScale);
			Assert.False(gameLogic);
			Assert.NotNull(GameObject.Find("/GameLogic"));
			// The old scene's server outlives the reload, as in Unity, so the new one cannot listen.
			play.Step();
			play.WaitFor("Address already in use");
			// The old server is stopped through its private OnApplicationQuit, called by
			// reflection.
			play.Quit(() => typeof(WebSocketServer).GetMethod("OnApplicationQuit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(server, null));
		}
	}

	[Fact]
	public void UpdateRescuesAFallenVehicleAndShowsAHiddenHud ()
	{
		using (Play play = new Play())
		{
			Click(play, "Car");
			GameObject car = ControlScript.inCar, hud = GameObject.Find("/GameLogic/HUD");
			// At y -301 the car counts as fallen: one frame moves it to (0, 7, 0), zeroes both
			// velocities and turns the hidden HUD back on.
			car.transform.position = new Vector3(5, -301, 5);
			car.rigidbody.velocity = car.rigidbody.angularVelocity = new Vector3(1, -50, 1);
			hud.SetActive(false);
			play.Step();
			Assert.Equal(new Vector3(0, 7, 0), car.transform.position);
			Assert.Equal(Vector3.zero, car.rigidbody.velocity);
			Assert.Equal(Vector3.zero, car.rigidbody.angularVelocity);
			Assert.True(hud.activeSelf);
		}
	}

	[Fact]
	public void HudShowsTheTargetsSpeedInTheChosenUnits ()
	{
		using (Play play = new Play())
		{
			// Before there is any target, no speed label is drawn.
			Assert.DoesNotContain(Engine.screen, line => line.EndsWith("mph"));
			Click(play, "Car");
			// A speed of 10 units per second along z reads as 22 mph (10 × 2.237 ≈ 22.4), and
			// after the units switch as 36 km/h (10 × 3.6).
			ControlScript.inCar.rigidbody.velocity = new Vector3(0, 0, 10);
			play.Step();
			Assert.Contains("label: 22 mph", Engine.screen);
			Escape(play);
			Click(play, "Units: Imperial");
			Assert.Contains("label: 36 km/h", Engine.screen);
		}
	}
}
