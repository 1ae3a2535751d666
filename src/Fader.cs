/*
 * Starts with the GUITexture's pixel inset centred on its anchor at full-screen size; LoadAnim
 * spawns a copy of loadGUI.
 */
using UnityEngine;

public class Fader : MonoBehaviour {
	
	public GUITexture loadGUI;
	
	void Start() {
		Rect newRect = new Rect(-Screen.width * 0.5f, -Screen.height * 0.5f, Screen.width, Screen.height);
		guiTexture.pixelInset = newRect;
	}
	
	void Update() {
	}
	
	void LoadAnim() {
		Instantiate(loadGUI);
	}
	
}
