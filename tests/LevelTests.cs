/*
 * Drives the level through Level.Load and Level.Frame, then checks the vehicle's torque, steering,
 * gears, sounds, trail, UI panels and camera after each step. The constructor rebuilds the scene
 * and resets the static platform, axes and NGUI volume for every test. Test parallelization is off
 * because the scene list, the input, the platform and the singletons are all static and shared
 * between tests.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelTests
{
	PlayerVehicle v;
	GameManager gm;
	AudioSource loop;

	public LevelTests()
	{
		// Tests run as Android, so only the keyboard test switches to the other platform.
		Application.platform = RuntimePlatform.Android;
		Input.axes.Clear();
		NGUITools.soundVolume = 1;
		v = Level.Load();
		gm = Singleton<GameManager>.Instance;
		gm.accelerating = true;
		loop = SoundManager.Instance.audio;
	}

	/// <summary>
	/// Reads "none" while the source is stopped, so a stopped loop and one never started look the
	/// same.
	/// </summary>
	string Loop() { return loop.isPlaying ? loop.clip.name : "none"; }
	bool Trail() { return EffectManager.IsEffectPlaying(gm.prefabs.fxTrail, v.trailHolderRight); }

	[Fact]
	public void DrivingForwardPowersTheFrontWheelsWithSoundAndTrail()
	{
		Level.Frame(v, 40, 60);
		Assert.Equal(5, v.FrontLeftWheel.motorTorque);
		Assert.Equal(5, v.FrontRightWheel.motorTorque);
		Assert.Equal("sfx_engineStart", v.audio.clip.name);
		Assert.True(v.audio.isPlaying);
		Assert.Equal("sfx_running", Loop());
		Assert.Equal(gm.soundVolume, loop.volume);
		Assert.True(Trail());
	}

	[Fact]
	public void OutsideTheActionPhaseOrWhileTheBusCannotMoveNothingChanges()
	{
		gm.stateManager.SetState("pause");
		Level.Frame(v, 40, 60);
		gm.stateManager.SetState(gm.gameStates.actionPhase);
		gm.busCanMove = false;
		Level.Frame(v, 40, 60);
		Assert.Equal(0, v.FrontLeftWheel.motorTorque);
		Assert.Equal(0, v.GetRPM());
		Assert.False(v.audio.isPlaying);
	}

	[Fact]
	public void ReversingChangesTheLoopAfterAFrameAndCoastingStopsIt()
	{
		Level.Frame(v, 40, 40);
		gm.currentGear = 1;
		// The first reversing frame already gives negative torque, but the loop is silent until
		// the next frame.
		Level.Frame(v, -30, -30);
		Assert.Equal(-5, v.FrontLeftWheel.motorTorque);
		Assert.Equal("none", Loop());
		Level.Frame(v, -30, -30);
		Assert.Equal("sfx_reverse", Loop());
		gm.accelerating = false;
		Level.Frame(v, -60, -60);
		Assert.Equal("sfx_reverse", Loop());
		Assert.Equal(0, v.FrontLeftWheel.motorTorque);
		Level.Frame(v, 0, 0);
		Assert.Equal("sfx_reverse", Loop());
		// At 0 rpm the reverse loop stays on; at -49 it is stopped.
		Level.Frame(v, -49, -49);
		Assert.Equal("none", Loop());
	}

	[Fact]
	public void GearboxShiftsUpAboveMaxRpmAndDownBelowMinRpm()
	{
		// Both wheels at 200 give 200 × 20 = 4000 rpm, which shifts up to gear 1 with torque 10.
		// At 60 in gear 1 the box shifts back down.
		Level.Frame(v, 200, 200);
		Assert.Equal(1, v.CurrentGear);
		Assert.Equal(10, v.FrontLeftWheel.motorTorque);
		Level.Frame(v, 60, 60);
		Assert.Equal(0, v.CurrentGear);
	}

	[Fact]
	public void SteeringIsCappedAndMovesToTheRearWheelsInReverse()
	{
		gm.acumWheelRotation = -500;
		Level.Frame(v, 40, 40);
		// The third argument is a precision in decimal places, needed because steer angles are
		// floats.
		Assert.Equal(28, v.FrontLeftWheel.steerAngle, 3);
		Assert.Equal(0, v.BackLeftWheel.steerAngle);
		Assert.NotEqual(v.FrontLeftWheelObject.transform.localRotation, v.BackLeftWheelObject.transform.localRotation);
		Assert.NotEqual(Quaternion.identity, v.BackLeftWheelObject.transform.localRotation);
		Level.Frame(v, -10, -10);
		// In reverse the steering moves from the front wheels to the rear wheels, with the sign
		// flipped.
		Assert.Equal(0, v.FrontRightWheel.steerAngle);
		Assert.Equal(-28, v.BackRightWheel.steerAngle, 3);
	}

	[Fact]
	public void OffAndroidTheKeyboardAxesOverwriteTorqueAndSteering()
	{
		Application.platform = RuntimePlatform.WindowsPlayer;
		gm.acumWheelRotation = 100;
		Input.axes["Horizontal"] = 0.5f;
		Level.Frame(v, 40, 40);
		Assert.Equal(0, v.FrontLeftWheel.motorTorque);
		Assert.Equal(10, v.FrontLeftWheel.steerAngle);
		Input.axes["Vertical"] = -1;
		Level.Frame(v, -10, -10);
		Assert.Equal(-5, v.FrontLeftWheel.motorTorque);
		Assert.Equal(-10, v.BackLeftWheel.steerAngle);
	}

	[Fact]
	public void BrakeStopsTheLoopAndTrailAndReleaseRestoresIt()
	{
		Level.Frame(v, 200, 200);
		v.PressBrake();
		Assert.Equal("none", Loop());
		// Braking sets brake torque to 40 and drops to gear 0. Releasing leaves 10.
		Assert.Equal(40, v.FrontLeftWheel.brakeTorque);
		Assert.Equal(0, v.CurrentGear);
		// No particle system may remain on the holder or anywhere below it.
		Assert.Null(v.trailHolderRight.GetComponentInChildren<ParticleSystem>());
		Assert.False(Trail());
		v.ReleaseBrake();
		Assert.Equal(10, v.FrontRightWheel.brakeTorque);
		Level.Frame(v, 40, 40);
		Assert.True(Trail());
	}

	[Fact]
	public void RpmIsTheMeanFrontWheelRpmTimesTheGearRatio()
	{
		Level.Frame(v, 40, 60);
		// (40 + 60) / 2 × 20 = 1000.
		Assert.Equal(1000, v.GetRPM());
	}

	[Fact]
	public void StopSoundStopsTheVehiclesSoundUnlessNguiIsMuted()
	{
		Level.Frame(v, 40, 40);
		NGUITools.soundVolume = 0;
		v.StopSound();
		Assert.True(v.audio.isPlaying);
		NGUITools.soundVolume = 1;
		v.StopSound();
		Assert.False(v.audio.isPlaying);
	}

	string[] Shown() { return GameObject.FindGameObjectWithTag("UIROOT").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.name).ToArray(); }

	[Fact]
	public void ReachingTheGoalShowsTheFireControlsFreezesTheVehicleAndTurnsTheCamera()
	{
		GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
		Assert.Equal(new[] { "Camera", "Steering" }, Shown());
		// The goal's own collider is not the vehicle's, so nothing may change.
		Level.Goal.SendMessage("OnTriggerEnter", Level.Goal.GetComponent<Collider>());
		Assert.False(gm.levelCompleted);
		Assert.True(cam.GetComponent<SmoothFollow>().enabled);

		Level.Goal.SendMessage("OnTriggerEnter", v.GetComponent<Collider>());
		Assert.Equal(new[] { "Camera", "ControlFire", "Water" }, Shown());
		Assert.True(gm.levelCompleted);
		Assert.False(gm.accelerating);
		// 126 = 2 + 4 + 8 + 16 + 32 + 64, which is every position and rotation freeze flag.
		Assert.Equal((RigidbodyConstraints)126, v.rigidbody.constraints);
		Assert.False(cam.GetComponent<SmoothFollow>().enabled);
		Assert.True(cam.GetComponent<LookAtFire>().enabled);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheCameraComesToThePointByTheFireAndFacesIt(bool smoothRotation)
	{
		Transform cam = GameObject.FindGameObjectWithTag("MainCamera").transform, fire = GameObject.FindGameObjectWithTag("FIRE").transform;
		LookAtFire look = cam.GetComponent<LookAtFire>();
		look.enabled = true;
		look.smoothRotation = smoothRotation;
		// 300 frames at 1/60 s is five seconds. Both assertions allow an error of two decimal
		// places.
		for (int i = 0; i < 300; i++) Level.Frame();
		// With the fire at (100, 0, 50) turned 30°, the target point is about (82.7, 3.0, 60.0).
		Assert.Equal(0, System.Numerics.Vector3.Distance(cam.position, fire.TransformPoint(-20, 3, 0)), 2);
		System.Numerics.Vector3 toFire = System.Numerics.Vector3.Normalize(fire.position - cam.position);
		// The camera's forward axis is its rotation applied to (0, 0, 1), compared with the unit
		// direction to the fire.
		Assert.Equal(0, System.Numerics.Vector3.Distance(cam.rotation * new Vector3(0, 0, 1), toFire), 2);
	}
}
