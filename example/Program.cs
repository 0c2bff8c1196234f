// Plays Unity's part: builds the level's scene, sends the scripts the engine's messages frame by frame,
// and acts as the player (touch controls, keyboard axes) and as the physics (wheel rpm).
// `dotnet run --project example [android]`
using System;
using System.Linq;
using UnityEngine;

public static class Level
{
	/// <summary>
	/// Set by each Load, so that callers can send the trigger message to the goal after loading.
	/// </summary>
	public static GameObject Goal;

	// Loads the scene the scripts expect and sends Start.
	public static PlayerVehicle Load()
	{
		// Empties the shared scene list first. FindGameObjectWithTag returns the first match, so
		// objects left from an earlier Load would be found instead of the new ones.
		GameObject.scene.Clear();
		GameObject trail = new GameObject("fxTrail");
		trail.AddComponent<ParticleSystem>();
		// AddComponent runs Awake at once in the stub, so the GameManager singleton is set here,
		// before any Start.
		new GameObject("GameManager").AddComponent<GameManager>().prefabs.fxTrail = trail;
		GameObject sound = new GameObject("SoundManager");
		sound.AddComponent<AudioSource>();
		// The manager finds clips by these names. Its looped sound plays on this object's
		// AudioSource.
		sound.AddComponent<SoundManager>().clips = new[] { "sfx_engineStart", "sfx_running", "sfx_reverse" }.Select(n => new AudioClip { name = n }).ToArray();

		GameObject ui = new GameObject("UIROOT") { tag = "UIROOT" };
		// The panels are children of UIROOT, so Show lists them in this order by walking its
		// transform.
		foreach (string n in new[] { "Camera", "ControlFire", "Water", "Steering" }) Child(ui, n);
		GameObject fire = new GameObject("FIRE") { tag = "FIRE" };
		fire.transform.position = new Vector3(100, 0, 50);
		// The fire is placed off the origin and turned 30° about Y, so the point the tests compute
		// with fire.TransformPoint(-20, 3, 0) is not a plain offset.
		fire.transform.rotation = Quaternion.Euler(0, 30, 0);
		GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.transform.position = new Vector3(0, 5, -10);
		cam.AddComponent<Camera>();
		cam.AddComponent<SmoothFollow>();
		// Frame skips disabled behaviours, so this one does nothing until something enables it.
		cam.AddComponent<LookAtFire>().enabled = false;

		GameObject car = new GameObject("Vehicle") { tag = "VEHICLE" };
		car.AddComponent<Rigidbody>();
		car.AddComponent<AudioSource>();
		car.AddComponent<Collider>();
		PlayerVehicle v = car.AddComponent<PlayerVehicle>();
		v.FrontLeftWheel = Child(car, "FrontLeftWheel").AddComponent<WheelCollider>();
		v.FrontRightWheel = Child(car, "FrontRightWheel").AddComponent<WheelCollider>();
		v.BackLeftWheel = Child(car, "BackLeftWheel").AddComponent<WheelCollider>();
		v.BackRightWheel = Child(car, "BackRightWheel").AddComponent<WheelCollider>();
		v.FrontLeftWheelObject = Child(car, "FrontLeftWheelModel");
		v.FrontRightWheelObject = Child(car, "FrontRightWheelModel");
		v.BackLeftWheelObject = Child(car, "BackLeftWheelModel");
		v.BackRightWheelObject = Child(car, "BackRightWheelModel");
		v.trailHolderRight = Child(car, "trailHolderRight");
		// The tests expect rpm to be the mean front-wheel rpm times the current ratio. Wheels at
		// 40 and 60 in gear 0 give 50 × 20 = 1000.
		v.GearRatio = new float[] { 20, 10, 5 };

		Goal = new GameObject("Goal");
		Goal.AddComponent<Collider>();
		Goal.AddComponent<GoalArea>();
		// Iterates over a snapshot because a Start handler may create GameObjects, and adding to
		// the list during a plain foreach would throw.
		foreach (GameObject g in GameObject.scene.ToArray()) g.SendMessage("Start");
		return v;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g;
	}

	// One frame: Update, then LateUpdate, on enabled behaviours only.
	public static void Frame()
	{
		// Every enabled behaviour gets Update before any behaviour gets LateUpdate. Each pass
		// takes a snapshot of the scene, because effects add objects. Enabled is read at call
		// time. activeSelf is not checked.
		foreach (string message in new[] { "Update", "LateUpdate" })
			foreach (GameObject g in GameObject.scene.ToArray())
				foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
					if (b.enabled) b.Call(message);
	}

	// The physics' part: the front wheels turn at these rpm during the frame.
	public static void Frame(PlayerVehicle v, float left, float right)
	{
		// Set before the frame so that Update reads these values.
		v.FrontLeftWheel.rpm = left;
		v.FrontRightWheel.rpm = right;
		Frame();
	}

	static void Main(string[] args)
	{
		Application.platform = args.Contains("android") ? RuntimePlatform.Android : RuntimePlatform.WindowsPlayer;
		PlayerVehicle v = Load();
		GameManager gm = Singleton<GameManager>.Instance;
		gm.accelerating = true;
		gm.acumWheelRotation = 500;
		Input.axes["Vertical"] = 1;
		Input.axes["Horizontal"] = 0.5f;
		Show("start", v);
		Frame(v, 40, 60); Show("forward", v);
		Frame(v, 200, 200); Show("shift up", v);
		gm.currentGear = 1;
		Input.axes["Vertical"] = -1;
		// The tests expect no loop on the first reversing frame and the reverse loop from the
		// second frame on.
		Frame(v, -30, -30); Show("reverse, loop changing", v);
		Frame(v, -30, -30); Show("reverse", v);
		gm.accelerating = false;
		Input.axes["Vertical"] = 0;
		Frame(v, 30, 30); Show("coasting", v);
		v.PressBrake(); Show("brake", v);
		v.ReleaseBrake(); Show("release", v);
		gm.accelerating = true;
		gm.currentGear = 0;
		Input.axes["Vertical"] = 1;
		Frame(v, 40, 40); Show("drive on", v);
		// Call passes the collider as the handler's single argument. The tests show that a
		// collider other than the vehicle's completes nothing.
		Goal.SendMessage("OnTriggerEnter", v.GetComponent<Collider>()); Show("goal", v);
		// At 1/60 s per frame this covers three seconds, printed at frames 60, 120 and 180.
		for (int i = 1; i <= 180; i++)
		{
			Frame();
			if (i % 60 == 0) Show("camera on fire, frame " + i, v);
		}
	}

	static void Show(string step, PlayerVehicle v)
	{
		GameManager gm = Singleton<GameManager>.Instance;
		AudioSource loop = SoundManager.Instance.audio;
		GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
		var shown = GameObject.FindGameObjectWithTag("UIROOT").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.name);
		Console.WriteLine($"{step}: rpm {v.GetRPM()}, gear {v.CurrentGear}, torque {v.FrontLeftWheel.motorTorque}/{v.FrontRightWheel.motorTorque}, " +
			$"steer front {v.FrontLeftWheel.steerAngle} rear {v.BackLeftWheel.steerAngle}, brake {v.FrontLeftWheel.brakeTorque}, " +
			$"loop {(loop.isPlaying ? loop.clip.name : "none")}, trail {EffectManager.IsEffectPlaying(gm.prefabs.fxTrail, v.trailHolderRight)}, " +
			$"UI [{string.Join(", ", shown)}], completed {gm.levelCompleted}, constraints {v.rigidbody.constraints}, " +
			$"camera {(cam.GetComponent<LookAtFire>().enabled ? "LookAtFire" : "SmoothFollow")} at {cam.transform.position}");
	}
}
