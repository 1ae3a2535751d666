/*
 * Plays an optional explosion sound on start, then damages each object that enters its trigger and
 * is not tagged "missile" or "explosion" by sending it a "WasHit" message. A coroutine ends the
 * damage window, disables the collider and later destroys the object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class ExplosionController : MonoBehaviour {
	public AudioClip explosionSound;
	private bool disableDamage;
	public float stopDamageAfter = 0.5f;
	public float destroyAfter = 5.0f;
	public float explosionDamage = 3.0f;
	
	void Start() {
		playExplosionSound();
		StartCoroutine(destroyExplosion());
	}
	
	void Update () {
	}
	
	void playExplosionSound() {
		if(explosionSound != null) {
			audio.PlayOneShot(explosionSound, AudioListener.volume);
		}
	}
	
	/// <summary>
	/// With the defaults, damage stops 0.5 s after Start and the object is destroyed 5 s after
	/// that, 5.5 s in all.
	/// </summary>
	IEnumerator destroyExplosion() {
		yield return new WaitForSeconds(stopDamageAfter);
		disableDamage = true;
		
		Collider explosionCollider = gameObject.GetComponent<Collider>();
		if(explosionCollider != null) {
			explosionCollider.enabled = false;
		}	
		
		yield return new WaitForSeconds(destroyAfter);
		Destroy(gameObject);
	}
	
	void OnTriggerEnter(Collider colliderObject) {
		if(!disableDamage) {
			if(colliderObject.gameObject.tag != "missile" && colliderObject.gameObject.tag != "explosion") {
				// DontRequireReceiver means objects without a WasHit handler are skipped without
				// an error.
				colliderObject.gameObject.SendMessage("WasHit", new DamageInfo(explosionDamage, 1), SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
