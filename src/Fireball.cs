/*
 * Projectile that plays a launch sound and, while aim tracking is on, turns each frame toward the
 * point hit by a ray cast forward from the object tagged "MainCamera". Entering any trigger not
 * tagged "missile" or "explosion", or a call to Hit, runs Explode, which spawns the explosion
 * prefab at the fireball's position and destroys the fireball, only the first time.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Fireball : MonoBehaviour {
	private const float maxAngleChange = 1.0f;
	
	public AudioClip fireballSound;
	public float range = 200;
	public GameObject explosion;
	public float aimAdjustmentSpeed = 3.0f;
	
	private bool exploded;
	private GameObject playerObject;
	/// <summary>
	/// Stays false until SetTrackPlayerAim turns it on, so by default the fireball never steers.
	/// </summary>
	private bool trackPlayerAim;
	private RaycastHit hit;
	
	void Start () {
		playerObject = GameObject.FindGameObjectWithTag("MainCamera");

		if(fireballSound != null) {
			audio.PlayOneShot(fireballSound, AudioListener.volume);
		}
	}
	
	void Update () {
		if(trackPlayerAim && playerObject != null) {
			Vector3 fwd = playerObject.transform.TransformDirection(Vector3.forward);
			if(Physics.Raycast(playerObject.transform.position, fwd, out hit, range)) {
				// Hits on missile-tagged colliders are ignored, so the fireball keeps its heading
				// that frame.
				if(hit.collider.gameObject.tag != "missile") {
					Vector3 dirToTarget = hit.point - transform.position;
					
					Quaternion desiredRotation = Quaternion.LookRotation(dirToTarget);
			        // t = deltaTime * aimAdjustmentSpeed turns a fraction of the remaining angle
			        // each frame, about 5% at 60 fps with the default 3, so the path curves
			        // instead of snapping.
			        Quaternion rotation = Quaternion.Lerp(transform.localRotation, desiredRotation, Time.deltaTime * aimAdjustmentSpeed);
					transform.localRotation = rotation;
				}
			}
		} else if(trackPlayerAim && playerObject == null) {
			Debug.Log("PlayerObject = null");
		}
	}
	
	public void SetTrackPlayerAim(bool trackAim) {
		trackPlayerAim = trackAim;
	}
	
	void OnTriggerEnter(Collider colliderObject) {
		if(colliderObject.gameObject.tag != "missile" && colliderObject.gameObject.tag != "explosion") {
			Explode(colliderObject.gameObject);
		}
	}
	
	public void Explode(GameObject collisionObject) {
		// Guards against a second explosion when a trigger and Hit both arrive before Destroy
		// takes effect.
		if(!exploded) {
			exploded = true;
			showExplosion(collisionObject);
			Destroy(gameObject);
		}
	}
	
	public void Hit() {
		Explode(gameObject);
	}
	
	void showExplosion(GameObject collisionObject) {
		// instantiate explosion object
		if(explosion != null) {
			Vector3 explosionPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
			Instantiate(explosion, explosionPosition, transform.rotation);		
		}		
	}
}
