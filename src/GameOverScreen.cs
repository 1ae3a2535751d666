/*
 * Runs the game-over overlay: Show turns on the screen root, resets the laugh timer and records
 * analytics, and Update then replays a laugh clip every five seconds while the screen is active.
 * Button clicks are matched by object name to restart the level or return to the menu; either
 * choice stops the laugh loop and records its own analytics. The shared controller is found once
 * in Awake through the GUI tag, and every analytics or level call is skipped when that lookup
 * fails.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))] 
public class GameOverScreen : MonoBehaviour {
	private const float laughSoundInterval = 5f;

	public GameObject gameOverScreenRoot;
	public AudioClip laughSound;
	private GameObject gui;
	private GUIController guiController;
	
	private bool activated = false;
	/// <summary>
	/// Starting at the full interval, and being reset to it on activation, makes the first laugh
	/// play on the first active frame instead of five seconds later.
	/// </summary>
	private float timeSinceLaughSound = GameOverScreen.laughSoundInterval;
	
	// Use this for initialization
	void Awake () {
		gui = GameObject.FindGameObjectWithTag("GUI");
		if (gui != null) {
			guiController = gui.GetComponent<GUIController>();
		}
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (activated == true) {
			timeSinceLaughSound += Time.deltaTime;
			if (laughSound != null && timeSinceLaughSound >= GameOverScreen.laughSoundInterval) {
				audio.PlayOneShot(laughSound, AudioListener.volume);
				timeSinceLaughSound = 0f;
			}
		}
	}
	
	public void Show() {
		ActivateGameOverScreen(true);
	}
	
	/// <summary>
	/// Analytics are recorded on every call. The event label joins the scene name and level part
	/// title with an underscore, the category is Gyro or NoGyro, and the value is the kill count.
	/// </summary>
	private void ActivateGameOverScreen(bool activate) {
		activated = activate;
		
		gameOverScreenRoot.SetActive(activate);
		if (activate == true) {
			timeSinceLaughSound = GameOverScreen.laughSoundInterval;
		}
		
		if (guiController != null) {
			Analytics analytics = guiController.getAnalytics();
			if (analytics != null) {
				analytics.recordOneTimeUserMetric("GameOver");
				if (guiController.IsGyroscopeAvailable()) {
					analytics.recordEvent("GameOver", Application.loadedLevelName + "_" + guiController.GetLevelPartTitle(), "Gyro", guiController.GetEnemiesKilled());
				} else {
					analytics.recordEvent("GameOver", Application.loadedLevelName + "_" + guiController.GetLevelPartTitle(), "NoGyro", guiController.GetEnemiesKilled());
				}
			}
		}
	}
	
	/// <summary>
	/// The restart branch clears the laugh loop even without a controller, while the menu branch
	/// does nothing at all unless the controller exists.
	/// </summary>
	public void OnButtonClicked(GameObject buttonObject) {
		if (buttonObject.name.Equals("RestartButton") == true) {
			activated = false;
			if (guiController != null) {
				guiController.ReloadLevel();
				Analytics analytics = guiController.getAnalytics();
				if (analytics != null) {
					analytics.recordEvent("GameOverScreen", "Restart");
					analytics.recordOneTimeUserMetric("GameOverRestart");
				}
			}
		} else if (buttonObject.name.Equals("MenuButton") == true && guiController != null) {
			activated = false;
			guiController.ReturnToMainMenu();
			Analytics analytics = guiController.getAnalytics();
			if (analytics != null) {
				analytics.recordEvent("GameOverScreen", "Quit");
				analytics.recordOneTimeUserMetric("GameOverQuit");
			}
		}
	}
}
