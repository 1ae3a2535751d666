/*
 * Caches the ParticleEmitter of each configured object; while fireworks are shown, a
 * self-restarting coroutine bursts a random emitter for 0.3 s with an optional sound, then waits
 * 0.3 to 1 s before the next burst.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class Fireworks : MonoBehaviour {
	private ParticleEmitter[] fireworksEmitters;
	private bool showingFireworks;
	
	public GameObject[] fireworksObjects;
	public AudioClip fireworksSound;
	private float emitLength = 0.3f;
	
	void Awake() {
		fireworksEmitters = new ParticleEmitter[fireworksObjects.Length];
		
		for(int i=0; i<fireworksObjects.Length; i++) {
			fireworksEmitters[i] = fireworksObjects[i].GetComponent<ParticleEmitter>();
		}
	}
	
	void Start () {
	}
	
	void Update () {	
	}
	
	public void ShowFireworks(bool show) {
		showingFireworks = show;
		// Stopping coroutines first keeps a single burst chain running, and the loop below turns
		// off any emitter cut off mid-burst.
		StopAllCoroutines();
		
		// clear existing fireworks
		for(int i=0; i<fireworksObjects.Length; i++) {
			fireworksEmitters[i].emit = false;
		}		

		if(showingFireworks) {
			StartCoroutine(ShowFirework());
		}
	
	}

	IEnumerator ShowFirework() {
		// Integer Random.Range excludes its maximum, so with 4 emitters the index is 0 to 3.
		int fireworksIndex = Random.Range(0, fireworksEmitters.Length);
		ParticleEmitter emitter = fireworksEmitters[fireworksIndex];

		if(emitter != null) {
			emitter.emit = true;
			if(fireworksSound != null) {
				audio.PlayOneShot(fireworksSound, AudioListener.volume);
			}			
			yield return new WaitForSeconds(emitLength);
			emitter.emit = false;		
		}
		
		yield return new WaitForSeconds(Random.Range(0.3f, 1.0f));
		// Each round starts a fresh coroutine; rechecking the flag after the wait ends the chain
		// once fireworks are switched off.
		if(showingFireworks) {
			StartCoroutine(ShowFirework());
		}
	}
}
