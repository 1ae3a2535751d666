/*
 * Stretches its GUITexture over the whole screen, centred on its anchor, and destroys the object
 * destroyAfter seconds later, 5 by default.
 */
using UnityEngine;
using System.Collections;

public class FlashScreen : MonoBehaviour {
	public float destroyAfter = 5.0f;

	void Start () {
		Rect newRect = new Rect(-Screen.width * 0.5f, -Screen.height * 0.5f, Screen.width, Screen.height);
		guiTexture.pixelInset = newRect;

		StartCoroutine(destroyObject());
	}

	void Update () {
	}

	IEnumerator destroyObject() {
		yield return new WaitForSeconds(destroyAfter);
		Destroy(gameObject);
	}
}
