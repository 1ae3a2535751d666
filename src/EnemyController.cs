using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class EnemyController : MonoBehaviour {
	private const int MOVEMENT_STATE_IDLE = 0;
	private const int MOVEMENT_STATE_MOVE = 1;
	private const int MOVEMENT_STATE_MOVE_TRACK = 2;
	private const int MOVEMENT_STATE_STRAFE_RIGHT = 3;
	private const int MOVEMENT_STATE_STRAFE_LEFT = 4;
	private const int MOVEMENT_STATE_TURNING = 5;
	private const int MOVEMENT_STATE_TURNING_TO_ANGLE = 6;
	private const int MOVEMENT_STATE_TRACK_STRAFE_RIGHT = 7;
	private const int MOVEMENT_STATE_TRACK_STRAFE_LEFT = 8;
	private const int MOVEMENT_STATE_STRAFE_TO_WALK_BACK = 9;
	private const int MOVEMENT_STATE_CHARGE = 10;
	private const int MOVEMENT_STATE_MELEE_ATTACK = 11;

	public enum EnemyType {
		enemy,
		bystander,
		random,
		multiplayer
	}
	
	public enum IdleType {
		standard,
		leaning,
		sad,
		clapping,
		victory,
		dancing,
		laughing
	}

	private const float DOWN_ARROW_MOVE_DISTANCE = 0.5f;
	private const float DOWN_ARROW_SPEED = 2.0f;

	private const float TEXTURE_BLEND_SMOOTHER = 1.0f;

	private const float POINTS_TEXT_CLOSE_SCALE = 0.1f;
	private const float POINTS_TEXT_FAR_SCALE = 0.55f;

	private const float MIN_TARGET_STOP_DISTANCE_PERCENTAGE = 0.1f;
	private const float MIN_MIN_TARGET_STOP_DISTANCE = 2.0f;

	private const float CARD_THROW_TIME = 0.1f;
	private const float THROW_CARD_DELAY = 1.0f;
	
	public GameObject enemyModel = null;
	public GameObject bloodSplatterEffect = null;
	public GameObject deathEffect = null;
	public GameObject bonusOrb = null;
	public GameObject rightGun = null;
	public GameObject leftGun = null;
	public GameObject cardObject = null;
	public Transform cardTextPrefab = null;
	public Transform downArrowIndicator = null;

	public int numberOfOrbs = 1;
	public float deathEffectDelay = 1.0f;

	private GunInfo rightGunInfo = null;
	private GunInfo leftGunInfo = null;

	public float shootInterval = 1.0f;
	public int gunCapacity = 6;
	public float minRandShootDelay;
	public float maxRandShootDelay = 1.0f;
	public float hitShootDelay = 0.5f;
	public float reloadDelay = 2.0f;
	public float shootOffset = 1.0f;
	public float aimError = 0.3f;
	public float hitAimError = 0.3f;
	public float shotRange = 100.0f;

	public float quickShotTime = 2.0f;
	public float slowShotTime = 5.0f;

	public int quickShotPoints = 200;
	public int standardShotPoints = 100;
	public int slowShotPoints = 50;
	public int headShotBonus = 50;

	public bool playHitSounds = false;
	public bool playActivateSounds = true;
	public bool alwaysEnemy = false;
	public bool changeTexturesOnDraw = false;

	public float throwCardChance = 0.1f;
	public float preActivateSoundDelay = 2.0f;

	public IdleType idleType = IdleType.standard;
	public float health = 1.0f;
	public float headDamageMultiplier = 2.0f;
	public float baseDamage = 1.0f;

	public GameObject textureObject = null;

	public AudioClip[] hitSounds = null;
	public AudioClip dieSound = null;
	public AudioClip gunshotSound = null;
	public AudioClip deathEffectSound = null;
	public AudioClip preActivateSound = null;
	public AudioClip activateSound = null;
	public AudioClip meleeAttackSound = null;

	private Transform target = null;
	private Transform cardTarget = null;
	private float fastTurnRotateAmount = 400.0f;
	private Transform trackTarget = null;
	public Transform pointsTextPrefab = null;
	private EnemyController.EnemyType enemyType = EnemyController.EnemyType.enemy;
	private bool enemyTypeSet = false;
	
	public bool autoInitialize = false;
	
	private EnemyBase enemyBase = null;

	private CharacterAnimationScript characterAnimation = null;
	private Transform rightGunAimPoint = null;
	private Transform rightGunAimPos = null;
	private Transform leftGunAimPoint = null;
	private Transform leftGunAimPos = null;

	private Transform downArrowInstance = null;
	private float downArrowYPos = 0.0f;
	private Vector3 downArrowInitialPos = new Vector3(0.0f, 0.0f, 0.0f);
	private bool downArrowMoveDown = true;
	private float downArrowYTarget = 0.0f;
	private Vector3 downArrowTarget = new Vector3(0.0f, 0.0f, 0.0f);
	private float downArrowMoveTime = 0.0f;

	private bool fadeIn = false;

	private bool hasCards = false;

	private bool invulnerable = false;

	private float activateDelay = 0.0f;
	private float moveDelay = 0.0f;
	private float timeUntilMove = 0.0f;

	private float activateTargetDistance = 10.0f;
	private float drawGunDistance = 10.0f;
	private float deactivateTargetDistance = 15.0f;
	private float movementTargetTriggerDistance = 0.3f;
	private float minTurnToTargetDistance = 1.0f;

	private float turnToAngle = 0.0f;

	private float hitDelay = 0.0f;
	private float hitError = 0.0f;
	private float currentReloadDelay = 0.0f;
	private int bulletsLeft = 0;
	private int shotCount = 0;
	private RaycastHit hit;
	private Transform gunSmoke = null;
	private ParticleEmitter gunSmokeEmitter = null;
	private Transform muzzleFlash = null;
	private Transform leftGunSmoke = null;
	private ParticleEmitter leftGunSmokeEmitter = null;
	private Transform leftMuzzleFlash = null;
	private float leftGunDelay = 0.5f;

	private float fadeInAlpha = 0.0f;

	private GameObject projectileBase = null;
	private GameObject projectileTarget = null;
	private float distanceToTarget = 0.0f;
	private float distanceToMovementTarget = 0.0f;
	private bool controllerStarted = false;
	private bool movementStarted = false;
	private bool activateStarted = false;
	private bool activated = false;
	private bool shooting = false;
	private bool isDead = false;
	private bool innocent = true;
	private bool turnBeforeActivation = true;
	private bool drawGunOnActivate = false;
	private bool reachedMovementTarget = false;
	private bool minTargetDistanceSet = false;
	private float minTargetDistance = 0.0f;
	private bool turnToTarget = true;
	private bool turnToTargetOnIdle = true;
	private bool controllerStopped = false;
	private bool stopShooting = false;
	private bool autoTarget = true;
	private bool cardThrown = false;

	private Transform pointsText = null;
	private Transform oldPointsText = null;
	private TextMesh pointsTextMesh = null;
	private float pointsTextAlpha = 0.0f;
	private float pointsTextYPos = 0.0f;
	private Vector3 pointsTextScale = new Vector3(0.0f, 0.0f, 0.0f);
	private Transform pointsTextPos = null;
	private GameObject scoreText = null;
	private GameObject gui = null;
	private CardController cardController = null;
	private GUIController guiController = null;

	private Transform rightGunPos = null;
	private Transform rightGunHolsterPos = null;
	private GameObject rightGunObject = null;
	private Transform leftGunPos = null;
	private GameObject leftGunObject = null;

	private float bonusOrbDelay = 0.5f;

	private float shootIntervalModifier = 1.0f;
	private float reloadTimeModifier = 1.0f;

	private float minTargetStopDistance = 0.0f;
	private bool hitMinStopDistance = false;
	private Transform currentMovementTarget = null;
	private Transform currentTurnTarget = null;
	private bool reverseTurn = false;
	private int movementState = MOVEMENT_STATE_IDLE;
	private float strafeSpeed = 0.0f;
	private float lastStrafeSpeed = 0.0f;
	private float moveTargetSpeed = 0.0f;
	private float movementSpeed = 0.0f;
	private float lastMovementSpeed = 0.0f;

	private float drawTime = 0.0f;

	private bool blendingTextures = false;
	private float textureBlendStartTime = 0.0f;

	private GameObject playerObject = null;

	private GameObject initRightGun = null;
	private GameObject initLeftGun = null;

	private int initNumberOfOrbs = 1;
	private float initDeathEffectDelay = 1.0f;

	private Vector3 modelStartPos = new Vector3();
	private Quaternion modelStartRotation = new Quaternion();

	private Vector3 startPos = new Vector3();
	private Quaternion startRotation = new Quaternion();

	private bool isShooting = false;
	private bool sendDeathMessage = false;

	private float initHealth = 1.0f;
	
	void Awake() {
		initNumberOfOrbs = numberOfOrbs;
		initDeathEffectDelay = deathEffectDelay;
		initRightGun = rightGun;
		initLeftGun = leftGun;
		initHealth = health;
		if (enemyModel != null) {
			modelStartPos = enemyModel.transform.localPosition;
			modelStartRotation = enemyModel.transform.localRotation;
		}
		startPos = transform.localPosition;
		startRotation = transform.localRotation;
	}

	void Start () {
		if (autoInitialize) {
			InitEnemy();
		}

		playerObject = GameObject.FindGameObjectWithTag("MainCamera");
		scoreText = GameObject.FindGameObjectWithTag("ScoreText");
		gui = GameObject.FindGameObjectWithTag("GUI");

		if (gui != null) {
			cardController = gui.GetComponent<CardController>();
			guiController = gui.GetComponent<GUIController>();
		}
	}
	
	public void ResetModelPositionAndRotation() {
		if (characterAnimation != null) {
			characterAnimation.ResetPositionAndRotation();
		}
	}
	
	public void ReinitObject() {
		// Reset the enemy's model
		if (enemyModel != null) {
			enemyModel.SetActive(true);
		}
		health = initHealth;
		rightGunInfo = null;
		leftGunInfo = null;

		fastTurnRotateAmount = 400.0f;
		target = null;
		cardTarget = null;
		trackTarget = null;
		enemyType = EnemyType.enemy;
		enemyTypeSet = false;

		enemyBase = null;

		if (enemyModel != null) {
			enemyModel.transform.localPosition = new Vector3(modelStartPos.x, modelStartPos.y, modelStartPos.z);
			enemyModel.transform.localRotation = new Quaternion(modelStartRotation.x, modelStartRotation.y, modelStartRotation.z, modelStartRotation.w);
		}
		
		startPos = new Vector3(startPos.x, startPos.y, startPos.z);
		startRotation = new Quaternion(startRotation.x, startRotation.y, startRotation.z, startRotation.w);
		
		if (characterAnimation != null) {
			characterAnimation.ReinitObject();
			characterAnimation.SetStandardIdle();
		}
		
		characterAnimation = null;
		rightGunAimPoint = null;
		rightGunAimPos = null;
		leftGunAimPoint = null;
		leftGunAimPos = null;

		ShowDownArrow(false);
		downArrowInstance = null;
		downArrowYPos = 0.0f;
		downArrowInitialPos = new Vector3(0.0f, 0.0f, 0.0f);
		downArrowYTarget = 0.0f;
		downArrowTarget = new Vector3(0.0f, 0.0f, 0.0f);

		currentMovementTarget = null;
		currentTurnTarget = null;

		if (rightGunObject != null) {
			Destroy(rightGunObject);
		}
		rightGunObject = null;
		if (leftGunObject != null) {
			Destroy(leftGunObject);
		}
		leftGunObject = null;

		pointsTextPos = null;
		pointsText = null;
		oldPointsText = null;
		pointsTextMesh = null;
		pointsTextAlpha = 0.0f;
		pointsTextYPos = 0.0f;
		pointsTextScale = new Vector3(0.0f, 0.0f, 0.0f);

		hitError = 0.0f;
		gunSmoke = null;
		gunSmokeEmitter = null;
		muzzleFlash = null;
		leftGunSmoke = null;
		leftGunSmokeEmitter = null;
		leftMuzzleFlash = null;

		projectileBase = null;
		projectileTarget = null;

		fadeIn = false;
		hasCards = false;
		
		invulnerable = false;

		activateDelay = 0.0f;
		moveDelay = 0.0f;
		timeUntilMove = 0.0f;

		activateTargetDistance = 10.0f;
		drawGunDistance = 10.0f;
		deactivateTargetDistance = 15.0f;
		movementTargetTriggerDistance = 0.3f;
		minTurnToTargetDistance = 1.0f;
		turnToAngle = 0.0f;

		hitDelay = 0.0f;
		currentReloadDelay = 0.0f;
		bulletsLeft = 0;
		shotCount = 0;
		fadeInAlpha = 0.0f;

		controllerStarted = false;
		movementStarted = false;
		activateStarted = false;
		activated = false;
		shooting = false;

		innocent = true;
		turnBeforeActivation = true;
		drawGunOnActivate = false;

		reachedMovementTarget = false;
		minTargetDistanceSet = false;
		minTargetDistance = 0.0f;
		turnToTarget = true;
		turnToTargetOnIdle = true;
		controllerStopped = false;
		stopShooting = false;

		autoTarget = true;
		cardThrown = false;

		minTargetStopDistance = 0.0f;
		hitMinStopDistance = false;
		reverseTurn = false;
		movementState = MOVEMENT_STATE_IDLE;
		strafeSpeed = 0.0f;
		lastStrafeSpeed = 0.0f;
		moveTargetSpeed = 0.0f;
		movementSpeed = 0.0f;
		lastMovementSpeed = 0.0f;

		drawTime = 0.0f;

		shootIntervalModifier = 1.0f;
		reloadTimeModifier = 1.0f;
		leftGunDelay = 0.5f;

		blendingTextures = false;

		numberOfOrbs = initNumberOfOrbs;
		deathEffectDelay = initDeathEffectDelay;
	}

	public void InitEnemy() {
		leftGunDelay = shootInterval / 2.0f;
		if (enemyModel != null) {
			rightGunPos = getChildByTag(enemyModel, "RightGunPos");
			if (rightGunPos == null) {
				Debug.Log("RightGunPos not found");
			}
			leftGunPos = getChildByTag(enemyModel, "LeftGunPos");
			if (leftGunPos == null) {
				Debug.Log("LeftGunPos not found");
			}
		}

		isDead = false;
		bulletsLeft = gunCapacity;

		if (changeTexturesOnDraw) {
			SetTextureBlend(0.0f);
		}

		characterAnimation = enemyModel.GetComponent<CharacterAnimationScript>();

		if (characterAnimation != null) {
			characterAnimation.InitCharacterAnimation();
			switch (idleType) {
				case IdleType.standard:
					characterAnimation.SetStandardIdle();
					break;
				case IdleType.sad:
					characterAnimation.SetSadIdle();
					break;
				case IdleType.clapping:
					characterAnimation.SetClapIdle();
					break;
				case IdleType.victory:
					characterAnimation.SetVictoryIdle();
					break;
				case IdleType.leaning:
					characterAnimation.SetLeaningIdle();
					break;
				case IdleType.dancing:
					characterAnimation.SetDancingIdle();
					break;
				case IdleType.laughing:
					characterAnimation.SetLaughingIdle();
					break;
			}
		}

		if (rightGun != null && rightGunPos != null) {
			rightGunInfo = rightGun.GetComponent<GunInfo>();
			Transform gunPos = rightGunPos;
			if (rightGunInfo == null) {
				Debug.Log("RightGunInfo not found");
			} else {
				shootIntervalModifier = rightGunInfo.shootIntervalModifier;
				reloadTimeModifier = rightGunInfo.reloadTimeModifier;
				if (characterAnimation != null && rightGunInfo.gunType == GunInfo.GunType.Holster) {
					if (characterAnimation.ActivateRightGunBelt()) {
						rightGunHolsterPos = getChildByTag(enemyModel, "RightGunHolsterPos");
						if (rightGunHolsterPos != null) {
							gunPos = rightGunHolsterPos;
						} else {
							Debug.Log("RightGunPos not found");
						}
					}
				}
			}
			rightGunObject = (GameObject)Instantiate(rightGun, gunPos.position, gunPos.rotation);
			rightGunObject.transform.parent = gunPos.transform;
			SetObjectLayer(rightGunObject, gunPos.gameObject.layer);
			
			gunSmoke = getChildByTag(rightGunObject, "GunSmoke");
			if (gunSmoke != null) {
				gunSmokeEmitter = gunSmoke.GetComponent<ParticleEmitter>();
			} else {
				Debug.Log("Gunsmoke not found");
			}
			
			muzzleFlash = getChildByTag(rightGunObject, "MuzzleFlash");
			if (muzzleFlash != null) {
				muzzleFlash.gameObject.SetActive(false);
			} else {
				Debug.Log("Muzzle Flash not found");
			}
		}
		
		if (leftGun != null && leftGunPos != null) {
			leftGunInfo = leftGun.GetComponent<GunInfo>();
			if (leftGunInfo == null) {
				Debug.Log("LeftGunInfo not found");
			}
			leftGunObject = (GameObject)Instantiate(leftGun, leftGunPos.position, leftGunPos.rotation);
			leftGunObject.transform.parent = leftGunPos.transform;
			SetObjectLayer(leftGunObject, leftGunPos.gameObject.layer);

			leftGunSmoke = getChildByTag(leftGunObject, "GunSmoke");
			if (leftGunSmoke != null) {
				leftGunSmokeEmitter = leftGunSmoke.GetComponent<ParticleEmitter>();
			} else {
				Debug.Log("Left Gunsmoke not found");
			}

			leftMuzzleFlash = getChildByTag(leftGunObject, "MuzzleFlash");
			if (leftMuzzleFlash != null) {
				leftMuzzleFlash.gameObject.SetActive(false);
			} else {
				Debug.Log("Left Muzzle Flash not found");
			}
		}
		
		if (characterAnimation != null) {
			characterAnimation.SetRightGunInfo(rightGunInfo);
			characterAnimation.SetLeftGunInfo(leftGunInfo);
			
			rightGunAimPoint = characterAnimation.GetRightGunAimPoint();
			rightGunAimPos = characterAnimation.GetRightGunAimPos();
			leftGunAimPoint = characterAnimation.GetLeftGunAimPoint();
			leftGunAimPos = characterAnimation.GetLeftGunAimPos();
			
			if (rightGunInfo != null && rightGunInfo.gunType == GunInfo.GunType.Holster) {
				characterAnimation.ActivateRightGunBelt();
			}
		}
		
		if (fadeIn) {
			enemyModel.SetActive(false);
		}
		
		OnInit();
	}

	public void SetTextureBlend(float blend) {
		if (textureObject != null) {
			textureObject.renderer.material.SetFloat("_Blend", blend);
		}
	}

	public void StartTextureChange() {
		textureBlendStartTime = Time.time;
		blendingTextures = true;
	}

	public void SetFadeIn(bool fadeIn) {
		this.fadeIn = fadeIn;
	}

	public void SetHasCards(bool hasCards) {
		this.hasCards = hasCards;
	}

	public void SetInvulnerable(bool invulnerable) {
		this.invulnerable = invulnerable;
	}

	public void SetEnemyBase(EnemyBase enemyBase, bool firstBase) {
		this.enemyBase = enemyBase;
		if (enemyBase != null) {
			target = enemyBase.target;
			cardTarget = enemyBase.cardTarget;
			activateDelay = enemyBase.activateDelay;
			moveDelay = enemyBase.moveDelay;
			timeUntilMove = moveDelay;
			movementStarted = false;
			activateTargetDistance = enemyBase.activateTargetDistance;
			deactivateTargetDistance = enemyBase.deactivateTargetDistance;
			drawGunDistance = enemyBase.drawGunDistance;
			turnToTarget = enemyBase.TurnEnemyToTarget();
			turnBeforeActivation = enemyBase.TurnBeforeActivation();
			drawGunOnActivate = enemyBase.drawGunOnActivate;
			playActivateSounds = enemyBase.playActivateSounds;
			activateStarted = false;
			activated = false;
			projectileBase = enemyBase.projectileBase;
			projectileTarget = enemyBase.projectileTarget;
			
			if (!enemyTypeSet) {
				enemyType = enemyBase.enemyType;
				enemyTypeSet = true;
				if (enemyType == EnemyType.random) {
					int rand = UnityEngine.Random.Range(0, 2);
					if (rand == 1) {
						enemyType = EnemyType.bystander;
					} else {
						enemyType = EnemyType.enemy;
					}
				}
			}
			
			if (!firstBase) {			
				enemyBase.InitNextBase(gameObject);
			}
		}
		
		StartController();
	}
	
	private void StartController() {
		if (enemyModel != null && !controllerStarted) {
			controllerStarted = true;
			pointsTextPos = getChildByTag(enemyModel, "PointsText");
			controllerStopped = false;
			activateStarted = false;
			activated = false;
		}
		
		OnStart();
	}
	
	private void StopController() {
		OnStop();
		controllerStarted = false;
		movementStarted = false;
		controllerStopped = true;
		enemyModel = null;
		activated = false;
		activateStarted = false;
	}

	void Update () {
		if (sendDeathMessage && !isShooting) {
			sendDeathMessage = false;
			if (enemyBase != null) {
				// Tell enemy base that this enemy died
				enemyBase.OnEnemyDied();
			}
		}
		
		if (blendingTextures) {
			float t = Mathf.Lerp(0.0f, 1.0f, (Time.time - textureBlendStartTime) * TEXTURE_BLEND_SMOOTHER);
			SetTextureBlend(t);
			if (t >= 1.0f) {
				blendingTextures = false;
			}
		}
		
		if (controllerStarted && !controllerStopped && enemyModel != null && !isDead && characterAnimation != null && target != null) {
			distanceToTarget = Vector3.Distance(enemyModel.transform.position, target.position);

			bool gunDrawn = characterAnimation.isGunDrawn();

			if (!gunDrawn && activated) {
				if (distanceToTarget <= drawGunDistance || ShouldDraw()) {
					if (enemyType == EnemyType.enemy || enemyType == EnemyType.multiplayer) {
						DrawAndShoot();
					}
				}
			}

			if (gunDrawn) {
				if (trackTarget) {
					characterAnimation.AimAtTarget(trackTarget);
				} else if (autoTarget && target != null) {
					characterAnimation.AimAtTarget(target);
				}
			}

			if (activated) {
				if (characterAnimation.IsMeleeAttackStarted()) {
					characterAnimation.SetMeleeAttackStarted(false);
					MeleeAttack();
				}
				OnActiveUpdate();
				if (timeUntilMove > 0.0f) {
					timeUntilMove -= Time.deltaTime;
				} else {
					// Movement
					if (!movementStarted) {
						movementStarted = true;
						OnMovementStarted();
					}

					OnMovement();
				}
			}

			if (distanceToTarget <= activateTargetDistance && !activateStarted) {
				Activate();
			} else if (distanceToTarget > deactivateTargetDistance && activated) {
				Deactivate();
			}
		}

		// Down arrow indicator update
		if (downArrowInstance != null) {
			downArrowMoveTime += Time.deltaTime;

			if (!downArrowMoveDown) {
				if (downArrowInstance.transform.localPosition.y >= downArrowYPos) {
					downArrowMoveDown = true;
					downArrowMoveTime = 0.0f;
				}
			}
			if (downArrowMoveDown) {
				if (downArrowInstance.transform.localPosition.y <= downArrowYTarget) {
					downArrowMoveDown = false;
					downArrowMoveTime = 0.0f;
				}
			}

			if (downArrowMoveDown) {
				Vector3 newPos = Vector3.Lerp(downArrowInitialPos, downArrowTarget, downArrowMoveTime * DOWN_ARROW_SPEED);
				downArrowInstance.transform.localPosition = newPos;
			} else {
				Vector3 newPos = Vector3.Lerp(downArrowTarget, downArrowInitialPos, downArrowMoveTime * DOWN_ARROW_SPEED);
				downArrowInstance.transform.localPosition = newPos;
			}

			if (playerObject != null) {
				downArrowInstance.LookAt(playerObject.transform);
				downArrowInstance.Rotate(new Vector3(90.0f, 0.0f, 0.0f));
			}
		}
	}

	void FixedUpdate() {
		if (!controllerStopped && enemyModel != null && !isDead) {
			if (characterAnimation != null) {
				if (!turnToTarget && movementState == MOVEMENT_STATE_IDLE) {
					characterAnimation.SlowTurning();
				}

				if (turnToTarget && target != null && (activated || turnBeforeActivation)) {
					characterAnimation.TurnToTarget(target);
				} else if (movementState == MOVEMENT_STATE_TURNING && currentTurnTarget != null) {
					characterAnimation.TurnToTarget(currentTurnTarget, reverseTurn);
					if (characterAnimation.GetFastTurn()) {
						characterAnimation.FastTurnRotate(fastTurnRotateAmount * Time.deltaTime);
					}
				} else if (movementState == MOVEMENT_STATE_TURNING_TO_ANGLE) {
					characterAnimation.TurnToAngle(turnToAngle);
					if (characterAnimation.GetFastTurn()) {
						characterAnimation.FastTurnRotate(fastTurnRotateAmount * Time.deltaTime);
					}
				} else if (movementState == MOVEMENT_STATE_MOVE) {
					float distance = Vector3.Distance(enemyModel.transform.position, currentMovementTarget.position);
					if (distanceToMovementTarget >= minTurnToTargetDistance) {
						characterAnimation.TurnToTarget(currentMovementTarget);
					}
				}
			}

			if (activated) {
				OnActiveFixedUpdate();
			}
		}
	}
	
	public void TrackTarget(Transform targetToTrack) {
		trackTarget = targetToTrack;
	}
	
	public GameObject GetPlayerObject() {
		return playerObject;
	}
	
	public float GetDistanceToTarget() {
		return distanceToTarget;
	}

	public void setTurnToTarget(bool turnToTarget) {
		this.turnToTarget = turnToTarget;
	}

	public void SetTurnToTargetOnIdle(bool turnToTargetOnIdle) {
		this.turnToTargetOnIdle = turnToTargetOnIdle;
	}
	
	public bool IsTurning() {
		return movementState == MOVEMENT_STATE_TURNING || movementState == MOVEMENT_STATE_TURNING_TO_ANGLE;
	}
	
	private bool ShouldDraw() {
		if (activated && enemyBase != null) {
			return enemyBase.ShouldDraw();
		}
		return false;
	}

	public virtual void OnInit() {
	}
	
	public virtual void OnStart() {
		if (enemyBase != null) {
			enemyBase.OnEnemyStart();
		}
	}
	
	public virtual void OnStop() {
		if (enemyBase != null) {
			enemyBase.OnEnemyStop();
		}
	}

	public virtual void OnActivate() {
		if (preActivateSound != null && playActivateSounds) {
			StartCoroutine(PlayPreActivateSound());
		} else {
			StartActivate();
		}
	}
	
	private System.Collections.IEnumerator PlayPreActivateSound() {
		if (preActivateSound != null && playActivateSounds) {
			audio.PlayOneShot(preActivateSound, AudioListener.volume);
			yield return new WaitForSeconds(preActivateSoundDelay);
		}
		StartActivate();
	}
	
	public void StartActivate() {
		activated = true;
		if (fadeIn && enemyModel != null) {
			enemyModel.SetActive(true);
			fadeIn = false;
		}
		if (enemyBase != null) {
			enemyBase.OnActivate();
		}
		if (activateSound != null && playActivateSounds) {
			audio.PlayOneShot(activateSound, AudioListener.volume);
		}
		if (drawGunOnActivate) {
			DrawAndShoot();
		}
	}

	public virtual void OnActiveUpdate() {
		if (enemyBase != null) {
			enemyBase.OnActiveUpdate();
		}
	}

	public virtual void OnActiveFixedUpdate() {
		if (enemyBase != null) {
			enemyBase.OnActiveFixedUpdate();
		}
	}
	
	public virtual void OnMovementStarted() {
		if (enemyBase != null) {
			enemyBase.OnMovementStarted();
		}
	}
	
	public virtual void OnDrawAndShoot() {
		if (enemyBase != null) {
			enemyBase.OnDrawAndShoot();
		}
	}

	public virtual void OnDeactivate() {
		if (enemyBase != null) {
			enemyBase.OnDeactivate();
		}

		if (characterAnimation != null && characterAnimation.isGunDrawn()) {
			characterAnimation.HolsterGun();
		}
	}
	
	public bool IsDead() {
		return isDead;
	}

	public bool IsEnemy() {
		return enemyType == EnemyType.enemy;
	}

	public bool IsInnocent() {
		return innocent && !alwaysEnemy;
	}

	public void SetAutoTarget(bool autoTarget) {
		this.autoTarget = autoTarget;
	}

	public void RotateAim(float xRotation, float yRotation) {
		if (characterAnimation != null) {
			characterAnimation.RotateAim(xRotation, yRotation);
		}
	}

	public void ShowDownArrow() {
		ShowDownArrow(true);
	}
	
	public void ShowDownArrow(bool show) {
		if (downArrowIndicator != null) {
			if (show) {
				downArrowInstance = (Transform)Instantiate(downArrowIndicator, pointsTextPos.position, pointsTextPos.rotation);
				downArrowInstance.Rotate(new Vector3(90.0f, 0.0f, 0.0f));
				downArrowInstance.parent = pointsTextPos;

				downArrowYPos = downArrowInstance.transform.localPosition.y;
				downArrowInitialPos = new Vector3(downArrowInstance.transform.localPosition.x, downArrowInstance.transform.localPosition.y, downArrowInstance.transform.localPosition.z);
				downArrowYTarget = downArrowYPos - DOWN_ARROW_MOVE_DISTANCE;
				downArrowTarget = new Vector3(downArrowInstance.transform.localPosition.x, downArrowYTarget, downArrowInstance.transform.localPosition.z);
				downArrowMoveTime = 0.0f;
				downArrowMoveDown = true;
			} else {
				if (downArrowInstance != null && downArrowInstance.gameObject != null) {
					downArrowInstance.gameObject.renderer.enabled = false;
					GameObject.Destroy(downArrowInstance.gameObject);
					downArrowInstance = null;
				}
			}
		}
	}

	public void Activate() {
		if (!activateStarted) {
			activateStarted = true;
			
			// Queue up the OnActivate message after the delay, if any
			if (activateDelay > 0) {
				this.Invoke("OnActivate", activateDelay);
			} else {
				OnActivate();
			}
		}
	}
	
	public void DrawAndShoot() {		
		if (activated && characterAnimation != null && !characterAnimation.isGunDrawn()) {
			OnDrawAndShoot();
			DrawGun();
			if (!isMultiplayer()) {
				StartShooting();
			}
		}
	}
	
	public void Deactivate() {		
		if (activated) {
			activated = false;
			activateStarted = false;
			OnDeactivate();
		}
	}
	
	public void StartShooting() {
		stopShooting = false;
		this.Invoke("Shoot", calculateShootInterval());
	}

	public void StopShooting() {
		stopShooting = true;
	}

	private void Shoot() {
		if (guiController != null && guiController.IsGUIVisible() && characterAnimation != null && characterAnimation.isGunDrawn() && !stopShooting && !controllerStopped && !isDead && gameObject.activeInHierarchy) {
			isShooting = true;
			if (hasCards && UnityEngine.Random.Range(0.0f, 1.0f) <= throwCardChance) {
				cardThrown = true;
				ThrowCard();
			} else {
				ShootOnce();
			}
			
			if (!isMultiplayer() && characterAnimation.isGunDrawn() && !stopShooting && !controllerStopped && !isDead && gameObject.activeInHierarchy) {
				this.Invoke("Shoot", calculateShootInterval());
			}
		}
		isShooting = false;
	}

	public void ShootOnce() {
		shotCount++;
		StartCoroutine("fireShot", shotCount);

		if (!isMultiplayer()) {
			bulletsLeft--;
			if (bulletsLeft > 0) {
				currentReloadDelay = 0.0f;
			} else {
				currentReloadDelay = reloadDelay * reloadTimeModifier;
				bulletsLeft = gunCapacity;
			}
		}
	}

	public bool ThrowCard() {
		if (cardController != null && characterAnimation != null && cardTarget != null) {
			CardDef cardDef = cardController.BuildCardDef("A", "Diamond");
			if (cardDef != null) {
				float throwTime = CARD_THROW_TIME * Vector3.Distance(enemyModel.transform.position, cardTarget.position);
				StartCoroutine(ShowThrownCard(cardDef, cardTarget, throwTime));
				return true;
			}
		}
		return false;
	}
	
	private IEnumerator ShowThrownCard(CardDef cardDef, Transform cardTarget, float cardThrowTime) {
		characterAnimation.ThrowCard(cardDef, cardObject, cardTextPrefab, cardTarget, cardThrowTime);
		yield return new WaitForSeconds(characterAnimation.GetCardThrowInitialDelay() + cardThrowTime);
		if (cardController != null) {
			cardController.ShowEnemyCardEffect(cardDef, projectileBase, projectileTarget);
		}
	}

	public bool isMultiplayer() {
		return enemyType == EnemyType.multiplayer;
	}

	private float calculateShootInterval() {
		float randDelay = UnityEngine.Random.Range(minRandShootDelay, maxRandShootDelay);
		float interval = shootInterval * shootIntervalModifier + randDelay + hitDelay + currentReloadDelay;

		if (cardThrown) {
			interval += THROW_CARD_DELAY;
			cardThrown = false;
		}

		leftGunDelay = interval / 2.0f;
		return interval;
	}

	IEnumerator fireShot(int shotNumber) {
		hitDelay = 0.0f;
		if (rightGun != null) {
			if (muzzleFlash != null) {
				muzzleFlash.gameObject.SetActive(true);
				
				yield return new WaitForSeconds(0.1f);
			}
			characterAnimation.ShootGun();
			if (gunSmokeEmitter != null) {
				gunSmokeEmitter.emit = true;
			}
			if (gunshotSound != null) {
				audio.PlayOneShot(gunshotSound, AudioListener.volume);
			}
			if (!isMultiplayer() && rightGunAimPos != null && rightGunInfo != null) {
				for (int projectileNum = 0; projectileNum < rightGunInfo.projectiles; projectileNum++) {
					Vector3 forwardVector = rightGunAimPos.TransformDirection(Vector3.forward);
					forwardVector.x += calcAimError(aimError * rightGunInfo.aimModifier, shotNumber) + calcAimError(hitError, shotNumber);
					forwardVector.z += calcAimError(aimError * rightGunInfo.aimModifier, shotNumber) + calcAimError(hitError, shotNumber);
					if (Physics.Raycast(rightGunAimPos.position, forwardVector, out hit, rightGunInfo.range)) {
						if (hit.collider.gameObject.tag == "MainCamera" || hit.collider.gameObject.tag == "player") {
							hit.collider.gameObject.SendMessage("BodyWasHit", new DamageInfo(1.0f));
						} else if (playerObject != null) {
							playerObject.SendMessage("Missed");
						}
					} else if (playerObject != null) {
						playerObject.SendMessage("Missed");
					}
					hitError = 0.0f;
				}
			}
		}
		if (leftGun != null) {
			StartCoroutine(fireLeftGun(shotNumber));
		}

		if (rightGun != null) {
			if (muzzleFlash != null) {
				muzzleFlash.gameObject.SetActive(false);
			}
			if (leftMuzzleFlash != null) {
				leftMuzzleFlash.gameObject.SetActive(false);
			}

			yield return new WaitForSeconds(0.4f);

			if (gunSmokeEmitter != null) {
				gunSmokeEmitter.emit = false;
			}
		}
	}

	IEnumerator fireLeftGun(int shotNumber) {
		yield return new WaitForSeconds(leftGunDelay);

		if (leftMuzzleFlash != null) {
			leftMuzzleFlash.gameObject.SetActive(true);
			
			yield return new WaitForSeconds(0.1f);
		}
		characterAnimation.ShootLeftGun();
		if (leftGunSmokeEmitter != null) {
			leftGunSmokeEmitter.emit = true;
		}
		if (gunshotSound != null) {
			audio.PlayOneShot(gunshotSound, AudioListener.volume);
		}
		if (!isMultiplayer() && leftGunAimPos != null && leftGunInfo != null) {
			for (int projectileNum = 0; projectileNum < leftGunInfo.projectiles; projectileNum++) {
				Vector3 forwardVector = leftGunAimPos.TransformDirection(Vector3.forward);
				forwardVector.x += calcAimError(aimError * leftGunInfo.aimModifier, shotNumber) + calcAimError(hitError, shotNumber);
				forwardVector.z += calcAimError(aimError * leftGunInfo.aimModifier, shotNumber) + calcAimError(hitError, shotNumber);
				if (Physics.Raycast(leftGunAimPos.position, forwardVector, out hit, leftGunInfo.range)) {
					if (hit.collider.gameObject.tag == "MainCamera" || hit.collider.gameObject.tag == "player") {
						hit.collider.gameObject.SendMessage("BodyWasHit", new DamageInfo(1.0f));
					} else if (playerObject != null) {
						playerObject.SendMessage("Missed");
					}
				} else if (playerObject != null) {
					playerObject.SendMessage("Missed");
				}
				hitError = 0.0f;
			}
		}

		if (leftMuzzleFlash != null) {
			leftMuzzleFlash.gameObject.SetActive(false);
		}

		yield return new WaitForSeconds(0.4f);

		if (leftGunSmokeEmitter != null) {
			leftGunSmokeEmitter.emit = false;
		}
	}

	private float calcAimError(float errorRange, int shotNumber) {
		float error = 0.0f;
		int numRolls = 3;
		if (shotNumber == 1) {
			errorRange *= 2.0f;
		} else if (shotNumber == 2) {
			errorRange *= 1.5f;
		}
		for (int i = 0; i < numRolls; i++) {
			error += UnityEngine.Random.Range(-1.0f * errorRange, errorRange);
		}
		return error / numRolls;
	}

	public void DrawGun() {
		innocent = false;
		drawTime = Time.time;

		if (changeTexturesOnDraw) {
			StartTextureChange();
		}

		if (characterAnimation != null && !characterAnimation.isGunDrawn()) {
			if (rightGun != null) {
				characterAnimation.DrawGun(rightGunObject);
			}
			if (leftGun != null) {
				characterAnimation.DrawLeftGun();
			}
		}
	}

	public void HolsterGun() {
		if (changeTexturesOnDraw) {
			SetTextureBlend(0.0f);
		}

		if (characterAnimation != null) {
			if (rightGun != null) {
				characterAnimation.HolsterGun();
			}
			if (leftGun != null) {
				characterAnimation.HolsterLeftGun();
			}
		}
	}

	public void ResetMovementTarget() {
		reachedMovementTarget = false;
		minTargetDistanceSet = false;
	}

	public bool IsAtMovementTarget() {
		return reachedMovementTarget && movementState == MOVEMENT_STATE_IDLE;
	}
	
	public bool IsAtMovementTarget(Transform movementTarget) {
		if (movementTarget == currentMovementTarget) {
			return IsAtMovementTarget();
		}
		return false;
	}

	public bool DidReachMovementTarget() {
		return reachedMovementTarget;
	}

	public void StrafeRightToTarget(Transform movementTarget) {
		if (movementTarget != null) {
			if (movementTarget != currentMovementTarget) {
				currentMovementTarget = movementTarget;
				minTargetDistanceSet = false;
				reachedMovementTarget = false;
				distanceToMovementTarget = Vector3.Distance(enemyModel.transform.position, currentMovementTarget.position);
				minTargetStopDistance = MIN_TARGET_STOP_DISTANCE_PERCENTAGE * distanceToMovementTarget;
				if (minTargetStopDistance > distanceToMovementTarget || minTargetStopDistance == 0.0f) {
					minTargetStopDistance = distanceToMovementTarget;
				}
				if (minTargetStopDistance < MIN_MIN_TARGET_STOP_DISTANCE) {
					hitMinStopDistance = true;
				} else {
					hitMinStopDistance = false;
				}
			}			
			movementState = MOVEMENT_STATE_STRAFE_RIGHT;
		}
	}

	public void StrafeLeftToTarget(Transform movementTarget) {
		if (movementTarget != null) {
			if (movementTarget != currentMovementTarget) {
				currentMovementTarget = movementTarget;
				minTargetDistanceSet = false;
				reachedMovementTarget = false;
				distanceToMovementTarget = Vector3.Distance(enemyModel.transform.position, currentMovementTarget.position);
				minTargetStopDistance = MIN_TARGET_STOP_DISTANCE_PERCENTAGE * distanceToMovementTarget;
				if (minTargetStopDistance > distanceToMovementTarget || minTargetStopDistance == 0.0f) {
					minTargetStopDistance = distanceToMovementTarget;
				}
				if (minTargetStopDistance < MIN_MIN_TARGET_STOP_DISTANCE) {
					hitMinStopDistance = true;
				} else {
					hitMinStopDistance = false;
				}
			}
			movementState = MOVEMENT_STATE_STRAFE_LEFT;
		}
	}
	
	public void TrackStrafeRight(Transform target) {
		if (target != null) {
			currentMovementTarget = target;
			movementState = MOVEMENT_STATE_TRACK_STRAFE_RIGHT;
		}
	}
	
	public void TrackStrafeLeft(Transform target) {
		if (target != null) {
			currentMovementTarget = target;
			movementState = MOVEMENT_STATE_TRACK_STRAFE_LEFT;
		}
	}
	
	public void StrafeToWalkBack(float walkBackSpeed) {
		if (characterAnimation != null) {
			movementState = MOVEMENT_STATE_STRAFE_TO_WALK_BACK;
			characterAnimation.StrafeToWalkBack(walkBackSpeed);
		}
	}
	
	public void MoveTrack(float moveSpeed) {
		moveTargetSpeed = moveSpeed;
		movementState = MOVEMENT_STATE_MOVE_TRACK;
	}
	
	public void ChargeToTarget(Transform movementTarget, float moveSpeed) {
		innocent = false;
		if (movementTarget != null) {
			moveTargetSpeed = moveSpeed;
			currentMovementTarget = movementTarget;
			minTargetDistanceSet = false;
			reachedMovementTarget = false;
			movementState = MOVEMENT_STATE_CHARGE;
		}
	}

	public void MoveToTarget(float moveSpeed) {
		MoveToTarget(target, moveSpeed);
	}

	public void MoveToTarget(Transform movementTarget, float moveSpeed) {		
		if (movementTarget != null) {
			moveTargetSpeed = moveSpeed;
			if (movementTarget != currentMovementTarget) {
				currentMovementTarget = movementTarget;
				minTargetDistanceSet = false;
				reachedMovementTarget = false;
				distanceToMovementTarget = Vector3.Distance(enemyModel.transform.position, currentMovementTarget.position);
				minTargetStopDistance = MIN_TARGET_STOP_DISTANCE_PERCENTAGE * distanceToMovementTarget;
				if (minTargetStopDistance > distanceToMovementTarget || minTargetStopDistance == 0.0f) {
					minTargetStopDistance = distanceToMovementTarget;
				}
				if (minTargetStopDistance < MIN_MIN_TARGET_STOP_DISTANCE) {
					hitMinStopDistance = true;
				} else {
					hitMinStopDistance = false;
				}
			}			
			movementState = MOVEMENT_STATE_MOVE;
		}
	}
	
	public void TurnToTarget(Transform target) {
		TurnToTarget(target, false);
	}
	
	public void TurnToTarget(Transform target, bool reverse) {
		if (characterAnimation != null) {
			turnToTarget = false;
			movementState = MOVEMENT_STATE_TURNING;
			currentTurnTarget = target;
			reverseTurn = reverse;
			characterAnimation.TurnToTarget(currentTurnTarget, reverseTurn);
		}
	}
	
	public void TurnToAngle(float targetAngle) {
		turnToAngle = targetAngle;
		if (characterAnimation != null) {
			movementState = MOVEMENT_STATE_TURNING_TO_ANGLE;
			characterAnimation.TurnToAngle(turnToAngle);
		}
	}
	
	public void SetFastTurn(bool fastTurn) {
		if (characterAnimation != null) {
			characterAnimation.SetFastTurn(fastTurn);
		}
	}
	
	public float GetAngleToTarget(Transform target, bool reverse) {
		if (characterAnimation != null) {
			return characterAnimation.GetAngleToTarget(target, reverse);
		}
		return 0.0f;
	}

	private bool ReachedMovementTarget() {
		if (currentMovementTarget != null) {
			if (reachedMovementTarget) {
				return true;
			}
			distanceToMovementTarget = Vector3.Distance(enemyModel.transform.position, currentMovementTarget.position);
			if (!hitMinStopDistance) {
				if (distanceToMovementTarget <= minTargetStopDistance || minTargetStopDistance == 0.0f) {
					hitMinStopDistance = true;
				}
			}
			if (minTargetDistanceSet && hitMinStopDistance) {
				if ((distanceToMovementTarget - minTargetDistance) > movementTargetTriggerDistance || distanceToMovementTarget < movementTargetTriggerDistance) {
					reachedMovementTarget = true;
					return true;
				}
			}
			if (!minTargetDistanceSet) {
				minTargetDistanceSet = true;
				minTargetDistance = distanceToMovementTarget;
			} else if (distanceToMovementTarget < minTargetDistance) {
				minTargetDistance = distanceToMovementTarget;
			}
		}
		return false;
	}

	public void StopMovement() {
		movementState = MOVEMENT_STATE_IDLE;
		strafeSpeed = 0.0f;
		lastStrafeSpeed = 0.0f;
		movementSpeed = 0.0f;

		if (characterAnimation != null) {
			characterAnimation.StopMovement();
		}
	}
	
	public bool IsMovementStopped() {
		if (characterAnimation != null) {
			return movementState == MOVEMENT_STATE_IDLE && characterAnimation.IsMovementStopped();
		}
		return true;
	}
	
	public bool IsStrafing() {
		if (characterAnimation != null) {
			return characterAnimation.IsStrafing();
		}
		return false;
	}

	private void OnMovement() {
		switch (movementState) {
			case MOVEMENT_STATE_IDLE:
				strafeSpeed = 0.0f;
				movementSpeed = 0.0f;
				turnToTarget = turnToTargetOnIdle;
				break;
			case MOVEMENT_STATE_STRAFE_RIGHT:
				turnToTarget = false;
				if (ReachedMovementTarget()) {
					movementState = MOVEMENT_STATE_IDLE;
				} else {
					strafeSpeed = 1.0f;
				}
				break;
			case MOVEMENT_STATE_STRAFE_LEFT:
				turnToTarget = false;
				if (ReachedMovementTarget()) {
					movementState = MOVEMENT_STATE_IDLE;
				} else {
					strafeSpeed = -1.0f;
				}
				break;
			case MOVEMENT_STATE_MOVE:
				turnToTarget = false;
				if (ReachedMovementTarget()) {
					movementState = MOVEMENT_STATE_IDLE;
				} else {
					movementSpeed = moveTargetSpeed;
				}
				break;
			case MOVEMENT_STATE_MOVE_TRACK:
				turnToTarget = false;
				movementSpeed = moveTargetSpeed;
				break;
			case MOVEMENT_STATE_TURNING:
				turnToTarget = false;
				strafeSpeed = 0.0f;
				movementSpeed = 0.0f;
				if (characterAnimation != null && !characterAnimation.isTurning()) {
					movementState = MOVEMENT_STATE_IDLE;
				}
				break;
			case MOVEMENT_STATE_TURNING_TO_ANGLE:
				turnToTarget = false;
				strafeSpeed = 0.0f;
				movementSpeed = 0.0f;
				if (characterAnimation != null && !characterAnimation.isTurning()) {
					movementState = MOVEMENT_STATE_IDLE;
				}
				break;
			case MOVEMENT_STATE_TRACK_STRAFE_RIGHT:
				turnToTarget = false;
				strafeSpeed = 1.0f;
				break;
			case MOVEMENT_STATE_TRACK_STRAFE_LEFT:
				turnToTarget = false;
				strafeSpeed = -1.0f;
				break;
			case MOVEMENT_STATE_STRAFE_TO_WALK_BACK:
				if (characterAnimation != null && !characterAnimation.IsStrafing()) {
					movementState = MOVEMENT_STATE_MOVE_TRACK;
					turnToTarget = false;
					strafeSpeed = 0.0f;
				}
				break;
			case MOVEMENT_STATE_CHARGE:
				turnToTarget = false;
				movementSpeed = moveTargetSpeed;
				break;
			case MOVEMENT_STATE_MELEE_ATTACK:
				turnToTarget = false;
				Quaternion newRotation = Quaternion.LookRotation(currentMovementTarget.position - enemyModel.transform.position);
				Quaternion lerpRot = Quaternion.Slerp(enemyModel.transform.rotation, newRotation, Time.deltaTime * TEXTURE_BLEND_SMOOTHER);
				lerpRot.eulerAngles = new Vector3(enemyModel.transform.rotation.eulerAngles.x, lerpRot.eulerAngles.y, enemyModel.transform.rotation.eulerAngles.z);
				enemyModel.transform.rotation = lerpRot;
				break;
		}
		
		MoveCharacter();
	}

	private void MoveCharacter() {
		
		if (strafeSpeed != lastStrafeSpeed) {
			lastStrafeSpeed = strafeSpeed;
			if (characterAnimation != null) {
				turnToTarget = false;
				characterAnimation.Strafe(strafeSpeed);
			}
		} else if (movementSpeed != lastMovementSpeed) {
			lastMovementSpeed = movementSpeed;
			if (characterAnimation != null) {
				turnToTarget = false;
				if (movementState == MOVEMENT_STATE_CHARGE) {
					characterAnimation.Charge(movementSpeed);
				} else {
					characterAnimation.Move(movementSpeed);
				}
			}
		}
		
		if (movementState == MOVEMENT_STATE_CHARGE) {
			Vector3 movePos = Vector3.MoveTowards(enemyModel.transform.position, currentMovementTarget.position, Time.deltaTime * characterAnimation.GetMovementSpeed() * 3.5f);
			enemyModel.transform.position = new Vector3(movePos.x, enemyModel.transform.position.y, movePos.z);
			Quaternion newRotation = Quaternion.LookRotation(currentMovementTarget.position - enemyModel.transform.position);
			Quaternion lerpRot = Quaternion.Slerp(enemyModel.transform.rotation, newRotation, Time.deltaTime * TEXTURE_BLEND_SMOOTHER);
			lerpRot.eulerAngles = new Vector3(enemyModel.transform.rotation.eulerAngles.x, lerpRot.eulerAngles.y, enemyModel.transform.rotation.eulerAngles.z);
			enemyModel.transform.rotation = lerpRot;
		}
	}
	
	public void StartMeleeAttack() {
		if (characterAnimation != null && guiController != null && guiController.IsGUIVisible()) {
			strafeSpeed = 0.0f;
			lastStrafeSpeed = 0.0f;
			movementSpeed = 0.0f;
			characterAnimation.StopMovement();
			movementState = MOVEMENT_STATE_MELEE_ATTACK;
			characterAnimation.StartMeleeAttack();
		}
	}

	public void StopMeleeAttack() {
		if (characterAnimation != null) {
			movementState = MOVEMENT_STATE_CHARGE;
			characterAnimation.StopMeleeAttack();
		}
	}

	private void MeleeAttack() {
		if (meleeAttackSound != null) {
			audio.PlayOneShot(meleeAttackSound, AudioListener.volume);
		}
		if (playerObject != null) {
			playerObject.SendMessage("MeleeHit");
		}
	}
	
	private void Hit() {
		hitDelay = hitShootDelay;
		hitError = hitAimError;

		int rand;
		if (hitSounds.Length > 0 && playHitSounds) {
			// Play a random hit sound
			rand = UnityEngine.Random.Range(0, hitSounds.Length);
			if (rand < hitSounds.Length) {
				audio.PlayOneShot(hitSounds[rand], AudioListener.volume);
			}
		}
	}
	
	public void Die(bool headShot = false) {
		isDead = true;

		ShowDownArrow(false);

		if (innocent && !alwaysEnemy) {
			ShowInnocentWarning();
		} else {
			float timeSinceDraw = Time.time - drawTime;
			Color color;
			int points = 0;
			string bonusText = "Reward";

			if (dieSound != null && playHitSounds) {
				audio.PlayOneShot(dieSound, AudioListener.volume);
			}

			if (characterAnimation != null) {
				characterAnimation.CharacterWasKilled();
			}

			// Decide how many points to award
			if (timeSinceDraw <= quickShotTime) {
				points += quickShotPoints;
				color = Color.blue;
				bonusText = "Quick Shot!";
			} else if (timeSinceDraw >= slowShotTime) {
				points += slowShotPoints;
				color = Color.yellow;
			} else {
				points += standardShotPoints;
				color = Color.green;
			}
			
			if (headShot) {
				points += headShotBonus;
				bonusText = "Head Shot!";
			}
			
			if (!isMultiplayer()) {
				AwardPoints(points, bonusText, color);
			}

			if (deathEffect != null) {
				StartCoroutine(showDeathEffect());
			} else {
				sendDeathMessage = true;
			}

			// Tell the GUIController that we killed a target so that we know
			// when to end the level
			if (guiController != null) {
				guiController.OnEnemyKilled(gameObject.name);
				
				Analytics analytics = guiController.getAnalytics();
				if (analytics != null) {
					analytics.recordEvent("EnemyKilled", gameObject.name);
					analytics.recordOneTimeUserMetric("EnemyKilled");
				}
			}
		}
	}

	private IEnumerator showDeathEffect() {

		yield return new WaitForSeconds(deathEffectDelay);

		if (deathEffect != null && enemyModel != null) {
			Instantiate(deathEffect, new Vector3(enemyModel.transform.position.x, enemyModel.transform.position.y, enemyModel.transform.position.z), enemyModel.transform.rotation);
			if (deathEffectSound != null) {
				audio.PlayOneShot(deathEffectSound, AudioListener.volume);
			}
			if (enemyModel != null) {
				enemyModel.SetActive(false);
			}

			Vector3 enemyPosition = new Vector3(enemyModel.transform.position.x, enemyModel.transform.position.y, enemyModel.transform.position.z);
			Quaternion orbRotation = enemyModel.transform.rotation;

			if (bonusOrb != null) {

				for (int i = 0; i < numberOfOrbs; i++) {

					Vector3 orbPosition = new Vector3(enemyPosition.x + UnityEngine.Random.Range(-0.5f, 0.5f), enemyPosition.y + UnityEngine.Random.Range(1.0f, 2.0f), enemyPosition.z + UnityEngine.Random.Range(-0.5f, 0.5f));
					GameObject bonusOrbObject;
					if (guiController != null) {
						bonusOrbObject = guiController.SpawnObject(bonusOrb, orbPosition, orbRotation);
					} else {
						bonusOrbObject = (GameObject)Instantiate(bonusOrb, orbPosition, orbRotation);
					}

					if (bonusOrbObject != null) {
						BonusOrb bonusOrbScript = bonusOrbObject.GetComponent<BonusOrb>();
						bonusOrbScript.ShowOrb(bonusOrb, orbPosition);
					}
				}
			}
		}

		sendDeathMessage = true;
	}

	private void ShowInnocentWarning() {
		AwardPoints(-100, "Innocent!", Color.red);
		if (guiController != null && !guiController.DialogShown("HINT_INNOCENTS")) {
			guiController.ShowHintDialog("HINT_INNOCENTS");
		}
	}

	public void BodyWasHit(DamageInfo damageInfo) {
		if (!innocent || alwaysEnemy) {
			if (damageInfo != null) {
				WasHit(damageInfo.damageAmount, false);
			} else {
				WasHit(baseDamage, false);
			}
		} else {
			ShowInnocentWarning();
		}
	}

	public void HeadWasHit(DamageInfo damageInfo) {
		if (!innocent || alwaysEnemy) {
			if (damageInfo != null) {
				WasHit(damageInfo.damageAmount * headDamageMultiplier, true);
			} else {
				WasHit(baseDamage * headDamageMultiplier, true);
			}
		} else {
			ShowInnocentWarning();
		}
	}

	public void WasHit(DamageInfo damageInfo) {
		if (!innocent || alwaysEnemy) {
			WasHit(damageInfo.damageAmount, false);
		} else {
			ShowInnocentWarning();
		}
	}
	
	public void BodyWasHit(float damage) {
		if (!innocent || alwaysEnemy) {
			WasHit(damage, false);
		} else {
			ShowInnocentWarning();
		}
	}

	public void HeadWasHit(float damage) {
		if (!innocent || alwaysEnemy) {
			WasHit(damage * headDamageMultiplier, true);
		} else {
			ShowInnocentWarning();
		}
	}

	public void WasHit(float damage, bool headShot = false) {
		if (invulnerable) {
			Hit();
		} else if (!isDead) {
			if (isMultiplayer()) {
				if (guiController != null) {
					guiController.MultiplayerSendShotHit(damage);
				}
				Hit();
			} else {
				health -= damage;
				if (health <= 0) {
					Die(headShot);
				} else {
					if (headShot) {
						AwardPoints(headShotBonus, "Head Shot!", Color.green);
					}
					Hit();
				}
			}
		}
	}
	
	public void AwardPoints(int points, Color color) {
		AwardPoints(points, "", color);
	}
	
	public void AwardPoints(int points, string text, Color color) {
		if (points >= 0) {
			ShowPointsText(text + "\n$" + points, color);
		} else {
			ShowPointsText(text + "\n-$" + (-1 * points), color);
		}
		
		if (scoreText != null) {
			scoreText.SendMessage("AddToScore", points);
		} else {
			Debug.Log("scoreText is null");
		}
	}

	public void ShowPointsText(string text, Color color) {
		if (pointsText != null) {
			oldPointsText = pointsText;
		}

		if (pointsTextPrefab != null && enemyModel != null) {
			float textScale = Mathf.Lerp(POINTS_TEXT_CLOSE_SCALE, POINTS_TEXT_FAR_SCALE, distanceToTarget / 100.0f);
			Vector3 textPos;
			if (pointsTextPos != null) {
				pointsTextYPos = pointsTextPos.position.y;
				textPos = new Vector3(pointsTextPos.position.x, pointsTextYPos, pointsTextPos.position.z);
			} else {
				pointsTextYPos = transform.position.y + 1.5f;
				textPos = new Vector3(enemyModel.transform.position.x + 1.0f, pointsTextYPos, enemyModel.transform.position.z - 1.0f);
				Debug.Log("PointsTextPos not found");
			}
			pointsText = (Transform)Instantiate(pointsTextPrefab, textPos, enemyModel.transform.rotation);

			if (pointsText != null) {
				PointsText pointsTextScript = pointsText.gameObject.GetComponent<PointsText>();
				if (pointsTextScript != null) {
					pointsTextScript.ShowText(text, color, pointsTextPos);
				} else {
					Debug.Log("PointsText script not found");
				}
			} else {
				Debug.Log("pointsText is null");
			}
		} else {
			Debug.Log("pointsTextPrefab is null");
		}
	}

	public Transform getChildByTag(GameObject obj, string tag) {
		Transform[] components = obj.GetComponentsInChildren<Transform>();
		foreach (Transform component in components) {
			if (component.tag == tag) {
				return component;
			}
		}
		return null;
	}

	public void SetObjectLayer(GameObject obj, int layer) {
		if (obj != null) {
			obj.layer = layer;
			foreach (Transform child in obj.transform) {
				SetObjectLayer(child.gameObject, layer);
			}
		}
	}
	
	public void Idle() {
		if (characterAnimation != null) {
			characterAnimation.SetStandardIdle();
		}
	}

	public void SadIdle() {
		if (characterAnimation != null) {
			characterAnimation.SetSadIdle();
		}
	}
	
	public void ClapIdle() {
		if (characterAnimation != null) {
			characterAnimation.SetClapIdle();
		}
	}
	
	public void VictoryIdle() {
		if (characterAnimation != null) {
			characterAnimation.SetVictoryIdle();
		}
	}

	public void LeaningIdle() {
		if (characterAnimation != null) {
			characterAnimation.SetLeaningIdle();
		}
	}
	
	public void DancingIdle() {
		if (characterAnimation != null) {
			characterAnimation.SetDancingIdle();
		}
	}

	public void LaughingIdle() {
		if (characterAnimation != null) {
			characterAnimation.SetLaughingIdle();
		}
	}
	
	private void SendMultiplayerMessage(string method) {
		if (Application.platform == RuntimePlatform.Android) {
			#if UNITY_ANDROID
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (jc != null) {
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				if (jo != null) {
					jo.Call(method);
				}
			}
			#endif
		}
	}

	private void SendMultiplayerMessage(string method, float damageData) {
		if (Application.platform == RuntimePlatform.Android) {
			#if UNITY_ANDROID
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (jc != null) {
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				if (jo != null) {
					int damage = (int)damageData;
					jo.Call(method, damage);
				}
			}
			#endif
		}
	}

	public void SetActivateTargetDistance(float activateTargetDistance) {
		this.activateTargetDistance = activateTargetDistance;
	}

	public void SetDeactivateTargetDistance(float deactivateTargetDistance) {
		this.deactivateTargetDistance = deactivateTargetDistance;
	}

	public void SetDrawGunDistance(float drawGunDistance) {
		this.drawGunDistance = drawGunDistance;
	}
}
