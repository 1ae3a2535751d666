/*
 * Shows, hides or blinks the UITexture on the same object by setting its alpha to 1 or 0. Flash
 * starts a coroutine that blinks every flashDelay seconds until Show or Hide replaces the flashing
 * state; until it ends, Show and Hide only record the state it applies at the end.
 */
using UnityEngine;
using System.Collections;

public class FlashUITexture : MonoBehaviour {
	private const int FLASH_STATE_OFF = 0;
	private const int FLASH_STATE_FLASHING = 1;
	private const int FLASH_STATE_ON = 3;
	
	public float flashDelay = 0.3f;
	public bool showAtStart;

	private int flashState;
	private bool isFlashing;
	private UITexture uiTexture;
	
	void Awake() {
		uiTexture = GetComponent<UITexture>();
		if(uiTexture == null) {
			Debug.Log("FlashUITexture: UITexture not found on this GameObject");
		}
		// Set in Awake so the initial visibility from showAtStart is in place before Start runs.
		enableTexture(uiTexture, showAtStart);
	}

	void Start () {
	}

	void Update () {
		
	}
	
	public void Show() {
		if(!isFlashing) {
			enableTexture(uiTexture, true);
		}
		flashState = FLASH_STATE_ON;
	}
	
	public void Flash() {
		// A second Flash while blinking is ignored, and nothing reports it to the caller.
		if(!isFlashing) {
			flashState = FLASH_STATE_FLASHING;
			isFlashing = true;
			StartCoroutine(FlashCoroutine());
		}
	}
	
	public void Hide() {
		if(!isFlashing) {
			enableTexture(uiTexture, false);
		}
		flashState = FLASH_STATE_OFF;
	}
	
	IEnumerator FlashCoroutine() {
		// Show or Hide takes effect only after a full on/off cycle, up to 0.6 s by default.
		while(flashState == FLASH_STATE_FLASHING) {
			enableTexture(uiTexture, true);
			yield return new WaitForSeconds(flashDelay);
			enableTexture(uiTexture, false);
			yield return new WaitForSeconds(flashDelay);
		}
		isFlashing = false;
		
		if(flashState == FLASH_STATE_ON) {
			enableTexture(uiTexture, true);		
		}
	}
	
	public void enableTexture(UITexture texture, bool enable) {
		// Without a UITexture every call does nothing, so the only sign is the log from Awake.
		if(texture != null) {
			if(enable) {
				texture.alpha = 1.0f;
			} else {
				texture.alpha = 0f;
			}
		}
	}
}
