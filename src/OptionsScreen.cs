/*
 * Drives the options panel. At start it copies the sound, music, vibration, difficulty and FPS
 * settings from the GUIController into the widgets, and each On... handler writes a widget change
 * back. showScreen and hideScreen only set screenState and their side effects, while Update scrubs
 * the slide clip frame by frame on the real-time clock until the clip's length is reached. When
 * SetReturnToPauseScreen(true) is called before showScreen, pausing and touch are left alone, and
 * PauseScreen.showScreen is called once the slide-out ends.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class OptionsScreen : MonoBehaviour {
	/// <summary>
	/// States of the slide state machine run by Update: CLOSED and OPEN are idle, while OPENING and
	/// CLOSING advance a clip each frame.
	/// </summary>
	const int SCREEN_STATE_CLOSED  = 0;
	const int SCREEN_STATE_OPENING = 1;
	const int SCREEN_STATE_OPEN    = 2;
	const int SCREEN_STATE_CLOSING = 3;
	/// <summary>
	/// Multipliers on real elapsed seconds; at 1.0 a clip plays at its authored length, so a 0.5 s
	/// slide takes 0.5 s of wall time.
	/// </summary>
	const float SLIDE_IN_SPEED = 1.0f;
	const float SLIDE_OUT_SPEED = 1.0f;
	public GameObject screenPanel;
	public GameObject screenRoot;
	public AudioClip openSound;
	public AudioClip closeSound;
	public PauseScreen pauseScreen;
	public UISlider volumeSlider;
	public UISlider musicVolumeSlider;
 	public UIToggle  vibrationToggle;
	public UISlider difficultySlider;
	public UIToggle showFPSToggle;

	bool screenVisible;
	GameObject gui;
	GUIController guiController;
	/// <summary>
	/// Set by SetReturnToPauseScreen; while true, showScreen and hideScreen leave pause and touch
	/// unchanged, and hideScreen turns it into showPauseScreen.
	/// </summary>
	bool returnToPauseScreen;
	DialogPanel dialogPanel;
	int screenState;
	/// <summary>
	/// Scrub positions in seconds into the slide clips, reset to 0 when a slide completes so the
	/// next one starts at the beginning.
	/// </summary>
	float slideInAnimPos;
	float slideOutAnimPos;
	/// <summary>
	/// Read once in Start; they stay 0 if the clip is missing.
	/// </summary>
	float slideInLength;
	float slideOutLength;
	float lastTime;
	/// <summary>
	/// Set by hideScreen when returning to pause and consumed by Update when the slide-out
	/// completes.
	/// </summary>
	bool showPauseScreen;
	string ANIM_SLIDE_IN = "PanelSlideIn";
	string ANIM_SLIDE_OUT  = "PanelSlideOut";
	float SHOW_SCREEN_DELAY = 0.5f;
		

	// Use this for initialization
	void Start () {
		// Settings live on the GUIController of the object tagged GUI; if it or a widget is
		// missing, that widget keeps its default value.
		gui = GameObject.FindGameObjectWithTag("GUI");
		if (gui != null) {
			guiController = gui.GetComponent<GUIController>();
			if (guiController !=  null) {
				if (volumeSlider != null) {
					volumeSlider.value = guiController.GetSoundVolume();
				}
				if (musicVolumeSlider != null) {
					musicVolumeSlider.value = guiController.GetMusicVolume();
				}
				if (vibrationToggle != null) {
					vibrationToggle.value = guiController.IsVibrationsEnabled();
				}
				if (difficultySlider != null) {
					difficultySlider.value = guiController.GetDifficulty();	
				}
				if (showFPSToggle != null) {
					showFPSToggle.value = guiController.ShowFPS();	
				}
			}	
		}	
		// The panel starts hidden; showScreen reactivates screenRoot.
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
		// realtimeSinceStartup ignores Time.timeScale, so the slides keep moving while the game is
		// paused.
		float deltaTime = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;

		switch (screenState) {
			case SCREEN_STATE_CLOSED:
				break;
			case SCREEN_STATE_OPENING:
				// Pose first, then advance. ClearAnimation hands the clip back to normal playback
				// once the position passes the length; for example, a 0.4 s clip at 60 fps
				// finishes after about 24 frames.
				MoveAnimation(ANIM_SLIDE_IN, slideInAnimPos);
				slideInAnimPos += (deltaTime * SLIDE_IN_SPEED);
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
					// Deactivated only after the slide-out, so the panel stays visible while it
					// animates away.
					if (screenRoot != null) {
						screenRoot.SetActive(false);
					}
					// The pause screen is reopened only now, so it slides in after this panel has
					// gone.
					if (showPauseScreen == true) {
						showPauseScreen = false;
						if (pauseScreen != null) {
							pauseScreen.showScreen();
						}
					}
				}
				break;
		}
	}


	public void showScreen() {
		// An open DialogPanel blocks the call; setting it open below makes later calls see it as
		// open until hideScreen.
		if ((dialogPanel == null) || (dialogPanel.IsDialogOpen()  ==  false)) {		
		
			if (!screenVisible) {
				// Without the slide-in clip, the call does nothing at all.
				if ((screenPanel != null)  && (screenPanel.animation != null) && (screenPanel.animation[ANIM_SLIDE_IN] != null)) {
				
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
							analytics.recordOneTimeUserMetric("OptionsScreenShown");
						}
						// Opened directly, this screen pauses the game itself after
						// SHOW_SCREEN_DELAY (0.5 s) so the slide-in can start. Opened from the
						// pause screen, the game is still paused because
						// PauseScreen.hideScreen(false) did not unpause it.
						if (returnToPauseScreen == false) {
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
	}


	public void hideScreen() {
		if (screenVisible) {
			if ((screenPanel != null) && (screenPanel.animation != null) && (screenPanel.animation[ANIM_SLIDE_OUT] != null)) {

				if (dialogPanel != null) {
					dialogPanel.SetDialogOpen(false);
				}				
				
				screenVisible = false;
				// Mirrors showScreen: only a directly opened screen restores touch and resumes the
				// game.
				if ((guiController != null) && (returnToPauseScreen == false)) {
					guiController.EnableTouch(true);
					guiController.PauseGame(false);	
				}
				if (closeSound != null) {
					audio.PlayOneShot(closeSound, AudioListener.volume);
				}
				screenState = SCREEN_STATE_CLOSING;
				// The return flag is one-shot; it is cleared here, so a later open behaves as a
				// direct open unless SetReturnToPauseScreen(true) is called again.
				if (returnToPauseScreen == true) {
					showPauseScreen = true;
					returnToPauseScreen = false;
				}
			}
		}
	}
	
	
	/// <summary>
	/// Coroutine that hides screenRoot after delay seconds; it runs only when started with
	/// StartCoroutine.
	/// </summary>
	public IEnumerator deactivateScreen(float delay) {
 		yield return new WaitForSeconds(delay); 
		if (screenRoot != null) {
			screenRoot.SetActive(false);
		}
	}
	
	IEnumerator ShowPauseScreen() {
 		yield return new WaitForSeconds(SHOW_SCREEN_DELAY); 
		if (pauseScreen != null) {
			pauseScreen.showScreen();
		}
	}

	public void SetReturnToPauseScreen(bool returnToPause) {
		returnToPauseScreen = returnToPause;
	}

	
	/// <summary>
	/// Each widget handler writes the widget's current value straight to the GUIController and does
	/// nothing if either is missing.
	/// </summary>
	public void OnVolumeChange() {
		if ((guiController != null) && (volumeSlider != null)) {
			guiController.SetSoundVolume(volumeSlider.value);
		}
	}


	public void OnMusicVolumeChange() {
		if ((guiController != null) && (musicVolumeSlider != null)) {
			guiController.SetMusicVolume(musicVolumeSlider.value);
		}
	}


	public void OnVibrationToggle() {
		if ((guiController != null) && (vibrationToggle != null)) {
			guiController.SetVibrationsEnabled(vibrationToggle.value);
		}
	}
	
	
	public void OnDifficultyChange() {
		if ((guiController != null) && (difficultySlider != null)) {
			guiController.SetDifficulty(difficultySlider.value);
		}
	}
		
	
	public void OnShowFPSToggle() {
		if ((guiController != null) && (showFPSToggle != null)) {
			guiController.SetShowFPS(showFPSToggle.value);
		}
	}
	
	
	/// <summary>
	/// Speed 0 stops Unity from advancing the clip, so the pose is set only by the time Update
	/// passes in each frame.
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
	/// Restores normal speed after a scripted slide finishes.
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
