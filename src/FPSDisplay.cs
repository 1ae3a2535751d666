/*
 * Counts frames and, about once per second, writes the rounded frame rate to the attached GUIText.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class FPSDisplay : MonoBehaviour {	
	private float frames;
	private float fps;
	private float lastTime;
	
	void Start() {
		lastTime = Time.time;
	}
	
	void Update() {
		float timeDiff = Time.time - lastTime;
		
		frames++;
		
		// Example: 58 frames over 1.02 s gives round(56.86) = 57; fps shows 0 until the first
		// second passes.
		if(timeDiff >= 1.0f) {
			fps = Mathf.Round(frames / timeDiff);
			lastTime = Time.time;
			frames = 0;
		} 
		
		guiText.text = "Frames Per Second: " + fps;
	}
}
