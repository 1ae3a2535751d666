/*
 * Shows, hides or blinks an object by setting the active state of its direct children. A flash
 * coroutine blinks them every flashDelay seconds until Show or Hide replaces the flashing state,
 * then applies it; while it runs, Show and Hide only record the state. Surpress hides the children
 * and keeps them hidden, even during blinking, until lifted.
 */
using UnityEngine;
using System.Collections;

public class FlashObject : MonoBehaviour {
	private const int FLASH_STATE_OFF = 0;
	private const int FLASH_STATE_FLASHING = 1;
	private const int FLASH_STATE_ON = 3;

	public float flashDelay = 0.3f;
	private int flashState;
	private bool isFlashing;
	private bool surpress;
	
	void Start () {
		Hide();
	}

	void Update () {
	}
	
	public void Show() {
		if(!isFlashing) {
			enableChildren(gameObject.transform, true);
		}
		flashState = FLASH_STATE_ON;
	}
	
	/// <summary>
	/// Returns false when a flash is already running, leaving it untouched.
	/// </summary>
	public bool Flash() {
		if(!isFlashing) {
			flashState = FLASH_STATE_FLASHING;
			isFlashing = true;
			StartCoroutine(FlashCoroutine());
			return true;
		}
		return false;
	}
	
	public void Hide() {
		if(!isFlashing) {
			enableChildren(gameObject.transform, false);
		}
		flashState = FLASH_STATE_OFF;
	}
	
	public void Surpress(bool surpress) {
		this.surpress = surpress;
		if(surpress) {
			enableChildren(gameObject.transform, false);
		} else if(flashState == FLASH_STATE_ON && !isFlashing) {
			enableChildren(gameObject.transform, true);
		}
	}
	
	IEnumerator FlashCoroutine() {
		// The state is checked only after a full on/off cycle, so Show or Hide can take up to two
		// waits, 0.6 s by default, to take effect.
		while(flashState == FLASH_STATE_FLASHING) {
			if(!surpress) {
				enableChildren(gameObject.transform, true);
			}
			yield return new WaitForSeconds(flashDelay);
			if(!surpress) {
				enableChildren(gameObject.transform, false);
			}
			yield return new WaitForSeconds(flashDelay);
		}
		// The last cycle leaves the children off, so only the ON state needs re-enabling.
		isFlashing = false;
		
		if(flashState == FLASH_STATE_ON && !surpress) {
			enableChildren(gameObject.transform, true);		
		}
	}
	
	public void enableChildren(Transform transform, bool enable) {
		for(int i=0; i<transform.childCount; i++) {
			transform.GetChild(i).gameObject.SetActive(enable);
		}
	}
}
