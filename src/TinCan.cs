/*
 * Makes a can that hides itself when the scene starts and leaves an active clone in its place. The
 * hidden object stays behind as the template for every later respawn. A tap or a thrown hit
 * launches the live can upward with a random spin, and its hit sound plays after a short delay.
 * When the can touches a Terrain-tagged object, a timed removal drops its collider, resets its
 * TargetObject, clones a fresh flashing can from the template and destroys the old can.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class TinCan : MonoBehaviour
{
	public AudioClip hitSound;
	public AudioClip collisionSound;
	
	public float hitSoundDelay = 0.1F;
	public bool spawn = true;
	public float removeDelay = 0.5F;
	public float destroyDelay = 1.0F;
	public int flashCount = 3;
	public float flashDelay = 0.15F;
	
	/// <summary>
	/// The hidden template this can was cloned from. It is null on the scene-placed original, so
	/// Spawn falls back to cloning the original itself.
	/// </summary>
	private GameObject originalObject;
	private bool spawned = false;
	private bool removing = false;
	private TargetObject targetObject;
	
	// Use this for initialization
	void Start ()
	{		
		targetObject = GetComponent<TargetObject>();
		
		// The original stays in the scene, inactive, so clones always have a source even after
		// each live can destroys itself.
		if (spawn) 
		{
			// Hide the can
			gameObject.SetActive(false);
			
			if (originalObject == null && !spawned)
				// Spawn a replacement can
				Spawn(false);	
		}
	}
	
	// Update is called once per frame
	void Update () 
	{		
	}
	
	// Spawn a replacement can from the original object
	private void Spawn(bool flash)
	{
		spawned = true;
		
		GameObject spawningObj = originalObject;
		if (spawningObj == null)
			spawningObj = gameObject;
		
		GameObject spawnedCan = Instantiate(spawningObj, spawningObj.transform.position, spawningObj.transform.rotation) as GameObject;
		if (spawnedCan != null)
		{
			TinCan tinCan = spawnedCan.GetComponent<TinCan>();
			if (tinCan != null)
			{ 
				// Reference the original game object
				tinCan.spawn = false;
				// spawn is cleared before activation so the clone's own Start neither hides it nor
				// spawns again. Activation must also come before FlashObject, because a coroutine
				// cannot start on an inactive object.
				spawnedCan.SetActive(true);
				tinCan.SetOriginalObject(spawningObj);
				if (flash)
					tinCan.FlashObject(flashCount);
			}
		}
	}
	
	/*
	 * Flash the current game object and its children
	 */
		public void FlashObject(int flashCount)
	{		
		StartCoroutine(Flash(flashCount));
		
	}
	private IEnumerator Flash(int flashCount)
	{
		// Each pass hides and then shows the renderers. With flashCount 3 and flashDelay 0.15 the
		// flashing lasts 0.9 seconds and ends with the can visible.
		for (int i = 0; i < flashCount; ++i)
		{
			yield return new WaitForSeconds(flashDelay);
			
			enableChildRenderers(gameObject.transform, false);
									
			yield return new WaitForSeconds(flashDelay);
				
			enableChildRenderers(gameObject.transform, true);
		}
	}

	/*
	 * Enable the game object's children renderers. This allows the game object to remain active but
	 * still invisible.
	 */
	public void enableChildRenderers (Transform transform, bool enable)
	{
		// Only immediate children change, not this object's own renderer or deeper descendants.
		for (int i = 0; i < transform.childCount; ++i)
		{			
			Renderer rend = transform.GetChild(i).renderer;
			if (rend != null)
				rend.enabled = enable;
		}
	}
	
	/*
	 * Called when this tin can is spawned from an original tin can. This is needed 
	 * to make the replacement can math properly
	 */
	public void SetOriginalObject(GameObject originalObject)
	{
		this.originalObject = originalObject;	
	}
	
	/*
	 * The user hit the can via touch/tap.
	 */
	void Hit()
	{
		OnCanHit();		
	}
	
	/*
	 * The tin can was hit by flying through the air like a weapon.
	 */
	void WasHit(DamageInfo damageInfo)
	{
		OnCanHit();
	}
	
	/*
	 * The tin can was hit and should react as such
	 */
	void OnCanHit()
	{
		// Integer Random.Range excludes its maximum, so the upward force is 100 to 199, the
		// sideways force is -3 to 2 and the torque is -10 to 9 per axis. A can that is being
		// removed ignores hits.
		if (!removing)
		{
			StartCoroutine(playCanHitSound());
			
			// Fly up in the air
			rigidbody.AddForce(Random.Range(-3, 3), Random.Range(100, 200), Random.Range(-3, 3));
			
			// Spin in the air
			rigidbody.AddTorque(Random.Range(-10, 10), Random.Range(-10, 10), Random.Range(-10, 10));
		}
	}
	
	/*
	 * Play the sound after a slight delay associated with the hitting of the can.
	 */
	IEnumerator playCanHitSound()
	{
		if (hitSound != null)
		{
			yield return new WaitForSeconds(hitSoundDelay);
			audio.PlayOneShot(hitSound, AudioListener.volume);
		}
	}
	
	// Called when another object collides with this tin can
	void OnCollisionEnter(Collision collision)
	{
		if (collisionSound != null)
		{
			// Contacts with a relative speed of 0.1 or less stay silent.
			if (collision.relativeVelocity.magnitude > 0.1F)
			{ 
			
				audio.PlayOneShot(collisionSound, AudioListener.volume);
			}
		}
		
		if (collision.gameObject.tag == "Terrain" && !removing)
		{
			StartCoroutine(DestroyAndRespawn());
		}
	}

	/*
	 * Coroutine to do it's best to make the tin can look like it's destroyed before it
	 * disappears into the blackness.
	 */
	IEnumerator DestroyAndRespawn()
	{
		
		// Set first so that later ground contacts and hits during both delays are ignored.
		removing = true;
			
		// Remove the tin can
		yield return new WaitForSeconds(removeDelay);
		// Without its collider the can no longer collides with anything while destroyDelay runs.
		Destroy(GetComponent<Collider>());
		
		// Remove the tin can
		yield return new WaitForSeconds(destroyDelay);
		if (targetObject != null)
		{ 	
			
			targetObject.ResetTargetType();
		}
		// The replacement is cloned from the hidden template, not from this half-destroyed can,
		// and it flashes to show the respawn.
		Spawn(true);
		Destroy(gameObject);
	}
}
