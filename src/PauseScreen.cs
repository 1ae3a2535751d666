/*
 * Runs the pause panel, which disables touch, hides the health meter and pauses the game when it
 * slides in, and can hand off to the options or controls screen. showScreen and hideScreen set
 * screenState, and Update scrubs the slide clip on the real-time clock until the clip's length is
 * reached. Choosing options or controls slides this panel out without unpausing, tells the target
 * screen to return here, and opens it only when the slide-out ends. In screenshot mode, showScreen
 * skips the panel and only toggles pause.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class PauseScreen : MonoBehaviour {
	const int SCREEN_STATE_CLOSED  = 0;
	const int SCREEN_STATE_OPENING = 1;
	const int SCREEN_STATE_OPEN    = 2;
	const int SCREEN_STATE_CLOSING = 3;
	const float SLIDE_IN_SPEED = 1.0f;
	const float SLIDE_OUT_SPEED = 1.0f;
	public GameObject screenPanel;
	public GameObject screenRoot;
	public AudioClip openSound;
	public AudioClip closeSound;
	/// <summary>
	/// Screens reached from the buttons; each is told to come back here through
	/// SetReturnToPauseScreen(true).
	/// </summary>
	public OptionsScreen optionsScreen;
	public ControlsScreen controlsScreen;

	bool screenVisible;
	GameObject gui;
	GUIController guiController;
	DialogPanel dialogPanel;
	int screenState;
	float slideInAnimPos;
	float slideOutAnimPos;
	float slideInLength;
	float slideOutLength;
	float lastTime;
	/// <summary>
	/// Pending hand-offs set by the button handlers and consumed when the slide-out finishes; if
	/// both are set, options wins.
	/// </summary>
	bool showOptionsScreen;
	bool showControlsScreen;
	/// <summary>
	/// Whether this screen has asked for a pause, so a repeated show does not pause again and
	/// screenshot mode can toggle it.
	/// </summary>
	bool paused;
	string ANIM_SLIDE_IN = "PanelSlideIn";
	string ANIM_SLIDE_OUT  = "PanelSlideOut";
	float SHOW_SCREEN_DELAY = 0.5f;
		

	// Use this for initialization
	void Start () {
		// Seeding lastTime makes the first Update delta one frame long rather than the whole time
		// since startup.
		lastTime = Time.realtimeSinceStartup;
		gui = GameObject.FindGameObjectWithTag("GUI");
		if (gui != null) {
			guiController = gui.GetComponent<GUIController>();
		}	
		if (screenRoot != null) {
			screenRoot.SetActive(false);
		}
		if ((screenPanel != null) && (screenPanel.animation != null)) {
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
		// Real time keeps advancing while the game is paused, so the slide still animates.
		float deltaTime = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;

		switch (screenState) {
			case SCREEN_STATE_CLOSED:
				break;
			case SCREEN_STATE_OPENING:
				MoveAnimation(ANIM_SLIDE_IN, slideInAnimPos);
				slideInAnimPos += (deltaTime * SLIDE_IN_SPEED);
				// Once the position reaches the clip length, the scrub stops and ClearAnimation
				// returns the clip to speed 1.
				if (slideInAnimPos  >=  slideInLength) {
					slideInAnimPos = 0.0f;
					screenState = SCREEN_STATE_OPEN;
					ClearAnimation(ANIM_SLIDE_IN);
				}
				break;
			case SCREEN_STATE_OPEN:
				break;
			case SCREEN_STATE_CLOSING:
				MoveAnimation(ANIM_SLIDE_OUT, slideOutAnimPos);
				slideOutAnimPos += (deltaTime * SLIDE_OUT_SPEED);
				if (slideOutAnimPos  >=  slideOutLength) {
					slideOutAnimPos = 0.0f;
					screenState = SCREEN_STATE_CLOSED;
					ClearAnimation(ANIM_SLIDE_OUT);
					if (screenRoot != null) {
						screenRoot.SetActive(false);
					}
					// The flag is cleared before the other screen opens, so the hand-off fires
					// once.
					if (showOptionsScreen == true) {
						showOptionsScreen = false;
						if (optionsScreen != null) {
							optionsScreen.showScreen();
						}	
					} else if (showControlsScreen == true) {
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
		float touchSensitivity = UISlider.current.value;
	}
	
	
	public void showScreen() {
		// Each call flips paused and applies it, without showing the panel.
		if ((guiController != null) && (guiController.screenshotMode)) {
			paused = !paused;
			guiController.PauseGame(paused);
		} else {
			if ((dialogPanel == null) || (dialogPanel.IsDialogOpen()  ==  false)) {		
			
				if (!screenVisible) {
					if ((screenPanel != null)  && (screenPanel.animation != null) && (screenPanel.animation[ANIM_SLIDE_IN] != null)) {
					
						if (dialogPanel != null) {
							dialogPanel.SetDialogOpen(true);
						}
					
						screenVisible = true;
						if (screenRoot != null) {
							screenRoot.SetActive(true);	
						}
						if (guiController != null) {
							guiController.EnableTouch(false);
							guiController.ShowHealthMeter(false);
							Analytics analytics = guiController.getAnalytics();
							if (analytics != null) {
								analytics.recordOneTimeUserMetric("PauseScreenShown");
							}
							// When returning from options or controls, paused is still true
							// because hideScreen(false) left it set, so no second delayed pause is
							// queued.
							if (paused == false) {
								paused = true;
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
		}
	}


	/// <summary>
	/// When unPause is false, the game stays paused, touch stays off and the health meter stays
	/// hidden for a hand-off to another screen.
	/// </summary>
	public void hideScreen(bool unPause) {
		if (screenVisible) {
			if ((screenPanel != null) && (screenPanel.animation != null) && (screenPanel.animation[ANIM_SLIDE_OUT] != null)) {

				if (dialogPanel != null) {
					dialogPanel.SetDialogOpen(false);
				}				
				
				screenVisible = false;
				if ((guiController != null) && (unPause == true)) {
					guiController.EnableTouch(true);
					guiController.PauseGame(false);
					paused = false;
					guiController.ShowHealthMeter(true);
				}
				if (closeSound != null) {
					audio.PlayOneShot(closeSound, AudioListener.volume);
				}
				screenState = SCREEN_STATE_CLOSING;
			}
		}
	}


	/// <summary>
	/// Closes the panel and resumes the game.
	/// </summary>
	public void hideScreen() {
		hideScreen(true);
	}

	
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


	IEnumerator ShowOptionsScreen() {
 		yield return new WaitForSeconds(SHOW_SCREEN_DELAY); 
		if (optionsScreen != null) {
			optionsScreen.showScreen();
		}
	}


	/// <summary>
	/// hideScreen(false) starts the slide-out, and the flag makes Update open the controls screen
	/// when it ends. If this panel is not visible, hideScreen does nothing and the flag waits for
	/// the next slide-out.
	/// </summary>
	public void OnControlsButtonClicked() {
		if (controlsScreen != null) {
			hideScreen(false);
			controlsScreen.SetReturnToPauseScreen(true);
			showControlsScreen = true;
		}
	}
	
	
	/// <summary>
	/// Same hand-off as the controls button, with Update opening the options screen instead.
	/// </summary>
	public void OnOptionsButtonClicked() {
		if (optionsScreen != null) {
			hideScreen(false);
			optionsScreen.SetReturnToPauseScreen(true);
			showOptionsScreen = true;
		}
	}
	
	
	/// <summary>
	/// Holds the clip at animationTime with speed 0, so only Update moves it.
	/// </summary>
	void MoveAnimation(string clipName, float animationTime) {
		if ((screenPanel != null)  && (screenPanel.animation != null)) {
			AnimationState animState = screenPanel.animation[clipName];
			if (animState != null) {
				animState.time = animationTime;
				animState.speed = 0;
				screenPanel.animation.Play(clipName);
			} else {
				Debug.Log( screenPanel.gameObject.name + ": Animation Not Found: " + clipName );
			}
		}
	}


	/// <summary>
	/// Puts the clip back to speed 1 after the scripted slide.
	/// </summary>
	void ClearAnimation(string clipName) {
		if ((screenPanel != null)  && (screenPanel.animation != null)) {
			AnimationState animState = screenPanel.animation[clipName];
			if (animState != null) {
				animState.speed = 1;
			} else {
				Debug.Log( screenPanel.gameObject.name + ": Animation Not Found: " + clipName );
			}
		}
	}
}
