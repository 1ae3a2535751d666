/*
 * Turns a scene object into a template that clones itself at start and again whenever a clone is
 * destroyed on the ground. A template with spawn set deactivates itself in Start and makes a
 * clone. The clone has spawn cleared and a link back to the template. Respawn and ground hits on a
 * clone go back through the template's Spawn, so every new instance is copied from the template.
 * Flashing toggles the renderers on the object, on its direct children and on rendererObject.
 */
using UnityEngine;
using System.Collections;

public class SpawnObject : MonoBehaviour
{
	public bool spawn = true;
	public bool destroyOnGroundHit = false;
	public float respawnDelay = 1f;
	public int flashCount = 3;
	public float flashDelay = 0.15f;
	public float xzVariation = 0f;
	public GameObject rendererObject;
	private float removeDelay = 0.5f;
	private float destroyDelay = 1f;
	
	private GameObject originalObject;
	
	private bool spawned = false;
	private bool removing = false;
	
	// Use this for initialization
	void Start ()
	{
		if (spawn)
		{
			// Disable the GameObject until its spawned
			gameObject.SetActive(false);
			
			// originalObject is null only on a template, because clones get it through
			// SetOriginalObject.
			if (originalObject == null && !spawned)
			{
				Spawn(false);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void Respawn()
	{
		Spawn(true, true);
	}
	
	public SpawnObject getSpawnObject()
	{
		if (originalObject != null)
		{
			return originalObject.GetComponent<SpawnObject>();
		}
		return this;
	}
	
	private void DelayedSpawn(float delay, bool flash)
	{
		StartCoroutine(DelayedSpawnCoroutine(delay, flash));
	}
	
	private IEnumerator DelayedSpawnCoroutine(float delay, bool flash)
	{
		yield return new WaitForSeconds(delay);
		Spawn(flash);
	}
	
	private void Spawn(bool flash)
	{
		Spawn(flash, false);
	}

	private void Spawn(bool flash, bool respawn)
	{
		spawned = true;
		// This local shadows the field; null here means this object is the template.
		GameObject originalObject = this.originalObject;
		if (originalObject == null)
		{
			originalObject = gameObject;
			
			GameObject newObject = null;
			// The template is inactive at this point, so the clone starts inactive; its spawn flag
			// is cleared before ActivateSpawnedObject makes it active and its Start can run.
			newObject = (GameObject)Object.Instantiate(originalObject, originalObject.transform.position, originalObject.transform.rotation);
			
			if (newObject != null)
			{
				// Apply random X/Z size variation
				if (xzVariation > 0f)
				{
					// return a random float between (1 - xzVariation) and (1 + xzVariation), e.g. 0.85 - 1.15
					float scaleFactor = Random.Range(1 - xzVariation, 1 + xzVariation);
					// Only X and Z get the same factor: with xzVariation 0.15, an X scale of 2
					// ends up between 1.7 and 2.3.
					newObject.transform.localScale = new Vector3((newObject.transform.localScale.x * scaleFactor), newObject.transform.localScale.y, newObject.transform.localScale.z * scaleFactor);
				}
				
				newObject.transform.parent = originalObject.transform.parent;
				SpawnObject newSpawnObject = newObject.GetComponent<SpawnObject>();
				if (newSpawnObject != null)
				{
					newSpawnObject.spawn = false;
					newSpawnObject.SetOriginalObject(originalObject);
					if (respawn)
					{
						newSpawnObject.ActivateSpawnedObject(respawnDelay, flash);
					}
					else
					{
						newSpawnObject.ActivateSpawnedObject(flash);
					}
				}
			}
		}
		else
		{
			SpawnObject originalSpawnObject = originalObject.GetComponent<SpawnObject>();
			if (originalSpawnObject != null)
			{
				// A clone hands the request to its template, so new copies are never made from a
				// clone.
				originalSpawnObject.Spawn(flash, respawn);
			}
		}
	}
	
	/// <summary>
	/// Activates the object hidden, with no collider and no gravity, and restores these after
	/// activateDelay.
	/// </summary>
	public void ActivateSpawnedObject(float activateDelay, bool flash)
	{
		// Hide the mesh
		enableChildRenderers(gameObject.transform, false);
		if (gameObject.renderer)
		{
			gameObject.renderer.enabled = false;
		}
		
		if (rendererObject)
		{
			if (rendererObject.renderer)
			{
				rendererObject.renderer.enabled = false;
			}
		}
		
		Rigidbody rigidBody = gameObject.GetComponent<Rigidbody>();
		if (rigidBody != null)
		{
			rigidBody.useGravity = false;
		}
		
		Collider collider = gameObject.GetComponent<Collider>();
		if (collider != null)
		{
			collider.enabled = false;
		}
		
		gameObject.SetActive(true);
		
		StartCoroutine(ActivateSpawnedObjectCoroutine(activateDelay, flash));
	}
	
	private IEnumerator ActivateSpawnedObjectCoroutine(float activateDelay, bool flash)
	{
		// Wait for the activateDelay
		yield return new WaitForSeconds(activateDelay);

		// Show the mesh
		if (!flash)
		{
			// With flash, the renderers stay hidden here; the first Flash cycle shows them after 2
			// × flashDelay (0.3 s at 0.15).
			enableChildRenderers(gameObject.transform, true);
			if (gameObject.renderer)
			{
				gameObject.renderer.enabled = true;
			}
			
			if (rendererObject)
			{
				if (rendererObject.renderer)
				{
					rendererObject.renderer.enabled = true;
				}
			}
		}

		Collider collider = gameObject.GetComponent<Collider>();
		if (collider != null)
		{
			collider.enabled = true;
		}
		
		Rigidbody rigidBody = gameObject.GetComponent<Rigidbody>();
		if (rigidBody != null)
		{
			rigidBody.useGravity = true;
		}
		
		// The object is already active; this call only starts the flashing when flash is true.
		ActivateSpawnedObject(flash);
	}
	
	public void ActivateSpawnedObject(bool flash)
	{
		gameObject.SetActive(true);
		
		if (flash)
		{
			FlashObject(flashCount);
		}
	}
	
	public void SetSpawned(bool spawned)
	{
		this.spawned = spawned;
	}
	
	public bool IsSpawned()
	{
		return spawned;
	}
	
	public void FlashObject(int flashCount)
	{
		StartCoroutine(Flash(flashCount));
	}
	
	private IEnumerator Flash(int flashCount)
	{
		for(int i = 0; i < flashCount; i++)
		{
			yield return new WaitForSeconds(flashDelay);
			
			// Hide the mesh
			enableChildRenderers(gameObject.transform, false);
			if (gameObject.renderer)
			{
				gameObject.renderer.enabled = false;
			}
			
			if (rendererObject)
			{
				if (rendererObject.renderer)
				{
					rendererObject.renderer.enabled = false;
				}
			}
			
			yield return new WaitForSeconds(flashDelay);

			// Show the mesh
			enableChildRenderers(gameObject.transform, true);
			if (gameObject.renderer)
			{
				gameObject.renderer.enabled = true;
			}
			
			if (rendererObject)
			{
				if (rendererObject.renderer)
				{
					rendererObject.renderer.enabled = true;
				}
			}
		}
	}
	
	public void enableChildRenderers(Transform transform, bool enable)
	{
		// Only direct children are toggled, not grandchildren.
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform childTransform = transform.GetChild(i);
			if (childTransform.renderer)
			{
				childTransform.renderer.enabled = enable;
			}
		}
	}
	
	public void SetOriginalObject(GameObject originalObject)
	{
		this.originalObject = originalObject;
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (destroyOnGroundHit && collision.gameObject.tag == "Terrain")
		{
			StartCoroutine(DestroyAndRespawn());
		}
	}
	
	private IEnumerator DestroyAndRespawn()
	{
		yield return new WaitForSeconds(removeDelay);
		// Removing the collider stops any further ground hits while this object waits to be
		// destroyed.
		Destroy(GetComponent<Collider>());
		yield return new WaitForSeconds(destroyDelay);
		// Spawns a flashing replacement through the template with no respawnDelay, then destroys
		// this clone.
		Spawn(true);
		Destroy(gameObject);
	}
}
