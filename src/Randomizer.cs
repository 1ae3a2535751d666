/*
 * Enables a random subset of randomObjects. It keeps at most maxSimultaneousObjects alive at once,
 * enables numberOfObjectsToEnable in total, and can hand off to a chained nextRandomizer. Awake
 * links the chain by telling nextRandomizer who its parent is. In Start, only the head of a chain
 * (no parent) deactivates its objects and activates the first batch; children wait for
 * ParentObjectFinished. Spawned enemies register with the ObjectMessenger, so their death messages
 * reach OnObjectMessage, which updates the counters and either refills this randomizer or signals
 * the next one. Nothing is activated while the player's health percentage is below
 * minHealthPercentage.
 */
using UnityEngine;
using System.Collections.Generic;

public class Randomizer : MonoBehaviour, ObjectMessageInterface
{
    public GameObject[] randomObjects;
    public int numberOfObjectsToEnable = 1;
    public int maxSimultaneousObjects = 1;
    public bool repeatObjects = false;
    public float minHealthPercentage = 0;
    public Randomizer nextRandomizer;

    private ObjectMessenger objectMessenger;
    private Randomizer parentRandomizer;

    /// <summary>
    /// activatedObjects counts every object enabled so far, activeObjects counts those not yet
    /// reported dead, and finishedObjects counts deaths.
    /// </summary>
    private int remainingObjects;
    private int activatedObjects = 0;
    private int activeObjects = 0;
    private int finishedObjects = 0;

    private List<GameObject> objectList = new List<GameObject>();
    private List<GameObject> activatedObjectList = new List<GameObject>();
    /// <summary>
    /// A scratch copy of objectList rebuilt on each ActivateObjects call. It shrinks as candidates
    /// are picked or rejected.
    /// </summary>
    private List<GameObject> objectsToTry = new List<GameObject>();

    private GameObject playerObject;
    private PlayerHealth playerHealth;

    void Awake()
    {
        remainingObjects = numberOfObjectsToEnable;
        objectMessenger = ObjectMessenger.GetObjectMessenger();
        playerObject = GameObject.FindGameObjectWithTag("MainCamera");
        if (playerObject != null)
        {
            playerHealth = playerObject.GetComponent<PlayerHealth>();
        }
        if (nextRandomizer != null)
        {
            nextRandomizer.SetParentRandomizer(this);
        }
    }

	// Use this for initialization
	void Start ()
    {
        foreach (GameObject child in randomObjects)
        {
            objectList.Add(child);
            if (parentRandomizer == null)
            {
                child.SetActive(false);
            }
        }
        
        if (parentRandomizer == null)
        {
            ActivateObjects();
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    /// <summary>
    /// A missing PlayerHealth counts as healthy. With minHealthPercentage 50 and health at 40
    /// percent, this returns false and spawning stops.
    /// </summary>
    bool PlayerHealthAboveMinimum()
    {
        if (playerHealth != null)
        {
            if (playerHealth.GetHealthPercentage() < minHealthPercentage)
            {
                return false;
            }
        }
        else
        {
            Debug.Log("Randomizer: playerHealth not found");
        }

        return true;
    }

    void ActivateObjects()
    {
        if (PlayerHealthAboveMinimum())
        {
            objectsToTry.Clear();
            foreach (GameObject activateObject in objectList)
            {
                objectsToTry.Add(activateObject);
            }

            remainingObjects = numberOfObjectsToEnable - activatedObjects;

            // Live objects anywhere up the parent chain count against this randomizer's limit on
            // simultaneous objects. Example: 5 to enable with 2 already enabled leaves 3. With a
            // limit of 2 and 1 object alive in the parent, the count is capped at 2 - 1 = 1.
            int childActiveObjects = activeObjects;
            if (parentRandomizer != null)
            {
                childActiveObjects += parentRandomizer.GetActiveObjects();
            }
            if (childActiveObjects > maxSimultaneousObjects ||
                remainingObjects > maxSimultaneousObjects - childActiveObjects)
            {
                remainingObjects = maxSimultaneousObjects - childActiveObjects;
            }

            if (remainingObjects < 0)
            {
                remainingObjects = 0;
            }

            for (int i = 0; i < remainingObjects; i++)
            {
                GameObject gameObjectToActivate = null;

                // Keeps drawing random candidates until one is usable or the pool is empty. A null
                // slot is dropped by index, an EnemyBase whose Respawn returns false is dropped by
                // reference, and an object without EnemyBase is accepted as it is.
                while (gameObjectToActivate == null && objectsToTry.Count > 0)
                {
                    int randomChildNumber = 0;
                    if (objectsToTry.Count > 1)
                    {
                        randomChildNumber = Random.Range(0, objectsToTry.Count);
                    }
                    GameObject gameObject = objectsToTry[randomChildNumber];
                    if (gameObject != null)
                    {
                        gameObject.SetActive(true);
                        EnemyBase enemyBase = gameObject.GetComponent<EnemyBase>();
                        if (enemyBase != null)
                        {
                            if (objectMessenger != null)
                            {
                                // Registration lets this randomizer receive the enemy's death
                                // message. OnObjectMessage acts only on objects listed in
                                // activatedObjectList.
                                objectMessenger.RegisterReceiver(this, gameObject);
                            }
                            if (enemyBase.Respawn())
                            {
                                gameObjectToActivate = gameObject;
                            }
                            else
                            {
                                objectsToTry.Remove(gameObject);
                            }
                        }
                        else
                        {
                            gameObjectToActivate = gameObject;
                        }
                    }
                    else
                    {
                        objectsToTry.RemoveAt(randomChildNumber);
                    }
                }

                // Uses Unity's object-to-bool conversion, which is true only for an object that
                // exists and has not been destroyed.
                if (gameObjectToActivate)
                {
                    objectsToTry.Remove(gameObjectToActivate);
                    activatedObjects++;
                    activeObjects++;
                    activatedObjectList.Add(gameObjectToActivate);
                    // Without repeatObjects, a picked object leaves the pool for good, so later
                    // batches choose among the rest. With it, the same object can be picked again
                    // in a later call.
                    if (!repeatObjects)
                    {
                        objectList.Remove(gameObjectToActivate);
                    }
                }
            }

            remainingObjects -= activatedObjects;
        }
    }

    public void SetParentRandomizer(Randomizer parent)
    {
        parentRandomizer = parent;
    }

    /// <summary>
    /// If this randomizer still has deaths outstanding (numberOfObjectsToEnable minus
    /// finishedObjects is above 0), it tries to activate more. Otherwise it passes the signal down
    /// the chain.
    /// </summary>
    public void ParentObjectFinished()
    {
        if (PlayerHealthAboveMinimum())
        {
            if (numberOfObjectsToEnable - finishedObjects > 0)
            {
                ActivateObjects();
            }
            else if (nextRandomizer != null)
            {
                nextRandomizer.ParentObjectFinished();
            }
        }
    }

    /// <summary>
    /// Sums live objects upward through the parents, while GetActiveChildObjects sums downward
    /// through nextRandomizer.
    /// </summary>
    public int GetActiveObjects()
    {
        int childActiveObjects = activeObjects;
        if (parentRandomizer != null)
        {
            childActiveObjects += parentRandomizer.GetActiveObjects();
        }
        return childActiveObjects;
    }

    public int GetActiveChildObjects()
    {
        int childActiveObjects = activeObjects;
        if (nextRandomizer != null)
        {
            childActiveObjects += nextRandomizer.GetActiveChildObjects();
        }
        return childActiveObjects;
    }

    /// <summary>
    /// Returns true only when no tracked object is alive here or further down the chain. Every
    /// active child that is a nested Randomizer, a live EnemyControllerScript enemy or a live
    /// non-innocent EnemyBase must also be cleared.
    /// </summary>
    public bool AllEnemiesDead()
    {
        if (activeObjects > 0)
        {
            return false;
        }

        if (nextRandomizer != null && !nextRandomizer.AllEnemiesDead())
        {
            return false;
        }

        foreach (Transform child in this.transform)
        {
            GameObject childObject = child.gameObject;
            if (childObject != null && childObject != gameObject && childObject.activeInHierarchy)
            {
                Randomizer enemyRand = childObject.GetComponent<Randomizer>();
                if (enemyRand != null && !enemyRand.AllEnemiesDead())
                {
                    return false;
                }
                EnemyControllerScript enemyController = childObject.GetComponent<EnemyControllerScript>();
                if (enemyController != null && enemyController.IsEnemy() && !enemyController.IsDead())
                {
                    return false;
                }
                EnemyBase enemyObjectBase = childObject.GetComponent<EnemyBase>();
                if (enemyObjectBase != null && enemyObjectBase.IsEnemy() && !enemyObjectBase.IsInnocent() &&
                    !enemyObjectBase.IsEnemyDead())
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Example with 3 to enable and a limit of 1: the first death leaves 2 still to enable and 0
    /// alive, so one more is activated. Once all 3 have been enabled, a death leaves 0 remaining
    /// and nextRandomizer.ParentObjectFinished runs instead.
    /// </summary>
    public void OnObjectMessage(GameObject transmitter, int messageCode = 0, string messageString = "")
    {
        if (activatedObjectList.Contains(transmitter))
        {
            if (messageCode == EnemyBase.MSG_ENEMY_DIED)
            {
                activatedObjectList.Remove(transmitter);
                finishedObjects++;
                activeObjects--;
                int remaining = numberOfObjectsToEnable - activatedObjects;
                if (remaining > 0 && activeObjects < maxSimultaneousObjects)
                {
                    ActivateObjects();
                }
                else if (nextRandomizer != null)
                {
                    nextRandomizer.ParentObjectFinished();
                }
            }
        }
    }
}
