/*
 * Shows the hint and popup dialogs by id in one dialog window. Each hint is shown once per save:
 * its shown flag is restored from, and written to, the HintShown-<id> prefs. Popups show every
 * time they are asked for. The close button's click closes the window.
 */
using UnityEngine;

public class DialogController : MonoBehaviour {
	public HintDialog[] hintDialogs;
	public PopupDialog[] popupDialogs;
	public GameObject dialogWindow;
	public UILabel titleLabel;
	public UILabel textLabel;
	public UILabel textLabel2;
	public UITexture image1;
	public UITexture image2;
	public GameObject closeButton;
	
	private SaveData saveData;
	private bool dialogShowing = false;
	
	/// <summary>
	/// Keeps saveData so ShowDialog can write hint flags back, and marks each hint shown or not
	/// from its saved pref, with a missing pref meaning not shown. Until this is called, a shown
	/// hint is remembered only in memory for this run.
	/// </summary>
	public void RestoreDialogStates(SaveData saveData) {
		this.saveData = saveData;
		foreach (HintDialog hint in hintDialogs) {
			hint.SetHintShown(saveData.GetPref(SaveData.HINT_SAVE_PREFIX + hint.id, false));
		}
	}
	
	/// <summary>
	/// Hints are searched before popups, so an id used in both arrays is answered by the hint; an
	/// unknown id gives false.
	/// </summary>
	public bool DialogShown(string id) {
		HintDialog hint = FindHint(id);
		if (hint != null) {
			return hint.WasHintShown();
		}
		PopupDialog popup = FindPopup(id);
		return popup != null && popup.WasMessageShown();
	}
	
	public bool IsDialogShowing() {
		return dialogShowing;
	}
	
	/// <summary>
	/// Returns false while a window is already open, for a hint already shown and for an unknown
	/// id; a refused dialog is not queued for later.
	/// </summary>
	public bool ShowDialog(string id) {
		if (dialogShowing) {
			return false;
		}
		HintDialog hint = FindHint(id);
		if (hint != null) {
			if (hint.WasHintShown()) {
				return false;
			}
			HintDialogData data = hint.GetDialogData();
			// Hints have no title, so the title label is cleared.
			OpenWindow("", data.hintText, data.hintText2, data.imageTexture1, data.imageTexture2);
			hint.SetHintShown(true);
			if (saveData != null) {
				// The pref is saved at once so the hint stays shown on the next run.
				saveData.SetPref(SaveData.HINT_SAVE_PREFIX + id, true);
				saveData.SavePrefs();
			}
			return true;
		}
		PopupDialog popup = FindPopup(id);
		if (popup != null) {
			PopupDialogData data = popup.GetDialogData();
			OpenWindow(data.title, data.messageText, data.messageText2, data.imageTexture1, data.imageTexture2);
			popup.SetMessageShown(true);
			return true;
		}
		Debug.Log("DialogController: no dialog " + id);
		return false;
	}
	
	public void OnButtonClicked(GameObject buttonObject) {
		// Clicks from any other button, or while no dialog is showing, are ignored.
		if (dialogShowing && buttonObject == closeButton) {
			dialogShowing = false;
			if (dialogWindow != null) {
				dialogWindow.SetActive(false);
			}
		}
	}
	
	private void OpenWindow(string title, string text, string text2, Texture texture1, Texture texture2) {
		// Set even when dialogWindow is unassigned, so later ShowDialog calls are refused until
		// the close button is clicked.
		dialogShowing = true;
		if (dialogWindow != null) {
			dialogWindow.SetActive(true);
		}
		SetText(titleLabel, title);
		SetText(textLabel, text);
		SetText(textLabel2, text2);
		if (image1 != null) {
			image1.mainTexture = texture1;
		}
		if (image2 != null) {
			image2.mainTexture = texture2;
		}
	}
	
	private void SetText(UILabel label, string text) {
		if (label != null) {
			label.text = text;
		}
	}
	
	/// <summary>
	/// With duplicate ids the first entry in the array wins.
	/// </summary>
	private HintDialog FindHint(string id) {
		foreach (HintDialog hint in hintDialogs) {
			if (hint.id == id) {
				return hint;
			}
		}
		return null;
	}
	
	private PopupDialog FindPopup(string id) {
		foreach (PopupDialog popup in popupDialogs) {
			if (popup.id == id) {
				return popup;
			}
		}
		return null;
	}
}
