/*
 * Options window that reads and writes settings through a MenuController found on an assigned
 * object. Start copies the controller's volume, vibration and touch sensitivity into the widgets,
 * and each widget callback writes its value back. OnDialogOpen shows the panel by playing the
 * "Window Forward" clip backward from its end, disables touch motion and plays a sound;
 * OnDialogClose plays it forward, re-enables touch motion and hides the panel after one second.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class OptionsDialog : MonoBehaviour {

	public GameObject menuControllerObject;
	public GameObject dialogPanel;
	public UISlider volumeSlider;
	public UIToggle vibrationToggle;
	public UISlider touchSlider;
	public AudioClip openSound;
	public AudioClip closeSound;
	
	private bool dialogOpen;

	MenuController menuController;
	
	void Awake () {
		if (menuControllerObject!=null) {
			menuController = menuControllerObject.GetComponent<MenuController>();
		}
	}
	
	void Start () {
		if (menuController!=null) {
			if (volumeSlider!=null)
				volumeSlider.value = menuController.GetSoundVolume();
			if (vibrationToggle!=null)
				vibrationToggle.value = menuController.IsVibrationsEnabled();
			if (touchSlider!=null)
				touchSlider.value = menuController.GetTouchSensitivity();
		}
	}
	
	void Update () {
	
	}
	
	public void OnButtonClicked(GameObject buttonObject) {
		// Buttons are told apart by GameObject name; only the tutorial reset button is handled,
		// resetting tutorial state in the save data and controller before showing the
		// confirmation.
		if (buttonObject.name.Equals("ResetTutorialButton")) {
			Debug.Log("Reset Tutorial");
			
			
			if (menuController!=null) {
				SaveData saveData = menuController.GetSaveData();
				if (saveData!=null) {
					saveData.ResetTutorial();
				}
				menuController.ResetTutorialViewed();	
				menuController.ShowTutorialResetConfirm();
			}
		}
	}
	
	public void OnVolumeChange() {
		if (menuController!=null && volumeSlider!=null) {
			menuController.SetSoundVolume(volumeSlider.value);
		}
	}
	
	public void OnVibrationToggle() {
		if (menuController!=null && vibrationToggle!=null) {
			menuController.SetVibrationsEnabled(vibrationToggle.value);
		}
	}
	
	public void OnTouchSensitivityChange() {
		if (menuController!=null && touchSlider!=null) {
			menuController.SetTouchSensitivity(touchSlider.value);
		}
	}
	
	public void OnDialogOpen() {
		
		if (dialogPanel!=null && dialogOpen==false) {
			
			if (touchSlider!=null) {
				touchSlider.value = menuController.GetTouchSensitivity();
			}
			
			dialogOpen = true;
			dialogPanel.SetActive(true);
			if (dialogPanel.animation!=null && dialogPanel.animation["Window Forward"]!=null) {
				// Starting at the clip's length with speed -1 plays it in reverse, so opening is
				// the forward clip run backward.
				dialogPanel.animation["Window Forward"].time = dialogPanel.animation["Window Forward"].length;
				dialogPanel.animation["Window Forward"].speed = -1;
				
				dialogPanel.animation.Play ("Window Forward");
				if (menuController!=null)
					menuController.EnableTouchMotion(false);
				if (openSound!=null)
					audio.PlayOneShot(openSound, AudioListener.volume);
			}
				
		}
	}
	
	public void OnDialogClose() {
		if (dialogPanel!=null && dialogPanel.animation!=null && dialogPanel.animation["Window Forward"]!=null) {
			dialogPanel.animation["Window Forward"].speed = 1;
			
			dialogPanel.animation.Play ("Window Forward");
			if (menuController!=null)
				menuController.EnableTouchMotion(true);
			if (closeSound!=null)
				audio.PlayOneShot(closeSound, AudioListener.volume);
			
			StartCoroutine(CloseDialog());
		}
	}
	IEnumerator CloseDialog() {
		// The one-second wait lets the close animation play before the panel is deactivated;
		// dialogOpen stays true until then, so OnDialogOpen is ignored meanwhile.
		yield return new WaitForSeconds(1);
		dialogOpen = false;
		if (dialogPanel!=null) {
			dialogPanel.SetActive(false);
		}
	}
}
