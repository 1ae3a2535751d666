/*
 * Keeps the settings for one checkpoint on the player's route, such as speed, start delay, turn
 * times and strafe limits, plus a link to the next checkpoint. It also runs the scene changes tied
 * to reaching that checkpoint. Its methods work on the inspector-assigned arrays: they enable and
 * disable objects, activate, deactivate, destroy or arm enemies, and trigger objects through
 * SendMessage. AllEnemiesDead and GetNearestEnemy both read enemiesToKill, so a caller can hold
 * the player here until that check passes and aim at the closest live enemy in the meantime.
 * Turn-indicator state is stored per checkpoint, with a flag that remembers the indicator was set
 * at least once.
 */
using UnityEngine;

public class PlayerMovementTarget : MonoBehaviour
{
    public float movementSpeed = 1;

    public float startDelay = 0;

    public float cameraTurnTime = 4;
    public float turnTime = 4;

    public float maxStrafeLeft = 0;
    public float maxStrafeRight = 0;

    public bool isStrafeEnabled = false;
    public bool moveToTarget = true;

    public bool useManualStrafeDirection = false;
    public float manualStrafeDirection = 0;

    public float cameraAdjust = 0;

    public float maxTimeAtTarget = 0; // Maximum time player should spend at each checkpoint

    public bool showTurnIndicator = false;
    public float turnIndicatorTarget = 0;
    private bool turnIndicatorVisible = false;
    private bool turnIndicatorShown = false;

    public string hintDialogToShow;

    /// <summary>
    /// Each checkpoint refers to the following one, so checkpoints form a singly linked chain that
    /// callers walk.
    /// </summary>
    public PlayerMovementTarget nextTarget;

    public bool showLevelEnd = false;

    public bool startMusic = false;
    public bool fadeMusic = false;

    public GameObject[] enableObjects; // Objects to enable when player reaches checkpoint
    public GameObject[] disableObjects; // Objects to disable when player reaches checkpoint
    public GameObject[] enemiesToActivate; // Enemies to enable when player reaches checkpoint
    public GameObject[] enemiesToDeactivate; // Enemies to deactivate when player reaches checkpoint
    public GameObject[] enemiesToDestroy; // Enemies to destroy when player reaches checkpoint
    public GameObject[] enemiesToStartShooting; // Enemies to start shooting when player reaches checkpoint
    public GameObject[] enemiesToKill; // Enemies to kill before player can move on
	public GameObject[] objectsToActivate; // Objects (such as projectiles) to start when player reaches checkpoint
	
	// Use this for initialization
	void Start ()
    {
        // Hides the marker's own mesh once play starts, so the checkpoint stays in the scene for
        // positioning but is not drawn during play.
        if (this.renderer != null)
        {
            this.renderer.enabled = false;
        }
    }

	// Update is called once per frame
	void Update ()
    {
	}

    public bool ShouldShowTurnIndicator()
    {
        return showTurnIndicator;
    }

    public float GetTurnIndicatorTarget()
    {
        return turnIndicatorTarget;
    }

    public bool IsTurnIndicatorVisible()
    {
        return turnIndicatorVisible;
    }

    /// <summary>
    /// Setting visibility to either value also latches turnIndicatorShown. TurnIndicatorWasShown
    /// then keeps reporting true even after the indicator is hidden again, and nothing in this
    /// class clears it.
    /// </summary>
    public void SetTurnIndicatorVisible(bool turnIndicatorVisible)
    {
        this.turnIndicatorVisible = turnIndicatorVisible;
        turnIndicatorShown = true;
    }

    public bool TurnIndicatorWasShown()
    {
        return turnIndicatorShown;
    }

    public void EnableObjects()
    {
        // Null slots are skipped. This covers both unassigned entries and objects already
        // destroyed, since Unity compares destroyed objects equal to null.
        foreach (GameObject objectToEnable in enableObjects)
        {
            if (objectToEnable != null)
            {
                objectToEnable.SetActive(true);
            }
        }
    }
    public void DisableObjects()
    {
        foreach (GameObject objectToDisable in disableObjects)
        {
            if (objectToDisable != null)
            {
                objectToDisable.SetActive(false);
            }
        }
    }
    public void ActivateEnemies()
    {
        // An enemy may carry either or both controller types, and each is handled on its own.
        // Enemies that are already dead are not activated again.
        foreach(GameObject enemyObject in enemiesToActivate)
        {
            if (enemyObject == null)
            {
                continue;
            }
            EnemyControllerScript enemyController = enemyObject.GetComponent<EnemyControllerScript>();
            if (enemyController != null && !enemyController.IsDead())
            {
                enemyController.Activate(false);
            }
            EnemyBase enemyObjectBase = enemyObject.GetComponent<EnemyBase>();
            if (enemyObjectBase != null && !enemyObjectBase.IsEnemyDead())
            {
                enemyObjectBase.ActivateEnemy();
            }
        }
    }
    public void DeactivateEnemies()
    {
        foreach (GameObject enemyObject in enemiesToDeactivate)
        {
            if (enemyObject == null)
            {
                continue;
            }
            // Unlike ActivateEnemies, the EnemyControllerScript path deactivates without checking
            // for death; only the EnemyBase path checks IsEnemyDead.
            EnemyControllerScript enemyController = enemyObject.GetComponent<EnemyControllerScript>();
            if (enemyController != null)
            {
                enemyController.Deactivate();
            }
            EnemyBase enemyObjectBase = enemyObject.GetComponent<EnemyBase>();
            if (enemyObjectBase != null && !enemyObjectBase.IsEnemyDead())
            {
                enemyObjectBase.DeactivateEnemy();
            }
        }
    }
    public void DestroyEnemies()
    {
        foreach (GameObject enemyObject in enemiesToDestroy)
        {
            if (enemyObject != null)
            {
                EnemyBase enemyObjectBase = enemyObject.GetComponent<EnemyBase>();
                // Only EnemyBase objects that are active in the hierarchy are destroyed. An
                // inactive enemy falls into the else branch and logs the same "not found" message
                // as a missing component.
                if (enemyObjectBase != null && enemyObjectBase.gameObject.activeInHierarchy)
                {
                    enemyObjectBase.DestroyEnemy();
                }
                else
                {
                    Debug.Log("Destroy Enemy - enemyBase not found: " + enemyObject.name);
                }    
            }
        }
    }
    public void ActivateObjects()
    {
        foreach (GameObject gameObject in objectsToActivate)
        {
            // SendMessage's default options require a receiver, so an object with no
            // ActivateObject method logs an error. ProjectileController, for example, answers this
            // message by launching its volley.
            gameObject.SendMessage("ActivateObject");
        }
    }

    public void StartEnemiesShooting()
    {
        foreach(GameObject enemyObject in enemiesToStartShooting)
        {
            // Only components that report IsEnemy and are still alive are told to draw and shoot.
            // If an object carries both controller types, both are told.
            EnemyControllerScript enemyController = enemyObject.GetComponent<EnemyControllerScript>();
            if (enemyController != null && enemyController.IsEnemy() && !enemyController.IsDead())
            {
                enemyController.DrawAndShoot();
            }
            EnemyBase enemyObjectBase = enemyObject.GetComponent<EnemyBase>();
            if (enemyObjectBase != null && enemyObjectBase.IsEnemy() && !enemyObjectBase.IsEnemyDead())
            {
                enemyObjectBase.EnemyDrawAndShoot();
            }
        }
    }

    /// <summary>
    /// Returns false at the first live hostile in enemiesToKill and treats null or inactive entries
    /// as dead. A Randomizer entry answers through its own AllEnemiesDead, and EnemyBase enemies
    /// marked innocent are ignored. An empty array returns true, so the checkpoint does not hold
    /// the player.
    /// </summary>
    public bool AllEnemiesDead()
    {
        foreach (GameObject enemyObject in enemiesToKill)
        {
            if (enemyObject != null && enemyObject.activeInHierarchy)
            {
                Randomizer enemyRand = enemyObject.GetComponent<Randomizer>();
                if (enemyRand != null && !enemyRand.AllEnemiesDead())
                {
                    return false;
                }
                EnemyControllerScript enemyController = enemyObject.GetComponent<EnemyControllerScript>();
                if (enemyController != null && enemyController.IsEnemy() && !enemyController.IsDead())
                {
                    return false;
                }
                EnemyBase enemyObjectBase = enemyObject.GetComponent<EnemyBase>();
                if (enemyObjectBase != null && enemyObjectBase.IsEnemy() && !enemyObjectBase.IsInnocent() &&
                    !enemyObjectBase.IsEnemyDead())
                {
                    return false;
                }
            }
        }
        return true;
    }

    public int GetEnemyCount()
    {
        // Counts array slots, including null or already dead entries, not the enemies still
        // standing.
        if (enemiesToKill != null)
        {
            return enemiesToKill.Length;
        }
        return 0;
    }

    /// <summary>
    /// Finds the nearest candidate by linear scan. Because enemyClosest starts null, the first
    /// candidate always wins even though distClosest starts at 0. For distances 12, 5 and 8, the 5
    /// wins. Returns null when no live enemy has both an enemyObject and an EnemyController on it.
    /// </summary>
    public GameObject GetNearestEnemy(Vector3 currentPosition)
    {
        GameObject enemyClosest = null;
        float distClosest = 0;
        
        foreach (GameObject enemyObject in enemiesToKill)
        {
            if (enemyObject != null)
            {
                EnemyBase enemyObjectBase = enemyObject.GetComponent<EnemyBase>();
                if (enemyObjectBase != null && enemyObjectBase.IsEnemy() &&
                    !enemyObjectBase.IsEnemyDead())
                {
                    GameObject enemyModelParent = enemyObjectBase.enemyObject;
                    if (enemyModelParent != null)
                    {
                        EnemyController enemyController = enemyModelParent.GetComponent<EnemyController>();
                        if (enemyController != null)
                        {
                            GameObject enemyModel = enemyController.enemyModel;
                            // The distance is measured to the controller's enemyModel, but the
                            // object returned is EnemyBase.enemyObject, the model's parent holder.
                            float distToCurrentPosition = Vector3.Distance(enemyModel.transform.position,
                                                                           currentPosition);
                            if (enemyClosest == null || distClosest > distToCurrentPosition)
                            {
                                distClosest = distToCurrentPosition;
                                enemyClosest = enemyModelParent;
                            }
                        }
                    }
                }
            }
        }

        return enemyClosest;
    }
}
