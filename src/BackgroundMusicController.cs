/*
 * When the scene starts, waits startDelay seconds if it is positive and then plays backgroundMusic
 * once on the required AudioSource at the listener's global volume. Nothing plays when no clip is
 * assigned.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class BackgroundMusicController : MonoBehaviour {

	public AudioClip backgroundMusic;
	public float startDelay;

	// Use this for initialization
	void Start () {
		StartCoroutine(playBackgroundMusic());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator playBackgroundMusic() {
		if(backgroundMusic != null) {
			if(startDelay > 0) { 
				yield return new WaitForSeconds(startDelay);
			}

			audio.PlayOneShot(backgroundMusic,1.0f);
		}
	}
}
