/*
 * Fades a material's alpha from one value to another over a number of seconds. Alpha is a
 * coroutine for the caller to start; the shared instance is Fade.use.
 */
using System.Collections;
using UnityEngine;

public class Fade {
	public static Fade use = new Fade();
	
	public IEnumerator Alpha(Material material, float start, float end, float seconds) {
		float progress = 0.0f;
		while (progress < 1.0f) {
			progress += Time.deltaTime / seconds;
			Color color = material.color;
			material.color = new Color(color.r, color.g, color.b, Mathf.Lerp(start, end, progress));
			yield return null;
		}
	}
}
