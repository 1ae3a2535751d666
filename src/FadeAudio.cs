/*
 * Starts coroutines that ramp the attached audio source's volume up from 0, or down from its
 * current level, over fadeTime seconds; fades started together run side by side and all write the
 * volume.
 */
using UnityEngine;
using System.Collections;

public class FadeAudio : MonoBehaviour {

	public void FadeIn(float fadeTime) {
		StartCoroutine(FadeAudioIn(fadeTime));
	}
    
    public void FadeOut(float fadeTime) {
		StartCoroutine(FadeAudioOut(fadeTime));	
	}	

	IEnumerator FadeAudioIn(float fadeTime) {
		float lerpIndex = 0.0f;
		float step = 1.0f / fadeTime;

		while(lerpIndex <= 1.0f) {
			lerpIndex += step * Time.deltaTime;
			// Lerp(0, t, t) equals t squared while t is at most 1, so the fade-in rises slowly at
			// first.
			audio.volume = Mathf.Lerp(0.0f, lerpIndex, lerpIndex);
			yield return null;
		}
	}

    IEnumerator FadeAudioOut(float fadeTime) {
		float lerpIndex = 0.0f;
		float step = 1.0f / fadeTime;
		// Captured once so the fade-out is a straight line from the starting level to 0.
		float initialVolume = audio.volume;

		while(lerpIndex <= 1.0f) {
			lerpIndex += step * Time.deltaTime;
			audio.volume = Mathf.Lerp(initialVolume, 0.0f, lerpIndex);
			yield return null;
		}
	}	
	
}
