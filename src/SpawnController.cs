/*
 * Keeps one SpawnPool per prefab name in a Hashtable and creates a pool the first time a prefab is
 * spawned or pre-generated. Pools are keyed by name, so prefabs that share a name share a pool.
 * Recycling only returns an object to an existing pool; otherwise it logs an error.
 */
using UnityEngine;
using System.Collections;

public class SpawnController
{
	private Hashtable spawnPools = new Hashtable();
	
	public SpawnController()
	{
	}
	
	public GameObject SpawnObject(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (prefab != null && prefab.name != null)
		{
			// The Hashtable indexer returns null for a missing key, so the cast gives null and
			// does not throw.
			SpawnPool spawnPool = (SpawnPool)spawnPools[prefab.name];
			if (spawnPool == null)
			{
				spawnPool = new SpawnPool(prefab);
				spawnPools[prefab.name] = spawnPool;
			}
			return spawnPool.SpawnObject(position, rotation);
		}
		else
		{
			Debug.Log ("SpawnController - Error spawning object: prefab must have a name");
		}
		return null;
	}
	
	public void RecycleObject(GameObject prefab, GameObject objectToRecycle)
	{
		if (prefab != null && prefab.name != null)
		{
			SpawnPool spawnPool = (SpawnPool)spawnPools[prefab.name];
			if (spawnPool != null)
			{
				spawnPool.RecycleObject(objectToRecycle);
			}
			else
			{
				Debug.Log ("SpawnController - Error recycling object: spawn pool not found for gameObject " + prefab.name);
			}
		}
		else
		{
			Debug.Log ("SpawnController - Error recycling object: prefab must have a name");
		}
	}
	
	public void PreGenerate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (prefab != null && prefab.name != null)
		{
			SpawnPool spawnPool = (SpawnPool)spawnPools[prefab.name];
			if (spawnPool == null)
			{
				spawnPool = new SpawnPool(prefab);
				spawnPools[prefab.name] = spawnPool;
			}
			spawnPool.PreGenerate(position, rotation);
		}
		else
		{
			Debug.Log("SpawnController - Error pregenerating object: prefab must have a name");
		}
	}
}
