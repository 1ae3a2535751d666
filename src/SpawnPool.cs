/*
 * Pools instances of one prefab. Recycled or pre-generated objects wait inactive in spawnList and
 * are reused oldest first. A new instance is made only when the list is empty. objectCount goes up
 * on each spawn or pre-generation and down on each recycle.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPool
{
	GameObject spawnObjectPrefab;
	int objectCount = 0;
	List<GameObject> spawnList = new List<GameObject>();
	
	public SpawnPool(GameObject prefab)
	{
		spawnObjectPrefab = prefab;
	}
	
	public GameObject SpawnObject(Vector3 position, Quaternion rotation)
	{
		objectCount++;
		if (spawnList.Count > 0)
		{
			// Takes the oldest entry; RemoveAt(0) then shifts the remaining entries down.
			GameObject newObject = spawnList[0];
			newObject.SetActive(true);
			newObject.transform.position = position;
			newObject.transform.rotation = rotation;
			spawnList.RemoveAt(0);
			return newObject;
		}
		else
		{
			if (spawnObjectPrefab != null)
			{
				return (GameObject)Object.Instantiate(spawnObjectPrefab, position, rotation);
			}
			else
			{
				Debug.Log("Failed to spawn GameObject because spawnObjectPrefab is null");
			}
		}
		return null;
	}
	
	public void RecycleObject(GameObject gameObject)
	{
		objectCount--;
		// Make sure the gameObject is not already in the spawnList
		if (!spawnList.Contains(gameObject))
		{
			spawnList.Add(gameObject);
			// The object stays inactive until SpawnObject reuses it and gives it a new pose.
			gameObject.SetActive(false);
		}
	}
	
	public void PreGenerate(Vector3 position, Quaternion rotation)
	{
		objectCount++;
		if (spawnObjectPrefab != null)
		{
			GameObject newObject = (GameObject)Object.Instantiate(spawnObjectPrefab, position, rotation);
			// Each pre-generated instance is parked inactive at the given pose until a spawn
			// reuses it.
			newObject.SetActive(false);
			spawnList.Add(newObject);
		}
		else
		{
			Debug.Log("Failed to preGenerate GameObject because spawnObjectPrefab is null");
		}
	}
}
