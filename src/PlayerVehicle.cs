/*
 * Drives a four-wheel physics vehicle while the game manager is in its action phase and allows
 * moving. Each frame it derives engine RPM from front wheel speed, picks a gear, and applies front
 * motor torque from the manager's accelerate flag and gear value. It steers the front wheels when
 * rolling forward and the rear wheels when rolling backward, then turns the wheel meshes to match.
 * Looped engine sounds follow the driving direction; the brake methods raise front brake torque
 * and remove the trail particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerVehicle : MonoBehaviour {

	const float LOOP_SOUND_TIME = 2.7f;
	const float DEFAULT_BRAKE_TORQUE = 10.0f;
	const float MAX_STEER_ANG = 350;
	const float STEER_ADJUSTMENT_FACTOR = 0.08f;

	public WheelCollider FrontLeftWheel;
	public WheelCollider FrontRightWheel;
	public WheelCollider BackLeftWheel;
	public WheelCollider BackRightWheel;

	public GameObject FrontLeftWheelObject;
	public GameObject FrontRightWheelObject;
	public GameObject BackLeftWheelObject;
	public GameObject BackRightWheelObject;

	public GameObject trailHolderRight;

	public float []GearRatio;
	public int CurrentGear = 0;
	float EngineRPM = 0.0f;
	float EngineTorque = 100.0f;
	public float MaxEngineRPM =3000.0f;
	public float MinEngineRPM =1000.0f;
	float MaxWheelRPM = 100.0f;
	float MinWheelRPMForSound = 50.0f;

	float xRotation = 0.0f;

	public AudioClip runningSound;
	bool playingSound;
	float soundTimer;

	private AudioSource audioSource;
	private bool startSoundPlayed = false;
	private bool engineStarted = false;

	private int soundGear;

	void Start () 
	{
		// Lowering the centre of mass by one unit makes the body less prone to tipping in turns.
		rigidbody.centerOfMass += new Vector3(0,-1,0.01f);
		// Only the front wheels get a resting brake; the rear wheels are never braked here.
		FrontLeftWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
		FrontRightWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;

		soundTimer = LOOP_SOUND_TIME;
		playingSound = false;
		audioSource = audio;
	}

	void Update () 
	{
		// Outside this condition nothing is reassigned, so the wheels keep their last torque and
		// steer angles.
		if(Singleton<GameManager>.Instance.stateManager.GetCurrentState() == Singleton<GameManager>.Instance.gameStates.actionPhase && Singleton<GameManager>.Instance.busCanMove)
		{
			if(!startSoundPlayed)
			{
				if (!engineStarted)
				{
					SoundManager.Instance.PlaySound("sfx_engineStart", gameObject);
					engineStarted = true;
				}
				startSoundPlayed = true;
			}

			// Example: front rpm of 40 and 60 average 50, and with a ratio of 4 EngineRPM is 200.
			// ShiftGears reads this value, so it must be set first.
			EngineRPM = (FrontLeftWheel.rpm + FrontRightWheel.rpm)/2 * GearRatio[CurrentGear];
			ShiftGears();
			
			soundTimer += Time.deltaTime;
			
			if(Singleton<GameManager>.Instance.accelerating)
			{
				if(FrontLeftWheel.rpm > 20 && !EffectManager.IsEffectPlaying(Singleton<GameManager>.Instance.prefabs.fxTrail,trailHolderRight))
				{
					EffectManager.PlayEffect(Singleton<GameManager>.Instance.prefabs.fxTrail,trailHolderRight, 0, false);
				} 

				// Manager gear 0 means forward; any other value drives in reverse.
				if (Singleton<GameManager>.Instance.currentGear == 0)
				{
	 				// If the reverse loop is playing, it is stopped and the flag cleared, so the
	 				// forward loop starts on the next frame.
	 				if(!playingSound) 
					{
						SoundManager.Instance.PlayLoopedSound ("sfx_running", Singleton<GameManager>.Instance.soundVolume);
						playingSound = true;
						soundGear = 0;
					} else if (soundGear == 1)
					{
						SoundManager.Instance.StopLoopedSound();
						playingSound = false;
					}
		
					// Torque is divided by the gear ratio; for example, 100 / 4 gives 25.
					FrontLeftWheel.motorTorque = EngineTorque/GearRatio[CurrentGear];
					FrontRightWheel.motorTorque = EngineTorque/GearRatio[CurrentGear];
				} else
				{
					if(!playingSound) 
					{
						if (!engineStarted)
						{
							SoundManager.Instance.PlaySound("sfx_engineStart", gameObject);
							engineStarted = true;
						}
						SoundManager.Instance.PlayLoopedSound ("sfx_reverse", Singleton<GameManager>.Instance.soundVolume);
						playingSound = true;
						soundGear = 1;
					} else if (soundGear == 0)
					{
						SoundManager.Instance.StopLoopedSound();
						playingSound = false;
					}
					
					// Same magnitude as forward, negated to push backward.
					FrontLeftWheel.motorTorque = EngineTorque/GearRatio[CurrentGear]*-1;
					FrontRightWheel.motorTorque = EngineTorque/GearRatio[CurrentGear]*-1;
				}
				

			} else 
			{
				// The loop is cut only while the wheel turns slower than 50 rpm in either
				// direction; at exactly 0 rpm this test is false.
				if ((FrontLeftWheel.rpm > 0 && FrontLeftWheel.rpm < MinWheelRPMForSound) || (FrontLeftWheel.rpm < 0 && FrontLeftWheel.rpm > -MinWheelRPMForSound))
				{
					SoundManager.Instance.StopLoopedSound();
					playingSound = false;
				}
				
				FrontLeftWheel.motorTorque = 0;
				FrontRightWheel.motorTorque = 0;
			}
			
			// Example: acumWheelRotation of -500 gives a sign of -1 and clamps to 350, so
			// steerValue is -350 and the front angle is -(0.08 * -350) = 28 degrees.
			float sign = Mathf.Sign(Singleton<GameManager>.Instance.acumWheelRotation);
			float rotValue = Mathf.Abs(Singleton<GameManager>.Instance.acumWheelRotation);
			float steerValue = sign*Mathf.Clamp (rotValue, 0, MAX_STEER_ANG);
			
			
			if (FrontLeftWheel.rpm >= 0)
			{
				
				FrontLeftWheel.steerAngle = -(STEER_ADJUSTMENT_FACTOR*steerValue);
				FrontRightWheel.steerAngle = -(STEER_ADJUSTMENT_FACTOR*steerValue);
				
				BackLeftWheel.steerAngle = 0;
				BackRightWheel.steerAngle = 0;
				
			} else 
			{
				
				FrontLeftWheel.steerAngle = 0;
				FrontRightWheel.steerAngle = 0;
				
				BackLeftWheel.steerAngle = STEER_ADJUSTMENT_FACTOR*steerValue;
				BackRightWheel.steerAngle = STEER_ADJUSTMENT_FACTOR*steerValue;
			}
			
			// Off Android, the Vertical and Horizontal axes overwrite the torque and steering set
			// above, including the zero torque of the coasting branch. Vertical (-1 to 1) scales
			// torque, and Horizontal gives up to 20 degrees of steer.
			if(Application.platform != RuntimePlatform.Android)
			{
				FrontLeftWheel.motorTorque = EngineTorque/GearRatio[CurrentGear]*Input.GetAxis("Vertical");
				FrontRightWheel.motorTorque = EngineTorque/GearRatio[CurrentGear]*Input.GetAxis("Vertical");
				
				if(FrontLeftWheel.rpm >= 0)
				{
					FrontLeftWheel.steerAngle = 20*Input.GetAxis("Horizontal");
					FrontRightWheel.steerAngle = 20*Input.GetAxis("Horizontal");
					
					BackLeftWheel.steerAngle = 0;
					BackRightWheel.steerAngle = 0;
				} else 
				{
					FrontLeftWheel.steerAngle = 0;
					FrontRightWheel.steerAngle = 0;
					
					BackLeftWheel.steerAngle = -20*Input.GetAxis("Horizontal");
					BackRightWheel.steerAngle = -20*Input.GetAxis("Horizontal");
				}
			}

			
			// Spin grows by 10 degrees every frame, independent of wheel speed.
			xRotation += 10;
			Quaternion newWheelFront = Quaternion.Euler(xRotation, FrontLeftWheel.steerAngle, 0);
			Quaternion newWheelBack = Quaternion.Euler(xRotation, 0, 0);
			
			// In reverse, the front meshes use the negated rear steer angle.
			if (FrontLeftWheel.rpm < 0)
			{
				newWheelFront =  Quaternion.Euler(xRotation, -BackLeftWheel.steerAngle, 0);
			}
			
			// Each mesh eases toward its target at a rate of deltaTime * 10.
			FrontLeftWheelObject.transform.localRotation = Quaternion.Lerp(FrontLeftWheelObject.transform.localRotation,newWheelFront, Time.deltaTime*DEFAULT_BRAKE_TORQUE);
			FrontRightWheelObject.transform.localRotation = Quaternion.Lerp(FrontRightWheelObject.transform.localRotation,newWheelFront, Time.deltaTime*DEFAULT_BRAKE_TORQUE);
			BackLeftWheelObject.transform.localRotation = Quaternion.Lerp(BackLeftWheelObject.transform.localRotation,newWheelBack, Time.deltaTime*DEFAULT_BRAKE_TORQUE);
			BackRightWheelObject.transform.localRotation = Quaternion.Lerp(BackRightWheelObject.transform.localRotation,newWheelBack, Time.deltaTime*DEFAULT_BRAKE_TORQUE);
		}
	}

	/// <summary>
	/// Above MaxEngineRPM it picks the lowest-index gear whose ratio keeps front-left rpm * ratio
	/// under the max. Below MinEngineRPM it picks the highest-index gear that stays above the min,
	/// and if no gear fits the current one stays. Example: rpm 500, ratios {6, 4, 2}, max 3000:
	/// 500*6 = 3000 is not less, 500*4 = 2000 is, so gear 1.
	/// </summary>
	void ShiftGears()
	{
		int AppropiateGear = CurrentGear;
		if (EngineRPM >= MaxEngineRPM)
		{
			AppropiateGear = CurrentGear;
			for(int i =0; i < GearRatio.Length;i++)
			{
				if(FrontLeftWheel.rpm*GearRatio[i] < MaxEngineRPM)
				{
					AppropiateGear = i;
					break;
				}
				
			}
			
			CurrentGear = AppropiateGear;
		}
		
		if (EngineRPM <= MinEngineRPM)
		{
			AppropiateGear = CurrentGear;
			for(int j= GearRatio.Length-1; j >= 0;j--)
			{
				if(FrontLeftWheel.rpm*GearRatio[j] > MinEngineRPM )
				{
					AppropiateGear = j;
					break;
				}
				
			}
			
			CurrentGear = AppropiateGear;
		}
	}

	/// <summary>
	/// Clearing playingSound lets Update start a fresh loop on the next acceleration.
	/// </summary>
	public void PressBrake()
	{
		SoundManager.Instance.StopLoopedSound();
		playingSound = false;
		FullStop();
	}

	/// <summary>
	/// Raises the front brake torque to 40 from the default 10 and resets the gear to 0;
	/// ReleaseBrake restores the default.
	/// </summary>
	public void FullStop()
	{
		FrontLeftWheel.brakeTorque = 40.0f;
		FrontRightWheel.brakeTorque = 40.0f;
		CurrentGear = 0;
		
		// Only the first ParticleSystem found under the trail holder is removed on each call.
		if (trailHolderRight.gameObject.GetComponentInChildren<ParticleSystem>() != null)
		{
			Destroy(trailHolderRight.gameObject.GetComponentInChildren<ParticleSystem>());	
		}
	}
	
	public void ReleaseBrake()
	{
		FrontLeftWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
		FrontRightWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
	}

	public float GetRPM()
	{
		return EngineRPM;
	}
	
	/// <summary>
	/// Lowers the volume by 0.05 per frame until it is at or below 0.1, then restores the starting
	/// volume before stopping, so the next play starts at the earlier level.
	/// </summary>
	private IEnumerator StopSoundCoroutine() 
	{
		float volumeStart = audioSource.volume;
		do {
			audioSource.volume -= .05f;
			yield return null;
		} while (audioSource.volume > 0.1f);
		audioSource.volume = volumeStart;
		audioSource.Stop();
	}
	
	public void StopSound()
	{
		// Stops only when a source exists and the NGUI sound volume is above zero.
		if (audioSource != null && NGUITools.soundVolume > 0)
		{
			audioSource.Stop();
		}
	}
}
