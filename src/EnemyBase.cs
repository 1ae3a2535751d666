using UnityEngine;
using System.Collections;

public class EnemyBase : MonoBehaviour
{
	public enum MoveDirection
	{
		none,
		forward,
		backward,
		left,
		right
	}
	
	public enum AimQuadrant
	{
		none,
		front,
		back,
		left,
		right
	}
	
	/// <summary>
	/// Message code that OnEnemyDied sends through the ObjectMessenger.
	/// </summary>
	public const int MSG_ENEMY_DIED = 1;
	
	public float throwCardDelay = 1.0f;
	public float instantiateEnemyDistance = 100;
	public float activateTargetDistance = 10;
	/// <summary>
	/// Start raises this to one more than activateTargetDistance whenever it is not larger.
	/// </summary>
	public float deactivateTargetDistance = 15;
	public float standInSwapDistance = 30.0f;
	public float movementTargetTriggerDistance = 0.3f;
	public float minTurnToTargetDistance = 1.0f;
	
	public bool playActivateSounds = true;
	public bool turnBeforeActivation = true;
	public bool isRespawnable = true;
	public bool hasCards = false;

	public bool fadeIn = false;
	public float baseTimeout;
	public bool overrideEnemyGuns;
	public bool invulnerable;
	public bool holsterGunOnComplete;
	public bool throwCard;
	public bool destroyOnComplete;
	public bool destroyOnDeactivate;
	public bool drawGunOnActivate;
	
	public GameObject enemyObject;
	public GameObject rightGunOverride;
	public GameObject leftGunOverride;
	public Transform target;
	public Transform cardTarget;
	public Transform basePosition;
	
	public GameObject projectileBase;
	public GameObject projectileTarget;
	
	public EnemyBase nextEnemyBase;
	
	/// <summary>
	/// True until StartBase has run; only then is the prefab cloned. Respawn sets it back to true.
	/// </summary>
	private bool firstBase = true;
	public GameObject standInObject;
	public EnemyController.EnemyType enemyType;

	public float activateDelay;
	public float moveDelay;
	
	public float drawGunDistance = 10.0f;
	
	private EnemyController enemyController;
	private GameObject baseEnemyModel;
	private bool enemyInstantiated;
	private float baseActivationTime;
	private GUIController guiController;
	private GameObject enemyPrefab;
	
	private ObjectMessenger objectMessenger;
	/// <summary>
	/// Set by OnEnemyDied; it tells Respawn and StartBase to reuse the existing instance instead of
	/// cloning.
	/// </summary>
	private bool respawn;
	/// <summary>
	/// True while this base has a live enemy; OnEnemyDied clears it.
	/// </summary>
	private bool spawned;
	
	private PlayerHealth playerHealth;
	public float minPlayerHealthPercent;
	
	/// <summary>
	/// Cleared when player health is below the minimum; after that, OnUpdate never spawns from its
	/// distance checks.
	/// </summary>
	private bool shouldActivateEnemy = true;
	
	private float startTime;
	/// <summary>
	/// Seconds after Start before OnUpdate may spawn anything.
	/// </summary>
	private float startDelay = 0.2f;
	
	private bool standInActive;
	
	private bool useSwapObjectRotation;
	private Quaternion swapObjectRotation;
	
	public GameObject[] objectsToActivate;

	// Use this for initialization
	void Awake () 
	{
		GameObject guiControllerObject = GameObject.FindGameObjectWithTag("GUI");
		
		if (guiControllerObject != null)
		{
			guiController = guiControllerObject.GetComponent<GUIController>();
		}
	}

	void Start () 
	{
		startTime = Time.time;
		
		// Example: activate 10 and deactivate 10 gives deactivate 11.
		if (deactivateTargetDistance <= activateTargetDistance)
		{
			deactivateTargetDistance = activateTargetDistance + 1;
		}
		
		OnStart();
	}
	
	void Update()
	{
		OnUpdate();
	}
	
	/// <summary>
	/// Returns false while an enemy is spawned or when player health is too low. After a death it
	/// restarts this base, but only if isRespawnable. If the enemy never died, it returns true
	/// without doing anything.
	/// </summary>
	public virtual bool Respawn()
	{
		if (spawned)
		{
			return false;
		}
		else
		{	
			if (!PlayerHealthAboveMinimum())
			{
				return false;
			}
			else
			{	
				if (respawn)
				{
					if (isRespawnable)
					{
						// reset enemy base status
						firstBase = true;
				
						// Because respawn is true, StartBase skips cloning and reinitialises the
						// existing enemyObject.
						StartBase(enemyObject);
						
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return true;
				}
			}
		}
	}
	
	private void ShowStandIn(Vector3 position, Quaternion rotation)
	{
		// Overwrites the prefab reference with the new instance, so SwapStandIn destroys the
		// instance.
		standInObject = (GameObject) Instantiate(standInObject, position, rotation);	
		standInActive = true;
	}
	
	/// <summary>
	/// enemyInstantiated is set before InitBase so that OnUpdate will not spawn a second enemy.
	/// </summary>
	private void SwapStandIn()
	{
		swapObjectRotation = standInObject.transform.rotation;
		useSwapObjectRotation = true;
		
		standInObject.SetActive(false);
		Destroy(standInObject);	
		
		enemyInstantiated = true;
		InitBase();
	}
	
	/// <summary>
	/// Marks the base spawned. On the first base it clones or reuses the enemy and sets up its
	/// controller. Later bases only run OnStartBase.
	/// </summary>
	private void StartBase(GameObject enemyObject)
	{
		spawned = true;
		
		if (objectMessenger == null)
		{
			objectMessenger = ObjectMessenger.GetObjectMessenger();
		}
		
		if (enemyObject != null)
		{
			// only clone the prefab for the first base
			if (firstBase)
			{
				// The prefab is kept apart from the instance that replaces this.enemyObject;
				// DestroyEnemy uses this to avoid removing the prefab.
				enemyPrefab = enemyObject;
				
				if (!respawn)
				{
					Transform basePositionTransform = gameObject.transform;
					
					if (basePosition != null)
					{
						basePositionTransform = basePosition;
					}
					
					Quaternion instanceRotation = basePositionTransform.rotation;
					
					if (useSwapObjectRotation)
					{
						instanceRotation = swapObjectRotation;
						useSwapObjectRotation = false;
					}
					
					if (guiController != null)
					{	
						// GUIController spawns the enemy in this branch. Either way,
						// enemyController is read from the new instance below.
						this.enemyObject = guiController.SpawnObject(enemyObject, basePositionTransform.position, instanceRotation);
					}
					else
					{
						this.enemyObject = (GameObject)Instantiate(enemyObject, basePositionTransform.position, instanceRotation);
						this.enemyController = this.enemyObject.GetComponent<EnemyController>();
					}
				}
				
				// Parenting to this base makes the enemy follow it and lets GetChildByName-style
				// searches find it.
				this.enemyObject.transform.parent = gameObject.transform;
				
				enemyController = this.enemyObject.GetComponent<EnemyController>();
				
				if (enemyController == null)
				{
					Debug.Log("EnemyController not found");
				}
				else
				{		
					enemyController.ReinitObject();
					
					// set fadeIn
					enemyController.SetFadeIn(fadeIn);
					enemyController.SetHasCards(hasCards);
					enemyController.SetInvulnerable(invulnerable);
					
					// Guns are set on every start because ReinitObject comes first. They come from
					// the overrides or from the prefab's controller.
					if (overrideEnemyGuns)
					{
						enemyController.rightGun = rightGunOverride;
						enemyController.leftGun = leftGunOverride;
					}
					else
					{
						if (enemyPrefab != null)
						{
							EnemyController enemyControllerScript = enemyPrefab.GetComponent<EnemyController>();
						
							if (enemyControllerScript != null)
							{
								enemyController.rightGun = enemyControllerScript.rightGun;
								enemyController.leftGun = enemyControllerScript.leftGun;
							}
						}
					}
					
					// assign the enemy's bases
					enemyController.SetEnemyBase(this, true);
				
					// initialize the enemy after the base has been assigned
				    enemyController.InitEnemy();
				}
			}
		}
		else
		{
			Debug.Log ("EnemyBase: enemyObject not found: " + gameObject.name);
		}

		// Cleared so that later calls skip the cloning branch.
		firstBase = false;
		
		OnStartBase();
	}
	
	/// <summary>
	/// Used for bases reached by hand-off. Since firstBase is false, StartBase only marks the base
	/// spawned and calls OnStartBase.
	/// </summary>
	public void StartNextBase()
	{
		if (enemyObject != null)
		{
			enemyController = enemyObject.GetComponent<EnemyController>();
		}
		
		firstBase = false;
		StartBase(enemyObject);
	}
	
	public void ActivateObjects()
	{
		// Null entries are skipped; each other object gets an ActivateObject message.
		foreach (GameObject objectToActivate in objectsToActivate)
		{
			if (objectToActivate != null)
			{
				objectToActivate.SendMessage("ActivateObject");
			}
		}
	}
	
	public EnemyController GetEnemyController()
	{
		return enemyController;
	}
	
	public GameObject GetPlayerObject()
	{
		if (enemyController != null)
		{
			return enemyController.GetPlayerObject();
		}
		else
		{
			return null ;
		}
	}
	
	public GameObject GetEnemyModel()
	{
		if (enemyController != null)
		{
			return enemyController.enemyModel;
		}
		else
		{
			return null ;
		}
	}
	
	public virtual bool ShouldDraw()
	{
		return false;
	}
	
	

	public bool IsEnemy()
	{
		if (enemyController != null)
		{
			return enemyController.IsEnemy();
		}
		else
		{
			return false;
		}
	}
	
	public bool IsInnocent()
	{
		if (enemyController != null)
		{
			return enemyController.IsInnocent();
		}
		else
		{
			return false;
		}
	}

	public bool IsEnemyDead()
	{
		if (enemyController != null)
		{
			return enemyController.IsDead();
		}
		else
		{
			// With no controller, the enemy counts as dead.
			return true;
		}
	}
	
	public bool IsEnemyAtMovementTarget()
	{
		if (enemyController != null)
		{
			return enemyController.IsAtMovementTarget();
		}
		else
		{
			return false;
		}
	}
	
	public bool DidEnemyReachMovementTarget()
	{
		if (enemyController != null)
		{
			return enemyController.DidReachMovementTarget();
		}
		else
		{
			return false;
		}
	}
	
	public float GetEnemyDistanceToTarget()
	{
		if (enemyController != null)
		{
			return enemyController.GetDistanceToTarget();
		}
		else
		{
			return 0.0f;
		}
	}
	
	public void SetEnemyTurnToTarget(bool turnToTarget)
	{
		if (enemyController != null)
		{
			enemyController.setTurnToTarget(turnToTarget);
		}
	}
	
	public void SetEnemyTurnToTargetOnIdle(bool turnToTargetOnIdle)
	{
		if (enemyController != null)
		{
			enemyController.SetTurnToTargetOnIdle(turnToTargetOnIdle);
		}
	}
	
	public void EnemyTurnToTarget(Transform target)
	{	
		if (enemyController != null)
		{
			enemyController.TurnToTarget(target);
		}
	}
	
	public void EnemyTurnToTarget(Transform target, bool reverse)
	{	
		if (enemyController != null)
		{
			enemyController.TurnToTarget(target, reverse);
		}
	}
	
	public void EnemyTurnToAngle(float targetAngle)
	{
		if (enemyController != null)
		{
			enemyController.TurnToAngle(targetAngle);
		}
	}
	
	public void SetEnemyFastTurn(bool fastTurn)
	{
		if (enemyController != null)
		{
			enemyController.SetFastTurn(fastTurn);
		}
	}
	
	public bool IsEnemyTurning()
	{
		if (enemyController != null)
		{
			return enemyController.IsTurning();
		}
		else
		{
			return false;
		}
	}
	
	public bool IsEnemyStopped()
	{
		if (enemyController != null)
		{
			return enemyController.IsMovementStopped();
		}
		else
		{
			// With no controller, the enemy counts as stopped.
			return true;
		}
	}
	
	public float GetEnemyAngleToTarget(Transform target, bool reverse)
	{
		if (enemyController != null)
		{
			return enemyController.GetAngleToTarget(target, reverse);
		}
		else
		{
			return 0.0f;
		}
	}
	
	public void ActivateObject()
	{
		ActivateEnemy();
	}
	
	/// <summary>
	/// If nothing is spawned yet and a target exists, it spawns now and calls Activate 0.3 s later.
	/// Otherwise it activates the current controller, if there is one.
	/// </summary>
	public void ActivateEnemy()
	{
		if (!enemyInstantiated && target != null)
		{	
			enemyInstantiated = true;
			InitBase();
			StartCoroutine(ActivateEnemyDelayed(0.3f));
		}
		else if (enemyController != null)
		{	
			enemyController.Activate();
		}
	}
	
	IEnumerator ActivateEnemyDelayed(float delay) 
	{
		// wait some additional seconds before continuing script
		yield return new WaitForSeconds(delay);	
		
		if (enemyController != null)
		{	
			enemyController.Activate();
		}
	}
	
	public void DeactivateObject()
	{
		DeactivateEnemy();
	}
	
	public void DeactivateEnemy()
	{
		if (enemyController != null)
		{	
			enemyController.Deactivate();
		}
	}
	
	public void EnemyMoveTrack(float moveSpeed)
	{
		if (enemyController != null)
		{
			enemyController.MoveTrack(moveSpeed);
		}
	}
	
	public void EnemyMoveToTarget(Transform moveTarget, float moveSpeed)
	{
		if (enemyController != null)
		{
			enemyController.MoveToTarget(moveTarget, moveSpeed);
		}
	}
	
	public void EnemyChargeToTarget(Transform target, float moveSpeed)
	{
		if (enemyController != null)
		{
			enemyController.ChargeToTarget(target, moveSpeed);
		}
	}
	
	public void EnemyStartMeleeAttack()
	{
		if (enemyController != null)
		{
			enemyController.StartMeleeAttack();
		}
	}
	
	public void EnemyStopMeleeAttack()
	{
		if (enemyController != null)
		{
			enemyController.StopMeleeAttack();
		}
	}
	
	public void EnemyStopMovement()
	{
		if (enemyController != null)
		{
			enemyController.StopMovement();
		}
	}
	
	public void EnemyDrawAndShoot()
	{
		if (enemyController != null)
		{
			enemyController.DrawAndShoot();
		}
	}
	
	public void EnemyStrafeLeftToTarget(Transform strafeTarget)
	{
		if (enemyController != null)
		{
			enemyController.StrafeLeftToTarget(strafeTarget);
		}
	}
	
	public void EnemyStrafeRightToTarget(Transform strafeTarget)
	{	
		if (enemyController != null)
		{
			enemyController.StrafeRightToTarget(strafeTarget);
		}
	}
	
	public void EnemyTrackStrafeLeft(Transform strafeTarget)
	{
		if (enemyController != null)
		{	
			enemyController.TrackStrafeLeft(strafeTarget);
		}
	}
	
	public void EnemyTrackStrafeRight(Transform strafeTarget)
	{	
		if (enemyController != null)
		{
			enemyController.TrackStrafeRight(strafeTarget);
		}
	}
	
	public void EnemyStrafeToWalkBack(float walkBackSpeed)
	{
		if (enemyController != null)
		{
			enemyController.StrafeToWalkBack(walkBackSpeed);
		}
	}
	
	public bool IsEnemyStrafing()
	{
		if (enemyController != null)
		{
			return enemyController.IsStrafing();
		}
		else
		{
			return false;
		}
	}
	
	public void EnemySetAutoTarget(bool autoTarget)
	{
		if (enemyController != null)
		{
			enemyController.SetAutoTarget(autoTarget);
		}
	}
	
	public void EnemySetTurnToTargetOnIdle(bool turnToTarget)
	{	
		if (enemyController != null)
		{
			enemyController.SetTurnToTargetOnIdle(turnToTarget);
		}
	}
	
	public void EnemyTrackTarget(Transform targetToTrack)
	{
		if (enemyController != null)
		{
			enemyController.TrackTarget(targetToTrack);
		}
	}
	
	public void EnemyRotateAim(float xRotation, float yRotation)
	{	
		if (enemyController != null)
		{
			enemyController.RotateAim(xRotation, yRotation);
		}
	}
	
	public void EnemyShoot()
	{	
		if (enemyController != null)
		{
			enemyController.ShootOnce();
		}
	}
	
	public void EnemyThrowCard()
	{
		if (enemyController != null)
		{
			enemyController.ThrowCard();
		}
	}
	
	public void EnemyHit(float damage)
	{
		if (enemyController != null)
		{
			enemyController.WasHit(damage, false);
		}
	}
	
	public void EnemyDead()
	{	
		if (enemyController != null)
		{
			enemyController.Die(false);
		}
	}
	
	/// <summary>
	/// Searches gameObject and its descendants and returns the first Transform whose name matches,
	/// or null if none does.
	/// </summary>
	public Transform GetChildByName(GameObject gameObject, string name)
	{
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		
		foreach (Transform transform in transforms)
		{
			if (transform.name == name)
			{
				return transform;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// previousBase is only checked for null. If a next base exists, the enemy and prefab are
	/// handed to it. Only without one does destroyOnComplete remove the enemy. Holstering is
	/// skipped when destroyOnComplete is set.
	/// </summary>
	public void OnBaseComplete(EnemyBase previousBase)
	{
		if (!destroyOnComplete)
		{
			if (holsterGunOnComplete)
			{
				if (enemyController != null)
				{
					enemyController.HolsterGun();
				}
			}
		}
		
		// check if theres another base
		if (previousBase != null && nextEnemyBase != null)
		{
			nextEnemyBase.SetEnemyPrefab(enemyPrefab);
			
			if (enemyController != null)
			{
				enemyController.SetEnemyBase(nextEnemyBase, false);
			}
		}
		else if (destroyOnComplete)
		{
			DestroyEnemy();
		}
	}
	
	public GameObject GetEnemyPrefab()
	{	
		return enemyPrefab;
	}
	
	public void SetEnemyPrefab(GameObject enemyPrefab)
	{
		this.enemyPrefab = enemyPrefab;
	}

	/// <summary>
	/// Only removes an instance that differs from the prefab. With a GUIController the instance is
	/// recycled rather than destroyed. enemyObject is cleared in both cases.
	/// </summary>
	public void DestroyEnemy()
	{
		if (enemyObject != null && enemyPrefab != null && enemyObject != enemyPrefab)
		{
			if (guiController != null)
			{	
				guiController.RecycleObject(enemyPrefab, enemyObject);
				enemyController = null;
			}
			else
			{	
				Destroy(enemyObject);
			}
			
			enemyObject = null;
		}
	}
	
	public virtual void OnInit()
	{	
	}
	
	public virtual void OnInitBase()
	{
	}
	
	/// <summary>
	/// Hides the base position marker. An instantiate distance of 0 or less falls back to
	/// activateTargetDistance; for example, 0 becomes 10.
	/// </summary>
	public virtual void OnStart()
	{
		if (basePosition != null && basePosition.renderer != null)
		{
			basePosition.renderer.enabled = false;
		}
		
		if (instantiateEnemyDistance <= 0.0f)
		{
			instantiateEnemyDistance = activateTargetDistance;
		}
	}
	
	/// <summary>
	/// OnInit runs before the enemy is set up and OnInitBase after it.
	/// </summary>
	public void InitBase()
	{
		OnInit();
		StartBase(enemyObject);
		OnInitBase();
	}
	
	public void InitNextBase(GameObject enemyObject)
	{
		this.enemyObject = enemyObject;
		
		OnInit();
		StartNextBase();
		OnInitBase();
	}
	
	/// <summary>
	/// Runs only while no enemy has been spawned and this is still the first base.
	/// </summary>
	public virtual void OnUpdate()
	{
		if (!enemyInstantiated && firstBase)
		{
			// stand in active
			if (standInActive)
			{
				float enemyToTargetDistance = Vector3.Distance(transform.position, target.position);
				
				if (enemyToTargetDistance <= standInSwapDistance)
				{
					SwapStandIn();
				}
				else if (target != null)
				{
					standInObject.transform.LookAt(target);
				}
			}
			else if (target != null)
			{
				float enemyToTargetDistance = Vector3.Distance(transform.position, target.position);
				
				if (shouldActivateEnemy && enemyToTargetDistance <= instantiateEnemyDistance && (Time.time - startTime) >= startDelay)
				{
					if (PlayerHealthAboveMinimum())
					{
						if (standInObject != null && enemyToTargetDistance > standInSwapDistance)
						{
							ShowStandIn(transform.position, transform.rotation);
						}
						else
						{
							enemyInstantiated = true;
							InitBase();
						}
					}
					else
					{
						shouldActivateEnemy = false;
					}
				}
			}
			else if (shouldActivateEnemy && (Time.time - startTime) >= startDelay)
			{
				enemyInstantiated = true;
				InitBase();
			}
		}
	}
	
	public virtual void OnStartBase()
	{
	}
	
	public virtual void OnEnemyStart()
	{
	}
	
	public virtual void OnEnemyStop()
	{
	}
	
	/// <summary>
	/// Flags the base for Respawn and tells the ObjectMessenger the enemy died.
	/// </summary>
	public virtual void OnEnemyDied()
	{
		respawn = true;
		spawned = false;
		
		if (objectMessenger != null)
		{
			objectMessenger.OnObjectMessage(gameObject, MSG_ENEMY_DIED, string.Empty);
		}
	}

	public virtual void OnActivate()
	{
		// The reference time that OnActiveUpdate measures the card delay and the timeout against.
		baseActivationTime = Time.time;
		
		ActivateObjects();
	}
	
	/// <summary>
	/// Example: throwCardDelay 1 and baseTimeout 5. The card is thrown at 1 s. From 5 s on, each
	/// call runs OnBaseComplete, because nothing here resets baseActivationTime.
	/// </summary>
	public virtual void OnActiveUpdate()
	{	
		float activeTime = Time.time - baseActivationTime;
		
		// check for throw card
		if (throwCard && activeTime >= throwCardDelay)
		{
			if (enemyController != null)
			{
				// Cleared so the card is thrown only once.
				throwCard = false;
				enemyController.ThrowCard();
			}
		}
		
		// check for timeout
		if (baseTimeout > 0.0f && activeTime >= baseTimeout)
		{
			OnBaseComplete(this);
		}
	}
	
	public virtual void OnActiveFixedUpdate()
	{
	}
	
	public virtual void OnMovementStarted()
	{
	}
	
	public virtual void OnDrawAndShoot()
	{
	}

	public virtual void OnDeactivate()
	{
		if (destroyOnDeactivate)
		{
			DestroyEnemy();
		}
	}
	
	public virtual bool TurnEnemyToTarget()
	{
		return true;
	}
	
	public virtual bool TurnBeforeActivation()
	{
		return turnBeforeActivation;
	}
	
	/// <summary>
	/// Caches PlayerHealth from the MainCamera-tagged object. If none is found, health counts as
	/// above the minimum. Example: minimum 25, health 20 returns false.
	/// </summary>
	public bool PlayerHealthAboveMinimum()
	{
		if (playerHealth == null)
		{
			GameObject gameObject = GameObject.FindGameObjectWithTag("MainCamera");
			
			if (gameObject != null)
			{
				playerHealth = gameObject.GetComponent<PlayerHealth>();
			}
		}
		
		if (playerHealth != null)
		{
			if (playerHealth.GetHealthPercentage() < minPlayerHealthPercent)
			{
				return false;
			}
		}
		else
		{
			Debug.Log("EnemyBase: playerHealth not found");
		}
		
		return true;
	}
}
