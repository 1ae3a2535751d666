/*
 * Marks a raycast hit by spawning the hit effect and one bullet hole prefab, picked at random, at
 * the hit point, each with its up axis along the surface normal. The clones are not destroyed
 * here.
 */
using UnityEngine;

public class BulletHoles : MonoBehaviour {
	public GameObject[] bulletHolePrefabs;
	public GameObject hitEffect; 
	public float hitOffset;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void BulletHit (RaycastHit hit) {
		if(hitEffect != null) {
			GameObject effectClone = (GameObject) Object.Instantiate(hitEffect, hit.point, transform.rotation);
			effectClone.transform.up = hit.normal;
			
			if(hitOffset != 0) {
				effectClone.transform.position += hit.normal * hitOffset;
			}
			// After the normal has been aligned, a turn of -90 degrees about local X re-orients
			// the effect.
			effectClone.transform.Rotate(new Vector3(-90, 0, 0));
		}

		if(bulletHolePrefabs.Length > 0) { 
			int bulletHolePrefabIndex = 0;

			if(bulletHolePrefabs.Length > 1) {
				// The int overload excludes the maximum, so every index in the array can be
				// picked.
				bulletHolePrefabIndex = Random.Range(0, bulletHolePrefabs.Length);
			}

			GameObject bulletHole = bulletHolePrefabs[bulletHolePrefabIndex];
			if(bulletHole != null) {
				GameObject bulletHoleClone = (GameObject) Object.Instantiate(bulletHole, hit.point, transform.rotation);
				bulletHoleClone.transform.up = hit.normal;
				
				if(hitOffset != 0) {
					bulletHoleClone.transform.position += hit.normal * hitOffset;
				}
			}
		}
	}
}
