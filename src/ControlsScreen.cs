/*
 * Runs the controls settings panel with the same hand-driven slide in and out on real time. It
 * wires a touch sensitivity slider and a motion aiming toggle to GUIController and loads both from
 * it in Start. It also hands off to other screens: returnToPauseScreen makes a close reopen the
 * PauseScreen, and the calibration button closes this panel and opens the CalibrationScreen. In
 * both cases Update waits until the slide-out finishes before calling the next screen's
 * showScreen, and the pause and touch state are left alone during such hand-offs.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))] 
public class ControlsScreen : MonoBehaviour 
{
	public GameObject screenPanel;
	public GameObject screenRoot;
	
	public AudioClip openSound;
	public AudioClip closeSound;
	
	public PauseScreen pauseScreen;
	public CalibrationScreen calibrationScreen;
	
	public UISlider touchSensitivitySlider;
	public UIToggle motionAimingToggle;
							
	bool screenVisible = false;
	
	GameObject gui;
	GUIController guiController = null;
	
	/// <summary>
	/// Set through SetReturnToPauseScreen; while true, showScreen doesn't pause, and hideScreen
	/// neither unpauses nor restores touch, then queues the pause screen and clears this flag.
	/// </summary>
	private bool returnToPauseScreen = false;
	/// <summary>
	/// True only for the hideScreen call inside OnCalibrationButtonClicked, so that close keeps the
	/// pause state and doesn't queue the pause screen.
	/// </summary>
	private bool showingCalibrateScreen = false;
	
	private DialogPanel dialogPanel = null;
	
	private string ANIM_SLIDE_IN = "PanelSlideIn";
	private string ANIM_SLIDE_OUT = "PanelSlideOut";
	private const int SCREEN_STATE_CLOSED = 0;
	private const int SCREEN_STATE_OPENING = 1;
	private const int SCREEN_STATE_OPEN = 2;
	private const int SCREEN_STATE_CLOSING = 3;
	private const float SLIDE_IN_SPEED = 1f;
	private const float SLIDE_OUT_SPEED = 1f;
	private float SHOW_SCREEN_DELAY = 0.5f;
	private int screenState;
	private float slideInAnimPos;
	private float slideOutAnimPos;
	private float slideInLength;
	private float slideOutLength;
	private float lastTime;
	
	/// <summary>
	/// Pending hand-offs, read when a slide-out ends; showPauseScreen wins if both are set.
	/// </summary>
	private bool showPauseScreen = false;
	private bool showCalibrationScreen = false;
	
	// Use this for initialization
	void Start () 
	{
		gui = GameObject.FindGameObjectWithTag("GUI");
		if(gui != null)
		{
			guiController = gui.GetComponent<GUIController>();
			if(touchSensitivitySlider != null)
			{
				// The controls start from the current GUIController settings.
				touchSensitivitySlider.value = guiController.GetTouchSensitivity();
			}
			if(motionAimingToggle != null)
			{
				motionAimingToggle.value = guiController.IsMotionControlsEnabled();
			}
		}
		if(screenRoot != null)
		{
			screenRoot.SetActive(false);
		}
		
		if( screenPanel != null && screenPanel.animation != null )
		{
			if( screenPanel.animation[ANIM_SLIDE_IN] != null ) slideInLength = screenPanel.animation[ANIM_SLIDE_IN].length;
			if( screenPanel.animation[ANIM_SLIDE_OUT] != null ) slideOutLength = screenPanel.animation[ANIM_SLIDE_OUT].length;
		}
		
        if( screenPanel != null)
        {
        	dialogPanel = screenPanel.GetComponent<DialogPanel>();
        }
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Update our delta
		float deltaTime = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
		
		switch(screenState)
		{
		case SCREEN_STATE_CLOSED:
			break;
		case SCREEN_STATE_OPENING:
			MoveAnimation(ANIM_SLIDE_IN, slideInAnimPos);
			slideInAnimPos += deltaTime * SLIDE_IN_SPEED;
			if( slideInAnimPos >= slideInLength) 
			{
				slideInAnimPos = 0;
				screenState = SCREEN_STATE_OPEN;
				ClearAnimation(ANIM_SLIDE_IN);
			}
			break;
		case SCREEN_STATE_OPEN:
			break;
		case SCREEN_STATE_CLOSING:
			MoveAnimation(ANIM_SLIDE_OUT, slideOutAnimPos);
			slideOutAnimPos += deltaTime * SLIDE_OUT_SPEED;
			if( slideOutAnimPos >= slideOutLength) 
			{
				slideOutAnimPos = 0;
				screenState = SCREEN_STATE_CLOSED;
				ClearAnimation(ANIM_SLIDE_OUT);
				if(screenRoot != null)
				{
					screenRoot.SetActive(false);
				}
				if(showPauseScreen)
				{
					showPauseScreen = false;
					if(pauseScreen != null)
					{
						pauseScreen.showScreen();
					}
				}
				else if(showCalibrationScreen)
				{
					if(calibrationScreen != null)
					{
						calibrationScreen.showScreen();
					}
				}
			}
			break;
		}
	}	
	
	public void showScreen()
	{
		if(dialogPanel != null && dialogPanel.IsDialogOpen())
		{		
			// A blocked open also drops a pending calibration request.
			showCalibrationScreen = false;
			return;
		}
		if(!screenVisible && screenPanel != null && screenPanel.animation != null && screenPanel.animation[ANIM_SLIDE_IN] != null) 
		{	
			if(dialogPanel != null)
			{
				dialogPanel.SetDialogOpen(true);
			}
			screenVisible = true;
			
			if(screenRoot != null)
			{
				screenRoot.SetActive(true);
			}
			if(guiController != null)
			{		
				Analytics analytics = guiController.getAnalytics();
				if(analytics != null) {
					analytics.recordOneTimeUserMetric("ControlsScreenShown");
				}
					
				// Either flag marks a hand-off between screens, and in that case touch and pause
				// are left as they are.
				if(!returnToPauseScreen && !showCalibrationScreen)
				{
					guiController.EnableTouch(false);
					guiController.PauseDelayed(SHOW_SCREEN_DELAY, true);
				}
			}
			
			if(openSound != null)
			{
				audio.PlayOneShot(openSound, AudioListener.volume); 
			}
			screenState = SCREEN_STATE_OPENING;
		}	
		// The calibration flag is cleared whether or not the screen opened.
		showCalibrationScreen = false;
	}
	public void hideScreen()
	{
		if(screenVisible && screenPanel != null && screenPanel.animation != null && screenPanel.animation[ANIM_SLIDE_OUT] != null) {
			if(dialogPanel != null)
			{
				dialogPanel.SetDialogOpen(false);
			}
			screenVisible = false;
			
			if(guiController != null && !returnToPauseScreen && !showingCalibrateScreen)
			{
				// Only a plain close returns to gameplay: touch on, game unpaused, health meter
				// shown.
				guiController.EnableTouch(true);
				guiController.PauseGame(false);
				guiController.ShowHealthMeter(true);
			}
			
			if(closeSound != null)
			{
				audio.PlayOneShot(closeSound, AudioListener.volume); 
			}
			screenState = SCREEN_STATE_CLOSING;
			// The pause screen isn't opened here; Update opens it once the slide-out ends.
			if(returnToPauseScreen && !showingCalibrateScreen)
			{
				showPauseScreen = true;
				returnToPauseScreen = false;
			}
		}	
	}

	/// <summary>
	/// When started as a coroutine, hides screenRoot after the given delay.
	/// </summary>
	public IEnumerator deactivateScreen(float delay)
	{
		yield return new WaitForSeconds(delay);
		if(screenRoot != null)
		{
			screenRoot.SetActive(false);
		}
	}
	
	/// <summary>
	/// This coroutine and the next wait SHOW_SCREEN_DELAY, 0.5 s, then open their screen if it is
	/// assigned.
	/// </summary>
	IEnumerator ShowPauseScreen()
	{      
		yield return new WaitForSeconds(SHOW_SCREEN_DELAY);
		if(pauseScreen != null)
		{
			pauseScreen.showScreen();
		}
    }
	
	IEnumerator ShowCalibrationScreen()
	{      
		yield return new WaitForSeconds(SHOW_SCREEN_DELAY);
		if(calibrationScreen != null)
		{
			calibrationScreen.showScreen();
		}
    }
	

	/// <summary>
	/// Order matters: the flag is set only around hideScreen so that close keeps the pause state,
	/// and showCalibrationScreen is set afterwards so the ending slide-out opens the calibration
	/// screen. If the panel wasn't visible, hideScreen does nothing, but the calibration request
	/// still stays pending.
	/// </summary>
	public void OnCalibrationButtonClicked()
	{
		if(calibrationScreen != null)
		{
			showingCalibrateScreen = true;
			hideScreen();
			showingCalibrateScreen = false;
			calibrationScreen.SetReturnToControlsScreen(true);
			showCalibrationScreen = true;
		}
	}
			
	public void SetReturnToPauseScreen(bool returnToPause)
	{
		returnToPauseScreen = returnToPause;
	}
	
	public void OnTouchSensitivityChange() 
	{
		if(guiController != null && touchSensitivitySlider != null)
		{
			guiController.SetTouchSensitivity(touchSensitivitySlider.value);
		}
	}
	/// <summary>
	/// Only turning motion aiming off is recorded, and every change resets the difficulty to the
	/// GUIController default.
	/// </summary>
	public void OnMotionAimingToggle() 
	{
		if(guiController != null && motionAimingToggle != null)
		{
			guiController.SetMotionControlsEnabled(motionAimingToggle.value);
			
			if(!motionAimingToggle.value)
			{
				Analytics analytics = guiController.getAnalytics();
				if(analytics != null) {
					analytics.recordOneTimeUserMetric("MotionAimingDeactivated");
				}
			}
		
			guiController.SetDifficulty(guiController.getDefaultDifficulty());
		}
	}
	
	/// <summary>
	/// Freezes the clip at speed 0 at the given time so Update drives it; a missing clip is only
	/// logged.
	/// </summary>
	void MoveAnimation( string clipName, float animationTime )
	{
		if( screenPanel != null && screenPanel.animation != null )
		{
			AnimationState animState = screenPanel.animation[clipName];
			if( animState != null )
			{
				animState.time = animationTime;
				animState.speed = 0;
				screenPanel.animation.Play(clipName);
			}
			else
			{
				Debug.Log( screenPanel.gameObject.name + ": Animation Not Found: " + clipName);
			}
		}
	}
	
	private void ClearAnimation( string clipName )
	{
		if( screenPanel != null && screenPanel.animation != null )
		{
			AnimationState animState = screenPanel.animation[clipName];
			if( animState != null )
			{
				animState.speed = 1;//reset the animation speed.
			}
			else
			{
				Debug.Log( screenPanel.gameObject.name + ": Animation Not Found: " + clipName);
			}
		}
	}
}
