/*
 * Turns device tilt into camera pitch (local x) and yaw (local y) every frame. When Start gets an
 * instance from the native Android plugin, Update reads orientation, pitch and roll from it;
 * otherwise it falls back to Input.acceleration. Each path eases the current angles toward scaled
 * targets, adds the decaying offsets and the PlayerMovement and TouchMotion adjustments, then
 * writes the transform and passes the world yaw to PlayerMovement. Every pitch change goes through
 * onPitchChange, which opens or closes the gun cylinder and shows or hides cards. Reset clears the
 * init flags so the next frame re-seeds from the sensor.
 */
using UnityEngine;

public class AndroidNativeSensors : MonoBehaviour {

	#region Members

	/// <summary>
	/// Clamp in degrees for pitchOffset, applied only inside AdjustPitchOffset.
	/// </summary>
	static float MAX_PITCH_OFFSET = 15f;
	static float MAX_ORIENTATION_OFFSET = 30f;

	public GUIText sensorInputText;

	public bool inputPitch = false;
	public bool inputOrientation = false;

	/// <summary>
	/// Static and shared by all instances; fetched again from the plugin class in Start and on
	/// every native-path Update.
	/// </summary>
	static AndroidJavaObject sensorPlugin;
	/// <summary>
	/// Set once by the static constructor and checked by Update to allow the native path.
	/// </summary>
	static bool isAndroid = false;

	/// <summary>
	/// Smoothing state: each current value moves toward its target by a fraction every frame. The
	/// init flags record that the current values were seeded from a first reading, and Reset clears
	/// them.
	/// </summary>
	bool initPitchSet = false;
	float currentPitch = 0f;
	float targetPitch = 0f;
	float prevSensorPitch = 0f;
	float currentSensorPitch = 0f;
	bool initRollSet = false;
	float currentRoll = 0f;
	float targetRoll = 0f;
	float lastRoll = 0f;
	bool initOrientationSet = false;
	float centerOrientation = 0f;
	float currentOrientation = 0f;
	float targetOrientation = 0f;
	float orientationAdjust = 0f;
	float sensorOrientation = 0f;
	float lastOrientation = 0f;

	/// <summary>
	/// Starts at -180 degrees and is moved toward zero by Update at 1/orientationRestoreDamping
	/// degrees per second, which is 0.01 with the default of 100.
	/// </summary>
	float orientationOffset = -180f;
	/// <summary>
	/// Defaults for the accelerometer path; Start overwrites them from the plugin, and the
	/// accelerometer branch of Update resets the dampening to 4 on every frame it runs.
	/// </summary>
	float pitchDampen = 3f;
	float minPitchChange = 0.5f;
	float rollDampen = 3f;
	float minRollChange = 0.5f;
	float orientationDampen = 3f;
	float minOrientationChange = 2f;
	float maxOrientationChange = 10f;
	float rollMultiplier = 1f;

	/// <summary>
	/// Extra pitch added after smoothing; Update decays it toward zero.
	/// </summary>
	float pitchOffset = 0f;
	/// <summary>
	/// Ring buffer for getAverageOrientation, allocated only when the plugin reports a positive
	/// size, so a size of 0 turns averaging off.
	/// </summary>
	float[] orientationHistory;
	int orientationHistorySize = 0;
	int orientationHistoryPos = 0;
	
	GunCylinder gunCylinder;
	public GameObject gunCylinderModel;

	CardController cardController;
	GUIController guiController;
	public GameObject gui;

	/// <summary>
	/// Start sets all three together, and they mark sensors present only when the plugin instance
	/// was obtained.
	/// </summary>
	bool hasGyroscope = false;
	bool hasCompass = false;
	bool disableCompass = true;

	PlayerMovement playerMovement;

	TouchMotion touchMotion;

	/// <summary>
	/// Yaw offsets from PlayerMovement and TouchMotion, plus a pitch offset from TouchMotion, read
	/// again on every unpaused frame.
	/// </summary>
	float cameraAdjust = 0f;
	float playerCameraAdjust = 0f;
	float playerCameraYAdjust = 0f;

	/// <summary>
	/// The last angles applied; the transform is written and callbacks fire only when a new value
	/// differs from these.
	/// </summary>
	float prevPitch = 0f;
	float prevOrientation = 0f;

	/// <summary>
	/// True while a tilt opened the cylinder; reloadTime counts the seconds the raw pitch then
	/// stays above sensorReloadPitch.
	/// </summary>
	bool reloading = false;
	float reloadTime = 0f;

	/// <summary>
	/// Target gain is sensitivity plus a constant that depends on the path, for example 0.5 + 0.6 =
	/// 1.1 for native pitch.
	/// </summary>
	bool motionAimingEnabled = true;
	float pitchSensitivity = 0.5f;
	float rollSensitivity = 0.5f;
	bool orientationEnabled = true;

	#endregion

	#region Inspector Settings
	/// <summary>
	/// Divisors for offset decay: each frame moves an offset by deltaTime / damping degrees.
	/// </summary>
	public float pitchRestoreDamping = 100f;
	public float orientationRestoreDamping = 100f;

	/// <summary>
	/// reloadPitch is compared with the adjusted camera pitch and sensorReloadPitch with the raw
	/// sensor pitch.
	/// </summary>
	public float reloadPitch = 50f;
	public float sensorReloadPitch = 75f;

	/// <summary>
	/// Cards are shown while the adjusted pitch is at or below this value.
	/// </summary>
	public float activateCardPitch = -30f;

	/// <summary>
	/// When false, Start skips the plugin and Update always takes the accelerometer path.
	/// </summary>
	public bool useNativeSensorCode = true;

	#endregion

	#region Constants

	/// <summary>
	/// Scale used for the camAdjust gain in the accelerometer path.
	/// </summary>
	const float ROLL_ADJUST_AMOUNT = 0.04f;
	const float PITCH_ADJUST_AMOUNT = 0.04f;

	/// <summary>
	/// Seconds the phone may stay tilted past sensorReloadPitch during a reload before the tilt
	/// message flashes.
	/// </summary>
	const float MAX_RELOAD_TIME = 2f;

	#endregion

	#region MonoBehavior

	/// <summary>
	/// Runs once for the type, before its first use, to record whether the platform is Android.
	/// </summary>
	static AndroidNativeSensors()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			isAndroid = true;
		}
	} 
	
	/// <summary>
	/// Zeroes all smoothing and offset state except orientationOffset and clears the init flags, so
	/// the next Update seeds from the sensor again. Yaw is zeroed at once and the new world yaw is
	/// sent to PlayerMovement.
	/// </summary>
	public void Reset()
	{
		initPitchSet = false;
		currentPitch = 0f;
		targetPitch = 0f;
		prevSensorPitch = 0f;
		currentSensorPitch = 0f;
		initRollSet = false;
		currentRoll = 0f;
		targetRoll = 0f;
		lastRoll = 0f;
		initOrientationSet = false;
		centerOrientation = 0f;
		currentOrientation = 0f;
		targetOrientation = 0f;
		orientationAdjust = 0f;
		sensorOrientation = 0f;
		lastOrientation = 0f;
		pitchOffset = 0f;
		cameraAdjust = 0f;
		playerCameraAdjust = 0f;
		playerCameraYAdjust = 0f;
		prevPitch = 0f;
		prevOrientation = 0f;

		this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x,0f,this.transform.localEulerAngles.z);
		if(playerMovement != null)
		{
			playerMovement.SetCameraAngle(this.transform.eulerAngles.y);
		}
	}

	// Use this for initialization
	void Start () {
		// Expects PlayerMovement on the parent, TouchMotion on this object and the GUI components
		// on gui; any that are missing are logged and their features skipped later.
		playerMovement = transform.parent.GetComponent<PlayerMovement>();
		if(playerMovement == null)
		{
			Debug.Log("PlayerMovement not found");
		}
		else
		{

		}

		touchMotion = transform.GetComponent<TouchMotion>();
		if(touchMotion == null)
		{
			Debug.Log("TouchMotion not found");
		}
		else
		{
			
		}

		if(gunCylinderModel != null)
		{
			gunCylinder = gunCylinderModel.GetComponent<GunCylinder>();
		}
		else
		{
			Debug.Log("Gun Cylinder not found");
		}

		if(gui != null)
		{
			cardController = gui.GetComponent<CardController>();
			guiController = gui.GetComponent<GUIController>();
		}
		else
		{
			Debug.Log("Card Controller not found");
		}

		// A plugin instance supplies the tuning values and marks gyroscope and compass present,
		// and that is what lets Update take the native path.
		if(useNativeSensorCode)
		{
			//check native sensor plugin
			using (
				AndroidJavaClass cls_Nativesensors = new AndroidJavaClass ("com.midenor.sensors.NativeSensors")
				)
			{
				sensorPlugin = cls_Nativesensors.CallStatic<AndroidJavaObject> ("instance");
				if(sensorPlugin != null)
				{
					pitchDampen = sensorPlugin.Call<float> ("getPitchDampen");
					minPitchChange = sensorPlugin.Call<float> ("getMinPitchChange");
					orientationDampen = sensorPlugin.Call<float> ("getOrientationDampen");
					minOrientationChange = sensorPlugin.Call<float>("getMinOrientationChange");
					maxOrientationChange = sensorPlugin.Call<float>("getMaxOrientationChange");
					// A size of zero or less leaves orientationHistory null, so
					// getAverageOrientation returns its input unchanged.
					orientationHistorySize = sensorPlugin.Call<int>("getOrientationHistorySize");
					if(orientationHistorySize > 0)
					{
						orientationHistory = new float[orientationHistorySize];
					}
					orientationAdjust = sensorPlugin.Call<float>("getOrientationAdjust");

					rollDampen = sensorPlugin.Call<float>("getRollDampen");
					minRollChange = sensorPlugin.Call<float>("getMinRollChange");
					rollMultiplier = sensorPlugin.Call<float>("getRollMultiplier");
					hasGyroscope = true;
					hasCompass = true;
					disableCompass = false;
					Debug.Log("Android Native Sensors Initialized");


				}
				else
				{
					// No instance, so the accelerometer defaults are restored.
					hasGyroscope = false;
					hasCompass = false;
					disableCompass = true;
					pitchDampen = 3f;
					rollDampen = 3f;
					minPitchChange = 0.5f;
					minRollChange = 0.5f;
				}
			}
		}
		else
		{
			hasGyroscope = false;
			hasCompass = false;
			disableCompass = true;
			pitchDampen = 3f;
			rollDampen = 3f;
			minPitchChange = 0.5f;
			minRollChange = 0.5f;
		}
	}

	/// <summary>
	/// Adds to pitchOffset and clamps it to ±15; for example, 12 plus 5 gives 15.
	/// </summary>
	void AdjustPitchOffset(float adjustmentAmount)
	{
		pitchOffset += adjustmentAmount;

		if(pitchOffset > MAX_PITCH_OFFSET)
		{
			pitchOffset = MAX_PITCH_OFFSET;
		}
		else if(pitchOffset < -1f * MAX_PITCH_OFFSET)
		{
			pitchOffset = -1f * MAX_PITCH_OFFSET;
		}
	}

	/// <summary>
	/// Unlike the pitch offset, this offset has no clamp.
	/// </summary>
	void AdjustOrientationOffset(float adjustmentAmount)
	{
		orientationOffset += adjustmentAmount;
	}
	 
	/// <summary>
	/// Does nothing while the GUI reports paused. Otherwise it times the reload, refreshes the
	/// camera adjustments and decays both offsets, then runs exactly one path: the native plugin
	/// path, which returns early, or the accelerometer path further down.
	/// </summary>
	void Update () 
	{
		//Check if HUD hidden
		if(guiController != null && guiController.IsPaused())
		{
			return;
		}

		//check reloading
		if(reloading && currentSensorPitch > sensorReloadPitch)
		{
			reloadTime += Time.deltaTime;

			if(reloadTime > MAX_RELOAD_TIME)
			{
				if(guiController != null)
				{
					guiController.FlashTiltPhoneMessage();
					reloading = false;
				}
			}

		}

		if(playerMovement != null)
		{
			cameraAdjust = playerMovement.GetCameraAdjust();
		}

		if(touchMotion != null)
		{
			playerCameraAdjust = touchMotion.GetCameraAdjust();
			playerCameraYAdjust = touchMotion.GetCameraYAdjust();
		}

		//restore pitch over time
		if(pitchOffset <= 1f && pitchOffset >= -1f)
		{
			pitchOffset = 0f;
		}
		else if(pitchOffset > 1f)
		{
			pitchOffset -= Time.deltaTime / pitchRestoreDamping;
		}
		else if(pitchOffset < 1f)
		{
			pitchOffset += Time.deltaTime / pitchRestoreDamping;
		}

		//restore orientation over time
		if(orientationOffset <= 1f && orientationOffset >= -1f)
		{
			orientationOffset = 0f;
		}
		else if(orientationOffset > 1f)
		{
			orientationOffset -= Time.deltaTime / orientationRestoreDamping;
		}
		else if(orientationOffset < 1f)
		{
			orientationOffset += Time.deltaTime / orientationRestoreDamping;
		}

		// Taken only on Android with sensors marked present and the compass enabled. This branch
		// always returns, even when the instance is missing here, in which case it only shows a
		// message.
		if(isAndroid && useNativeSensorCode)
		{
			//check native sensor plugin
			if(hasCompass || hasGyroscope)
			{
				if(!disableCompass)
				{
					using (
						AndroidJavaClass cls_Nativesensors = new AndroidJavaClass ("com.midenor.sensors.NativeSensors")
						)
					{
						sensorPlugin = cls_Nativesensors.CallStatic<AndroidJavaObject> ("instance");
						if(sensorPlugin != null)
						{
							// The array is read as orientation, pitch and roll, all treated as
							// degrees.
							float[] data = sensorPlugin.Call<float[]>("getSensorData");
							
							float orientation = data[0];
							float pitch = data[1];
							float roll = data[2];
							
							if(sensorInputText != null)
							{
								sensorInputText.guiText.text = roll + ", " + pitch;
							}
							
							if( inputPitch == true)
							{
								float sensorPitch = pitch;
								
								// The first reading seeds current, target and previous pitch to
								// the raw value, so the camera does not sweep from 0.
								if(!initPitchSet)
								{
									if(motionAimingEnabled)
									{
										currentPitch = sensorPitch;
									}
									currentPitch = sensorPitch;
									targetPitch = currentPitch;
									prevPitch = currentPitch;
									
									initPitchSet = true;
								}
								
								float curPitch = this.transform.localEulerAngles.x;
								float change = sensorPitch - currentPitch;
								
								// Changes smaller than minPitchChange keep the old target. For
								// example, raw 40 with sensitivity 0.5 gives a target of 40 × 1.1
								// = 44.
								if(Mathf.Abs(change) >= minPitchChange)
								{
									targetPitch = sensorPitch * (pitchSensitivity + 0.6f);
								}
								
								if(motionAimingEnabled)
								{
									// Covers 1/pitchDampen of the remaining gap each frame; with
									// dampen 3, going from 0 toward 44 gives 14.67 and then 24.44.
									// With aiming off, currentPitch holds still.
									currentPitch += (targetPitch - currentPitch)/pitchDampen;
								}
								else
								{
									change = 0f;
								}
								
								// Clamped both before and after the offsets are added, so the
								// camera pitch stays within ±90.
								if(currentPitch > 90f)
								{
									currentPitch = 90f;
								}
								else if(currentPitch < -90f)
								{
									currentPitch = -90f;
								}
								
								float adjPitch = currentPitch + pitchOffset + playerCameraYAdjust;
								
								if(adjPitch > 90f)
								{
									adjPitch = 90f;
								}
								else if(adjPitch < -90f)
								{
									adjPitch = -90f;
								}
								
								if(adjPitch != prevPitch)
								{
									this.transform.localEulerAngles = new Vector3(adjPitch, this.transform.localEulerAngles.y, this.transform.localEulerAngles.z);
								}
								
								// Also fires when only the raw pitch moved, because the reload
								// test in onPitchChange uses the raw value.
								if(adjPitch != prevPitch || sensorPitch != prevSensorPitch)
								{
									onPitchChange(adjPitch, sensorPitch);
									prevPitch = adjPitch;
									prevSensorPitch = sensorPitch;
								}
								
								if(sensorInputText != null)
								{
								}
							}
							
							if(inputOrientation == true)
							{
								sensorOrientation = orientation;
								float sensorRoll = roll;
								
								// On the first reading yaw starts at 0 and the current heading
								// becomes centerOrientation, so later headings are measured from
								// where the phone pointed at the start.
								if(!initOrientationSet)
								{
									currentOrientation = 0f;
									targetOrientation = 0f;
									lastOrientation = 0f;
									prevOrientation = currentOrientation;
									centerOrientation = sensorOrientation;
									
									if(motionAimingEnabled)
									{
										currentRoll = sensorRoll;
									}
									targetRoll = currentRoll;
									lastRoll = currentRoll;
									
									initOrientationSet = true;
								}
								
								float rollChange = sensorRoll - currentRoll;
								
								// The gain is larger with orientation off (sensitivity + 1.3, so
								// 1.8 versus 1.3 at 0.5), and in that mode roll alone sets the
								// yaw.
								if(Mathf.Abs(rollChange) >= minRollChange)
								{
									if(orientationEnabled)
									{
										targetRoll = sensorRoll * (rollSensitivity + 0.8f);
									}
									else
									{
										targetRoll = sensorRoll * (rollSensitivity + 1.3f);
									}
								}
								
								if(targetRoll != currentRoll)
								{
									if(motionAimingEnabled)
									{
										currentRoll += (targetRoll - currentRoll)/rollDampen;
									}
									else
									{
										rollChange = 0f;
									}
								}
								
								// Heading relative to the starting direction, from -180 to 180.
								sensorOrientation = Mathf.DeltaAngle(centerOrientation, sensorOrientation);
								
								float curOrientation = this.transform.localEulerAngles.y;
								
								float change = sensorOrientation - currentOrientation;
								
								// Heading moves under minOrientationChange are ignored, and larger
								// ones are limited to maxOrientationChange from the last target.
								// For example, last 10, sensor 35 and max 10 give 20, which is
								// then averaged.
								if(Mathf.Abs(change) >= minOrientationChange)
								{
									float orientationDiff = sensorOrientation - lastOrientation;
									
									if(orientationDiff > maxOrientationChange)
									{
										targetOrientation = lastOrientation + maxOrientationChange;
									}
									else if(orientationDiff < -1f * maxOrientationChange)
									{
										targetOrientation = lastOrientation - maxOrientationChange;
									}
									else
									{
										targetOrientation = sensorOrientation;
									}
									
									lastOrientation = targetOrientation;
									
									//average orientation
									targetOrientation = getAverageOrientation(targetOrientation);
								}
								
								lastRoll = currentRoll;
								
								if(motionAimingEnabled)
								{
									if(orientationEnabled)
									{
										// Yaw eases toward the target and adds roll ×
										// rollMultiplier each frame, so a held roll settles at an
										// offset of roll × multiplier × dampen. For example,
										// target 0, roll 5, multiplier 1 and dampen 3 settle at
										// 15. Without orientation, yaw is just the scaled roll.
										currentOrientation += (targetOrientation - currentOrientation)/orientationDampen + (currentRoll * rollMultiplier);
									}
									else
									{
										currentOrientation = (currentRoll * rollMultiplier);
									}
								}
								
								float adjOrientation = currentOrientation;
								
								// The plugin's fixed adjust and the decaying offset are added
								// first, then the player and touch yaw adjustments.
								adjOrientation += orientationAdjust + orientationOffset;
								
								float playerOrientationAdjust = adjOrientation + cameraAdjust + playerCameraAdjust;
								
								if(playerOrientationAdjust != prevOrientation)
								{
									this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x, playerOrientationAdjust, this.transform.localEulerAngles.z);
									
									if(playerMovement != null)
									{
										playerMovement.SetCameraAngle(this.transform.eulerAngles.y);
									}
									
									prevOrientation = playerOrientationAdjust;
								}
								
								if(sensorInputText != null)
								{
								}
							}
						}
						else
						{
							if(sensorInputText != null)
							{
								sensorInputText.guiText.text = "No Sensor Plugin";
							}
						}
					}
					return;
				}
			}
		}
		// Accelerometer path: dampening and a 180-degree yaw adjust are set on every frame here,
		// overriding any plugin values.
		pitchDampen = 4f;
		minPitchChange = 0.5f;
		rollDampen = 4f;
		minRollChange = 0.5f;
		
		orientationAdjust = 180f;

		//local accelerometer data
		if(!isAndroid)
		{
			if(sensorInputText != null)
			{
				sensorInputText.guiText.text = "Not Android";
			}
		}
		
		// Input.acceleration is in units of g, so each axis reads roughly -1 to 1 while the phone
		// is held still; z × 90 turns tilt into degrees.
		Vector3 v = new Vector3(0,0,0);
		
		//get accelerometer
		v.z = Input.acceleration.z * -1; //accelerometer z index is negative when phone is raised
		v.x = Input.acceleration.x;
		v.y = Input.acceleration.y;
		
		//Check Pitch
		if( inputPitch == true)
		{
			//get orientation from accelerometer
			float sensorPitch = v.z * 90f;
			
			//adjust pitch when on back side
			if(v.y > 0f)
			{
				// When y is positive the pitch is mirrored about 90, so a raw 60 becomes 120.
				sensorPitch = 90f + (90f - sensorPitch);
			}
			
			// Seeds from the first reading; unlike the native path, the seed is skipped while
			// aiming is disabled.
			if(!initPitchSet)
			{
				if(motionAimingEnabled)
				{
					currentPitch = sensorPitch;
				}
				targetPitch = currentPitch;
				prevPitch = currentPitch;
				
				initPitchSet = true;
			}
			
			float curPitch = this.transform.localEulerAngles.x;
			float change = Mathf.Abs(sensorPitch - currentPitch);
			
			// Threshold on the absolute gap; the target gain is sensitivity + 0.5.
			if(change >= minPitchChange)
			{
				targetPitch = sensorPitch * (pitchSensitivity + 0.5f);
			}
			
			if(motionAimingEnabled)
			{
				currentPitch += (targetPitch - currentPitch)/pitchDampen;
			}
			else
			{
				change = 0f;
			}
			
			if(currentPitch > 90f)
			{
				currentPitch = 90f;
			}
			else if(currentPitch < -90f)
			{
				currentPitch = -90f;
			}
			
			//add in scalable camera adjustment
			float camAdjust = 1f + (15f - change) * PITCH_ADJUST_AMOUNT;
			
			// camAdjust = 1 + (15 − gap) × 0.04, with the gap forced to 0 while aiming is off: gap
			// 0 gives 1.6, gap 15 gives 1 and gap 40 gives 0. Small gaps therefore amplify the
			// pitch and large gaps shrink it.
			float adjPitch = currentPitch * camAdjust + pitchOffset + playerCameraYAdjust;
			
			if(adjPitch > 90f)
			{
				adjPitch = 90f;
			}
			else if(adjPitch < -90f)
			{
				adjPitch = -90f;
			}
			
			if(adjPitch != prevPitch)
			{
				this.transform.localEulerAngles = new Vector3(adjPitch, this.transform.localEulerAngles.y, this.transform.localEulerAngles.z);
			}
			
			// Calls onPitchChange on a change of either the adjusted or the raw pitch, as in the
			// native path.
			if(adjPitch != prevPitch || sensorPitch != prevSensorPitch)
			{
				onPitchChange(adjPitch, sensorPitch);
				prevPitch = adjPitch;
				prevSensorPitch = sensorPitch;
			}
		}
		
		//Check Orientation
		if(inputOrientation == true)
		{
			//get orientation from accelerometer
			float sensorRoll = v.x * 90f;
			
			// Uses initRollSet, which is separate from the native path's initOrientationSet.
			if(!initRollSet)
			{
				if(motionAimingEnabled)
				{
					currentRoll = sensorRoll;
				}
				targetRoll = currentRoll;
				prevOrientation = currentRoll;
				
				initRollSet = true;
			}
			
			float curOrientation = this.transform.localEulerAngles.y;
			float change = Mathf.Abs(sensorRoll - currentRoll);
			
			if(change >= minRollChange)
			{
				targetRoll = sensorRoll * (rollSensitivity + 0.5f);
			}
			
			if(motionAimingEnabled)
			{
				currentRoll += (targetRoll - currentRoll)/rollDampen;
			}
			else
			{
				change = 0f;
			}
			
			//add in scalable camera adjustment
			float camAdjust = 1f + (15f - change) * ROLL_ADJUST_AMOUNT;
			
			// Same camAdjust formula with ROLL_ADJUST_AMOUNT. For example, roll 10 with gap 0
			// gives 10 × 1.6 + 180 = 196 before the offsets.
			float adjRoll = currentRoll * camAdjust + orientationAdjust + orientationOffset + cameraAdjust + playerCameraAdjust;;

			if(adjRoll != prevOrientation)
			{
				this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x, adjRoll, this.transform.localEulerAngles.z);


				if(playerMovement != null)
				{
					playerMovement.SetCameraAngle(this.transform.eulerAngles.y);
				}

				prevOrientation = adjRoll;
			}
		}
		
		if(sensorInputText != null)
		{
		}
	}

	/// <summary>
	/// Writes the value into the ring buffer and returns the circular mean of all slots, the atan2
	/// of the summed sines and cosines, in -180 to 180. For example, 350 and 10 average to 0, not
	/// 180. Slots not yet written hold 0 and count toward the mean.
	/// </summary>
	float getAverageOrientation(float newOrientation)
	{
		if(orientationHistorySize > 0)
		{
			orientationHistory[orientationHistoryPos] = newOrientation;
			++orientationHistoryPos;
			
			if(orientationHistoryPos >= orientationHistorySize)
			{
				orientationHistoryPos = 0;
			}
			
			float average = 0f;
			float sumCos = 0f;
			float sumSin = 0f;
			
			foreach(float o in orientationHistory)
			{
				sumCos += Mathf.Cos(degreesToRadians(o));
				sumSin += Mathf.Sin(degreesToRadians(o));
			}
			
			average = radiansToDegrees(Mathf.Atan2(sumSin,sumCos));
			
			return average;
		}
		else
		{
			return newOrientation;
		}
	}

	float degreesToRadians(float angle)
	{
		return angle * (Mathf.PI/180f);
	}

	float radiansToDegrees(float angle)
	{
		return angle * (180f/Mathf.PI);
	}

	/// <summary>
	/// Records the raw pitch for the reload timer, then updates the cylinder and cards; it acts
	/// only on transitions, so repeated calls in the same state do nothing.
	/// </summary>
	void onPitchChange(float newPitch, float sensorPitch)
	{
		currentSensorPitch = sensorPitch;

		if(gunCylinder != null)
		{
			if(guiController == null || guiController.IsGUIVisible())
			{
				// Opens when either the adjusted pitch passes reloadPitch or the raw pitch passes
				// sensorReloadPitch, and closes only once both are back down. This runs only while
				// the GUI is visible or there is no GUI controller.
				if(gunCylinder.isClosed() && (newPitch > reloadPitch || sensorPitch > sensorReloadPitch))
				{
					reloading = true;
					gunCylinder.Open();
				}
				else if(gunCylinder.isOpen() && newPitch <= reloadPitch && sensorPitch < sensorReloadPitch)
				{
					reloading = false;
					reloadTime = 0f;

					if(guiController != null)
					{
						guiController.HideTiltPhoneMessage();
					}

					gunCylinder.Close();
				}
			}
		}

		if(cardController != null)
		{
			// With the default of -30, an adjusted pitch of -30 or lower shows the cards and
			// anything higher hides them.
			bool shouldActivate = (newPitch <= activateCardPitch);

			if(!cardController.IsActive() && shouldActivate)
			{
				cardController.ActivateCards();
			}
			else if(cardController.IsActive() && !shouldActivate)
			{
				cardController.DeactivateCards();
			}
		}
	}

	/// <summary>
	/// When false, the smoothed angles stop moving, but the offsets and the player adjustments are
	/// still applied.
	/// </summary>
	public void SetMotionAimingEnabled(bool enabled)
	{
		motionAimingEnabled = enabled;
	}

	/// <summary>
	/// Zeroes the smoothed angles but keeps the init flags, targets and centerOrientation, so
	/// smoothing resumes from 0 instead of re-seeding.
	/// </summary>
	public void ClearMotionAimData()
	{
		Debug.Log("Clear Motion Aim Data");
		currentPitch = 0f;
		currentRoll = 0f;
		currentOrientation = 0f;
	}

	/// <summary>
	/// The value is added to 0.6 (native) or 0.5 (accelerometer) to form the pitch target gain.
	/// </summary>
	public void SetPitchSensitivity(float sensitivity)
	{
		pitchSensitivity = sensitivity;
	}

	public void SetRollSensitivity(float sensitivity)
	{
		rollSensitivity = sensitivity;
	}

	/// <summary>
	/// When false, the native path ignores the heading and drives the yaw from roll only.
	/// </summary>
	public void EnableOrientation(bool orientationEnabled)
	{
		this.orientationEnabled = orientationEnabled;
	}

	#endregion
}
