/*
 * Runs a modal calibration and sensitivity panel. showScreen and hideScreen flip the visible flag,
 * mark the shared DialogPanel open or closed, and pause or resume play through GUIController. They
 * also set a state that Update advances by scrubbing the slide-in or slide-out clip by hand with
 * real elapsed time. OnStartCalibration starts a countdown that Update decrements once per second,
 * asking GUIController to calibrate sensors partway through and switching to the sensor-stuck
 * instructions at the end. Slider and toggle callbacks write their values straight back to
 * GUIController, which Start also reads to seed them.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]
public class CalibrationScreen : MonoBehaviour {
	
	/// <summary>
	/// States advance CLOSED, OPENING, OPEN, CLOSING, CLOSED: showScreen sets OPENING, hideScreen
	/// sets CLOSING, and Update finishes each slide.
	/// </summary>
	private const int SCREEN_STATE_CLOSED = 0;
	private const int SCREEN_STATE_OPENING = 1;
	private const int SCREEN_STATE_OPEN = 2;
	private const int SCREEN_STATE_CLOSING = 3;
	
	private const float SLIDE_IN_SPEED = 1;
	private const float SLIDE_OUT_SPEED = 1;
	
	public GameObject screenPanel;
	public GameObject screenRoot;
	public GameObject calibrationControls;
	public GameObject calibrationInstructions;
	public GameObject sensorStuckInstructions;
	public UILabel numberLabel;
	public UILabel numberShadowLabel;
	public AudioClip openSound;
	public AudioClip closeSound;
	public ControlsScreen controlsScreen;
	public UISlider pitchSlider;
	public UISlider rollSlider;
	public UISlider orientationSlider;
	public UIToggle orientationEnabledToggle;
	
	private bool screenVisible = false;
	private GameObject gui;
	private GUIController guiController;
	/// <summary>
	/// When true, showing and hiding leave touch and pause alone, and closing hands over to
	/// controlsScreen. hideScreen clears it, so it applies to one visit only.
	/// </summary>
	private bool returnToControlsScreen = false;

	private DialogPanel dialogPanel;
	
	private int screenState = SCREEN_STATE_CLOSED;
	private float slideInAnimPos = 0;
	private float slideOutAnimPos = 0;
	/// <summary>
	/// Cached by Start. They stay zero when a clip is absent, and a zero length ends that slide on
	/// its first frame.
	/// </summary>
	private float slideInLength = 0;
	private float slideOutLength = 0;
	/// <summary>
	/// Real time of the previous Update. Delta is taken from realtimeSinceStartup so it does not
	/// depend on Time.timeScale.
	/// </summary>
	private float lastTime = 0;
	private string ANIM_SLIDE_IN = "PanelSlideIn";
	private string ANIM_SLIDE_OUT = "PanelSlideOut";
	private bool showControlsScreen = false;
	/// <summary>
	/// Seconds left in the calibration countdown; zero means none is running.
	/// </summary>
	private int countDownNumber = 0;
	private float timeSinceCount = 0.0f;
	private float SHOW_SCREEN_DELAY = 0.5f;
	
	// Use this for initialization
	void Start () {
		if (calibrationControls != null) {
			calibrationControls.SetActive(true);
		}
		
		if (calibrationInstructions != null) {
			calibrationInstructions.SetActive(false);
		}
		
		if (sensorStuckInstructions != null) {
			sensorStuckInstructions.SetActive(false);
		}
		
		gui = GameObject.FindGameObjectWithTag("GUI");
		if (gui != null) {
			guiController = gui.GetComponent<GUIController>();

			if (pitchSlider != null) {
				pitchSlider.value = guiController.GetPitchSensitivity();
			}
			
			if (rollSlider != null) {
				rollSlider.value = guiController.GetRollSensitivity();
			}
			
			if (orientationSlider != null) {
				orientationSlider.value = guiController.GetOrientationSensitivity();
			}
			
			if (orientationEnabledToggle != null) {
				orientationEnabledToggle.value = guiController.IsOrientationEnabled();
			}
		}

		if (screenRoot != null) {
			screenRoot.SetActive(false);
		}
		
		if (screenPanel != null && screenPanel.animation != null) {
			if (screenPanel.animation[ANIM_SLIDE_IN] != null) {
				slideInLength = screenPanel.animation[ANIM_SLIDE_IN].length;
			}
			if (screenPanel.animation[ANIM_SLIDE_OUT] != null) {
				slideOutLength = screenPanel.animation[ANIM_SLIDE_OUT].length;
			}
		}
		
		if (screenPanel != null) {
			dialogPanel = screenPanel.GetComponent<DialogPanel>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		float delta = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
		
		// Worked count from 5: after one second the labels show 4 and sensor calibration starts,
		// then 3, 2 and 1. At five seconds the count reaches 0 and FinishCalibration runs instead
		// of a label update.
		if (countDownNumber > 0) {
			timeSinceCount = timeSinceCount + delta;
			if (timeSinceCount >= 1.0f) {
				// Resetting to zero rather than subtracting drops any overshoot, so each step
				// lasts at least one second.
				timeSinceCount = 0.0f;
				countDownNumber--;
				
				if (countDownNumber > 0) {
					if (numberLabel != null) {
						numberLabel.text = countDownNumber.ToString();
					}
					if (numberShadowLabel != null) {
						numberShadowLabel.text = countDownNumber.ToString();
					}
					
					if (countDownNumber == 4) {
						StartCalibration();
					}
				} else {
					FinishCalibration();
				}
			}
		}
		
		switch (screenState) {
		case SCREEN_STATE_CLOSED:
			break;
			
		case SCREEN_STATE_OPENING:
			// The pose is set before the position advances, so the first frame shows the clip's
			// start.
			MoveAnimation(ANIM_SLIDE_IN, slideInAnimPos);	
			slideInAnimPos = slideInAnimPos + delta * SLIDE_IN_SPEED;
			if (slideInAnimPos >= slideInLength) {
				slideInAnimPos = 0.0f;
				screenState = SCREEN_STATE_OPEN;
				ClearAnimation(ANIM_SLIDE_IN);
			}
			break;
			
		case SCREEN_STATE_OPEN:
			break;
			
		case SCREEN_STATE_CLOSING:
			MoveAnimation(ANIM_SLIDE_OUT, slideOutAnimPos);			
			slideOutAnimPos = slideOutAnimPos + delta * SLIDE_OUT_SPEED;
			if (slideOutAnimPos >= slideOutLength) {
				slideOutAnimPos = 0.0f;
				screenState = SCREEN_STATE_CLOSED;
				ClearAnimation(ANIM_SLIDE_OUT);
				
				// The root is turned off and controlsScreen opened only after the slide-out has
				// fully played.
				if (screenRoot != null) {
					screenRoot.SetActive(false);
				}
				
				if (showControlsScreen) {
					showControlsScreen = false;
					if (controlsScreen != null) {
						controlsScreen.showScreen();
					}
				}
			}
			break;
		}
	}
	
	public void updateTouchSensitivity() {
		float val = UISlider.current.value;
	}	
	
	public void showScreen() {
		// Does nothing when another dialog holds the DialogPanel, the screen is already visible,
		// or the slide-in clip is missing.
		if (dialogPanel == null || !dialogPanel.IsDialogOpen()) {
			if (!screenVisible && screenPanel != null && screenPanel.animation != null && screenPanel.animation[ANIM_SLIDE_IN] != null) {
				if (dialogPanel != null) {
					dialogPanel.SetDialogOpen(true);
				}
				screenVisible = true;
				if (screenRoot != null) {
					screenRoot.SetActive(true);
				}
				
				if (guiController != null) {
					Analytics analytics = guiController.getAnalytics();
					if (analytics != null) {
						analytics.recordOneTimeUserMetric("CalibrationScreenShown");
					}
					
					// When returning from the controls screen, touch and pause state are left as
					// they are, matching hideScreen.
					if (!returnToControlsScreen) {
						guiController.EnableTouch(false);
						guiController.PauseDelayed(SHOW_SCREEN_DELAY, true);
					}
				}
							
				if (openSound != null) {
					audio.PlayOneShot(openSound, AudioListener.volume);
				}
				screenState = SCREEN_STATE_OPENING;
			}
		}
	}

	public void hideScreen() {
		// The countdown and panel reset run on every call, even when the screen is hidden and no
		// slide-out starts.
		countDownNumber = 0;
		timeSinceCount = 0.0f;
		
		if (calibrationControls != null) {
			calibrationControls.SetActive(true);
		}
		
		if (calibrationInstructions != null) {
			calibrationInstructions.SetActive(false);
		}
		
		if (sensorStuckInstructions != null) {
			sensorStuckInstructions.SetActive(false);
		}
		
		if (screenVisible && screenPanel != null && screenPanel.animation != null && screenPanel.animation[ANIM_SLIDE_OUT] != null) {
			if (dialogPanel != null) {
				dialogPanel.SetDialogOpen(false);
			}
			screenVisible = false;	
			
			if (guiController != null && !returnToControlsScreen) {
				guiController.EnableTouch(true);
				guiController.PauseGame(false);
			}
						
			if (closeSound != null) {
				audio.PlayOneShot(closeSound, AudioListener.volume);
			}
			screenState = SCREEN_STATE_CLOSING;
			
			// Update opens controlsScreen after the slide-out; the return flag is consumed here.
			if(returnToControlsScreen) {
				showControlsScreen = true;
				returnToControlsScreen = false;
			}
		}
	}
	
	/// <summary>
	/// Coroutine that deactivates the root after delay seconds; it runs only when started with
	/// StartCoroutine.
	/// </summary>
	public IEnumerator deactivateScreen(float delay) {
		yield return new WaitForSeconds(delay);
		if (screenRoot != null) {
			screenRoot.SetActive(false);
		}
	}
	
	IEnumerator ShowControlsScreen() {
		yield return new WaitForSeconds(SHOW_SCREEN_DELAY);
		if (controlsScreen != null) {
			controlsScreen.showScreen();
		}
	}
	
	public void SetReturnToControlsScreen(bool returnToControls) {
		returnToControlsScreen = returnToControls;
	}
	
	/// <summary>
	/// Each settings callback writes the control's current value to GUIController and does nothing
	/// until Start has found the controller.
	/// </summary>
	public void OnPitchSensitivityChange() {
		if (guiController != null && pitchSlider != null) {
			guiController.SetPitchSensitivity(pitchSlider.value);
		}
	}
	
	public void OnRollSensitivityChange() {
		if (guiController != null && rollSlider != null) {
			guiController.SetRollSensitivity(rollSlider.value);
		}
	}
	
	public void OnOrientationSensitivityChange() {
		if (guiController != null && orientationSlider != null) {
			guiController.SetOrientationSensitivity(orientationSlider.value);
		}
	}
	
	public void OnOrientationEnabledToggle() {
		if (guiController != null && orientationEnabledToggle != null) {
			guiController.SetOrientationEnabled(orientationEnabledToggle.value);
			// Switching orientation control also resets difficulty to GUIController's default.
			guiController.SetDifficulty(guiController.getDefaultDifficulty());
		}
	}
	
	public void OnStartCalibration() {
		if (calibrationControls != null) {
			calibrationControls.SetActive(false);
		}
		
		if (calibrationInstructions != null) {
			calibrationInstructions.SetActive(true);
		}
			
		if (sensorStuckInstructions != null) {
			sensorStuckInstructions.SetActive(false);
		}

		// Calling this again restarts the count at 5; Update does the counting.
		countDownNumber = 5;
		timeSinceCount = 0.0f;
		if (numberLabel != null) {
			numberLabel.text = countDownNumber.ToString();
		}
		if (numberShadowLabel != null) {
			numberShadowLabel.text = countDownNumber.ToString();
		}
		
		Analytics analytics = guiController.getAnalytics();
		if (analytics != null) {
			analytics.recordOneTimeUserMetric("StartCalibration");
		}
	}

	void StartCalibration() {
		Debug.Log("Start Sensor Calibration");
		if (guiController != null) {
			guiController.StartSensorCalibration();
		}
	}

	public void FinishCalibration() {
		if (calibrationControls != null) {
			calibrationControls.SetActive(false);
		}
		
		if (calibrationInstructions != null) {
			calibrationInstructions.SetActive(false);
		}
		
		if (sensorStuckInstructions != null) {
			sensorStuckInstructions.SetActive(true);
		}
	}
	
	/// <summary>
	/// Setting speed to zero before Play freezes the clip at animationTime, so Update drives the
	/// pose frame by frame. ClearAnimation restores speed 1 at the end.
	/// </summary>
	private void MoveAnimation(string clipName, float animationTime) {
		if (screenPanel != null && screenPanel.animation != null) {
			AnimationState state = screenPanel.animation[clipName];
			if (state != null) {
				state.time = animationTime;
				state.speed = 0;
				screenPanel.animation.Play(clipName);
			}
			else {
				Debug.Log(screenPanel.gameObject.name + ": Animation Not Found: " + clipName);
			}
		}	
	}
	
	private void ClearAnimation(string clipName) {
		if (screenPanel != null && screenPanel.animation != null) {
			AnimationState state = screenPanel.animation[clipName];
			if (state != null) {
				state.speed = 1;
			}
			else {
				Debug.Log(screenPanel.gameObject.name + ": Animation Not Found: " + clipName);
			}
		}
	}
}
