/*
 * Shows the name of newly loaded bullets on the HUD, with a reload prompt when they only take
 * effect after a reload. Both labels are shown through their alpha and hide again messageTime
 * seconds later; a newer message restarts that wait instead of being cut short by an older one.
 */
using UnityEngine;
using System.Collections;

public class ItemMessage : MonoBehaviour {
	public UILabel itemNameLabel;
	public UILabel reloadLabel;
	public float messageTime = 3.0f;
	
	private int messageCount = 0;
	
	// Use this for initialization
	void Awake () {
		ShowLabels(false, false);
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ShowMessage(string itemName, bool noReloadNeeded) {
		if (itemNameLabel != null) {
			itemNameLabel.text = itemName;
		}
		ShowLabels(true, !noReloadNeeded);
		
		messageCount++;
		StartCoroutine(HideMessageDelayed(messageCount, messageTime));
	}
	
	private IEnumerator HideMessageDelayed(int messageNumber, float delay) {
		yield return new WaitForSeconds(delay);
		
		if (messageNumber == messageCount) {
			ShowLabels(false, false);
		}
	}
	
	private void ShowLabels(bool showName, bool showReload) {
		if (itemNameLabel != null) {
			itemNameLabel.alpha = showName ? 1.0f : 0f;
		}
		if (reloadLabel != null) {
			reloadLabel.alpha = showReload ? 1.0f : 0f;
		}
	}
}
