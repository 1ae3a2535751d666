/*
 * Drives an enemy gunfighter. In single-player, each frame it turns toward its target and, while
 * within range, counts time toward the next shot, using up rounds and pausing to reload. Each shot
 * shows smoke and plays a sound, fires a bullet, and casts a ray along a randomly skewed forward
 * direction. The ray reports either "BodyWasHit" to a MainCamera-tagged collider or "Missed" to
 * the camera object. Damage arrives by message into WasHit, which lowers health and plays the hit
 * or die animation. A hit also sets a delay and extra aim error that the next shot uses and
 * clears, and in multiplayer, shots, damage and death come in through the onMultiplayer methods
 * while hits are forwarded to the Android activity.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The audio property used by PlayOneShot relies on this AudioSource.
/// </summary>
[RequireComponent (typeof (AudioSource))]

public class Cowboy : MonoBehaviour {
	// set via unity editor
	public Transform target;
	public bool isMultiplayer;
	public Rigidbody bullet;
	public float minShootDistance = 30.0f;
	public bool trackY = true;
	public int gunCapacity = 6;
	public float initialShootDelay = 3.0f;
	public float shootDelay = 1.0f;
	public float minRandShootDelay;
	public float maxRandShootDelay = 1.0f;
	public float hitShootDelay = 0.5f;
	public float reloadDelay = 2.0f;
	public float shootOffset = 1.0f;
	public float aimError = 0.3f;
	public float hitAimError = 0.3f;
	public float shotRange = 100.0f;
	public bool playHitSounds = false;
	public AudioClip[] hitSounds;
	public AudioClip dieSound;
	public AudioClip gunshotSound;
	public float health = 2.0f;
	public float headDamageMultiplier = 2.0f;
	public float baseDamage = 1.0f;
	
	public float drawSpeed = 2.0f;
	public float shootSpeed = 2.0f;
	public float hitSpeed = 2.0f;
	public float dieSpeed = 2.0f;
	public bool drawGunAtStart;
	public bool aimAtStart;
	
	// private vars
	private bool isDead;
	private float timeSinceLastShot;
	private float randShootDelay;
	private float initialRandShootDelay;
	private float hitDelay;
	private float hitError;
	private float currentReloadDelay;
	private int bulletsLeft;
	/// <summary>
	/// Keeps Update on the longer first-shot schedule until the first shot fires.
	/// </summary>
	private bool firstShot = true;
	private RaycastHit hit;
	private Transform gunSmoke;
	private ParticleEmitter gunSmokeEmitter;
	private GameObject playerObject;
	
	void Start () {
		bulletsLeft = gunCapacity;
		
		playerObject = GameObject.FindGameObjectWithTag("MainCamera");
		// When this child path is absent, gunSmokeEmitter stays null and smoke is skipped.
		gunSmoke = transform.FindChild ("Cw_helper00/Cw_bone_holster_1/Cw_colt_peacemaker/GunSmoke");

		if (gunSmoke !=null) {
			gunSmokeEmitter = gunSmoke.GetComponent<ParticleEmitter>();
		} else {
			Debug.Log ("Gunsmoke not found");
		}
		
		// Drawn once and used only for the first shot, while randShootDelay is drawn again after
		// every shot.
		initialRandShootDelay = Random.Range(minRandShootDelay,maxRandShootDelay);
		randShootDelay = Random.Range(minRandShootDelay,maxRandShootDelay);
		
		if (drawGunAtStart) Draw();
		else if (aimAtStart) Aim();
		else Idle();
	}
	
	void Update () {

		if (!isDead && !isMultiplayer && target != null) {
			Vector3 targetPos = target.position;

			// Gives the target the cowboy's own height, so LookAt only turns him horizontally.
			if (!trackY) {
				targetPos.y = transform.position.y;
			}
			transform.LookAt(targetPos);

			// find distance to target and shoot within a certain range
			float targetDistance = Vector3.Distance(targetPos, transform.position);
			// The timer only advances while in range, so leaving range pauses the countdown
			// without resetting it.
			if (targetDistance <= minShootDistance) {
				timeSinceLastShot += Time.deltaTime;
				if (firstShot) {

					// Example: initialShootDelay 3, initialRandShootDelay 0.4, randShootDelay 0.7
					// and no hit gives a first shot after just over 4.1 seconds in range.
					if (timeSinceLastShot > initialShootDelay + initialRandShootDelay + randShootDelay + hitDelay) {
						firstShot = false;
						timeSinceLastShot = 0;

						// calc new initial shot delay
						randShootDelay = Random.Range(minRandShootDelay,maxRandShootDelay);

						// try bullet at start, so player gets a taste
						Shoot ();
						bulletsLeft--;
					}
				} else {
					
					// Reloading does not reset timeSinceLastShot, so a reload delay of 2 pushes
					// the next shot 2 seconds past the normal wait, counted from the last shot.
					if (timeSinceLastShot > shootDelay + randShootDelay + hitDelay + currentReloadDelay) {
						if (bulletsLeft > 0) {
							currentReloadDelay = 0;
							timeSinceLastShot = 0;
							
							// calc new shot delay
							randShootDelay = Random.Range(minRandShootDelay,maxRandShootDelay);

							Shoot ();
							bulletsLeft--;
  						} else {
							// No shot is fired on the frame that reloads; the added delay is
							// cleared by the next shot.
							currentReloadDelay = reloadDelay;
							bulletsLeft = gunCapacity;
						}						
					}
				}
			}
		}
	}
	
	void onMultiplayerShotFired() {
		Shoot ();
	}
	
	/// <summary>
	/// Health only picks the hit animation here; Die is reached through
	/// onMultiplayerShowEnemyDeadReceived.
	/// </summary>
	void onMultiplayerShowEnemyDamageReceived(float damage) {
		Debug.Log("onShowEnemyDamageReceived: "+damage);
		
		if (!isDead) {
			health -= damage;
			if (health > 0) {
				Hit ();
			}
		}
	}
	
	void onMultiplayerShowEnemyDeadReceived() {
		Debug.Log("onShowEnemyDeadReceived");
		Die ();
	}
	
	//ANIMATION SECTION//
	//set animations as default
	void Idle () {
		animation.Play ("idle");
	}
	
	//draws revolver
	void Draw () {
		animation["draw"].speed = drawSpeed;
		animation.Play ("draw");
	}

	//aims revolver
	void Aim () {
		animation.Play ("aim");
	}

	//fire 
	void Shoot () {
		StartCoroutine("fireShot");
		// hit delay will refresh in hit		
	}
	
	/// <summary>
	/// Runs as a coroutine so smoke can be turned off after the wait below.
	/// </summary>
	IEnumerator fireShot() {
		// fire a shot - clear out the hit delay
		hitDelay = 0;
		if (gunSmokeEmitter!=null) { 
			gunSmokeEmitter.emit=true;
		}
		
		if (gunshotSound != null) {
			audio.PlayOneShot(gunshotSound, AudioListener.volume);
		}

		if (!isMultiplayer) {
			Vector3 forwardVector = transform.TransformDirection (Vector3.forward);
			// hitError is non-zero only between a Hit and the next shot, which resets it further
			// down.
			float aimErrorX = calcAimError(aimError) + calcAimError(hitError);
			float aimErrorZ = calcAimError(aimError) + calcAimError(hitError);
			forwardVector.x += aimErrorX;
			forwardVector.z += aimErrorZ;
		
			if (bullet != null) {
				// Whether the shot counts is decided by the raycast below, apart from this bullet
				// instance.
				Rigidbody bulletInstance = (Rigidbody)(Instantiate (bullet, transform.position, transform.rotation));
				bulletInstance.AddForce(forwardVector * 200);
			}

			if (Physics.Raycast(transform.position, forwardVector, out hit, shotRange)) {
				Debug.Log ("hit: "+hit.collider.gameObject.name+" - "+hit.collider.gameObject.tag);
			
				if (hit.collider.gameObject.tag == "MainCamera") {
					Debug.Log("hit player");
					hit.collider.gameObject.SendMessage ("BodyWasHit");
				} else {
					if (playerObject != null) {
						playerObject.SendMessage ("Missed");
					}
				}
			} else {
				if (playerObject != null) {
					playerObject.SendMessage ("Missed");
				}
			}
		
			// clear out the hitError
			hitError = 0;
		}
		
		// Smoke keeps emitting for one second after the shot.
		yield return new WaitForSeconds (1);

		if (gunSmokeEmitter!=null) { 
			gunSmokeEmitter.emit=false;
		}
	}
	
	void Hit () {
		Debug.Log("Cowboy Hit");
		
		// Both values are consumed by the next fireShot, which resets hitDelay at its start and
		// hitError after aiming.
		hitDelay = hitShootDelay;
		hitError = hitAimError;
		
		if (hitSounds.Length > 0 && playHitSounds) {
			// play the sound
			int hitSoundNum = Random.Range(0,hitSounds.Length);
			Debug.Log ("Hit Sound #"+hitSoundNum);
			if (hitSoundNum < hitSounds.Length) {
				audio.PlayOneShot (hitSounds[hitSoundNum], AudioListener.volume);
			}
		}
		
		animation["hit"].speed = hitSpeed;
		animation.Play("hit");
	}
	
	void Die () {
		isDead = true;
		Debug.Log("Cowboy Died");
		// The die sound also depends on playHitSounds.
		if (dieSound != null && playHitSounds) audio.PlayOneShot (dieSound, AudioListener.volume);
		animation["die"].speed = dieSpeed;
		animation.Play ("die");
	}
	
	void BodyWasHit() {
		WasHit(baseDamage);
	}
	
	
	void HeadWasHit() {
		// With the defaults, a head shot does 1 × 2 = 2 damage, which takes health from 2 to 0 and
		// kills, while a body shot leaves 1.
		WasHit (baseDamage*headDamageMultiplier);
	}
	
	void WasHit(float damage) {
		if (!isDead) {
			// In multiplayer, local health is untouched and the damage is reported to the Android
			// side.
			if (isMultiplayer) {
				SendMultiplayerMessage("sendShotHitMessage",damage);
			} else {
				health -= damage;
				if (health <= 0) {
					Die ();
				} else {
					Hit();
				}
			}
		}
	}
	
	/// <summary>
	/// Averaging three uniform samples from -range to range keeps the result in that range but
	/// clusters it near zero, for example 0.3, -0.1 and 0.1 average to 0.1.
	/// </summary>
	float calcAimError(float range) {
		float total=0;
		int numValues=3;
		for (int i=0;i<numValues;i++) {
			total+= Random.Range(-1.0f * range, range);
		}
		
		return total/numValues;
	}
	
	//Android Multiplayer communcation
	private void SendMultiplayerMessage(string method) {
		// On any other platform this does nothing.
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (jc != null) {
				AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
				if (activity != null) {
					activity.Call (method);
				}
			}
		}
	}
	
	private void SendMultiplayerMessage(string method, float damageData) {
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (jc != null) {
				AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
				if (activity != null) {
					// The cast truncates toward zero, so 1.5 is sent as 1 and 0.9 as 0.
					int damageDataAsInt = (int) damageData;
					activity.Call (method, damageDataAsInt);
				}
			}
		}
	}
}
