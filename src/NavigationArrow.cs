/*
 * Sets the material colour to good or bad; while bad, Update alternates between the two bad
 * colours every flashRate seconds. currentArrowColor records the last colour set, so setters skip
 * repeat calls and Update knows when to flash.
 */
using UnityEngine;

public class NavigationArrow : MonoBehaviour {

	
	public Color navigationGoodColor;
	public Color navigationBadColor;
	public Color navigationBadFlashColor;
	public float flashRate = 0.5f;
	
	private Color currentArrowColor;
	private float lastFlashTime;
	void Start () {
		lastFlashTime = Time.time;
		currentArrowColor = navigationGoodColor;
	}
	
	void Update () {
		if (currentArrowColor==navigationBadColor || currentArrowColor==navigationBadFlashColor) {
			if ((Time.time-lastFlashTime)>flashRate) {
				if (currentArrowColor==navigationBadColor)
					SetArrowColor(navigationBadFlashColor);
				else
					SetArrowColor(navigationBadColor);
				lastFlashTime = Time.time;
				
			}
		}
	}
	
	public void SetArrowColorGood() {
		if (currentArrowColor!=navigationGoodColor) {
			SetArrowColor(navigationGoodColor);
		}
	}
	
	public void SetArrowColorBad() {
		if (currentArrowColor!=navigationBadColor && currentArrowColor!=navigationBadFlashColor) {
			lastFlashTime = Time.time;
			// Starting on the flash colour and resetting the timer makes the first switch to the
			// plain bad colour come a full flashRate later.
			SetArrowColor(navigationBadFlashColor);
		}
	}
	
	void SetArrowColor(Color arrowColor) {
		currentArrowColor = arrowColor;
		gameObject.renderer.material.SetColor("_Color", arrowColor);
	}
}
