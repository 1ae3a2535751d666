using UnityEngine;
using System.Collections;

[RequireComponent(typeof (Rigidbody))]
[RequireComponent(typeof (CapsuleCollider))]
[RequireComponent(typeof (Animator))]

public class CharacterAnimationScript : MonoBehaviour
{
	private const float cardThrowInitialDelay = 0.6f;
	private const float SHOOT_RECOIL_TIME = 0.1f;
	private const float SHOOT_RECOVER_TIME = 0.4f;
	private const float GRAB_GUN_DELAY = 0.3f;

	public float maxAimAngle = 30.0f;

	public float fastTurnAngle = 15.0f;
	public float slowTurnAngle = 5.0f;
	public float fastTurnSpeedAdjust = 0.3f;
	public float slowTurnSpeedAdjust = 0.1f;
	public float slowDownSpeedAdjust = 0.05f;
	public float minSpeed = 0.1f;

	public float animSpeed = 1.5f;
	public float strafeSmoother = 4.0f;
	public float movementSmoother = 4.0f;

	public float aimSmoother = 0.2f;
	public float shootStartSmoother = 30.0f;
	public float shootStopSmoother = 10.0f;

	public Transform rightGunAimPos;
	public Transform rightGunRecoilPos;
	public Transform rightGunAimPoint;
	public Transform leftGunAimPos;
	public Transform leftGunRecoilPos;
	public Transform leftGunAimPoint;

	public Transform shotgunRecoilPos;
	public Transform shotgunAimPos;

	public Transform rightGunIKTarget;
	public Transform leftGunIKTarget;
	public Transform shotgunLeftHandIKTarget;

	public Transform cardThrowPoint;
	public Transform rightHolsterGunAttachment;
	public GameObject rightGunBelt;

	//special animation states
	private float turnSpeed;

	private Transform startPosition;
	private Transform endPosition;

	//strafe values
	private float strafeStartTime;
	private float strafeStopTime;

	//IK value
	private float aimStartTime;
	private float aimStopTime;

	//IK value
	private float shootStartTime;
	private float shootStopTime;

	//IK value
	private float shootLeftStartTime;
	private float shootLeftStopTime;

	//Lerp parameters and values
	private float movementSpeed;
	private float movementTargetSpeed;
	private float movementLerpTime;

	private float strafeTargetSpeed;
	private float strafeLerpTime;
	private float strafeInitialSpeed;

	private float aimXRotation;
	private float aimYRotation;

	private GunInfo rightGunInfo;
	private GunInfo leftGunInfo;

	private Animator anim;
	private AnimatorStateInfo currentBaseState;
	private AnimatorStateInfo rightArmLayerState;
	private CapsuleCollider col;

	private Transform aimTarget;
	private Transform ikRightGunAimPos;
	private Transform ikRightGunRecoilPos;
	private Transform ikLeftGunAimPos;
	private Transform ikLeftGunRecoilPos;

	private Transform rightGunPos;

	static int idleState = Animator.StringToHash("Base Layer.Idle");
	static int locoState = Animator.StringToHash("Base Layer.Locomotion");
	static int jumpState = Animator.StringToHash("Base Layer.Jump");
	static int jumpDownState = Animator.StringToHash("Base Layer.JumpDown");
	static int fallState = Animator.StringToHash("Base Layer.Fall");
	static int rollState = Animator.StringToHash("Base Layer.Roll");
	static int waveState = Animator.StringToHash("Layer2.Wave");
	static int drawGunState = Animator.StringToHash("RightArm.Draw2");
	static int holsterGunState = Animator.StringToHash("RightArm.Holster");
	static int shootGunState = Animator.StringToHash("RightArm.Shoot");
	static int aimGunState = Animator.StringToHash("RightArm.Aim");
	static int dieState = Animator.StringToHash("Base Layer.death1");
	static int hitState = Animator.StringToHash("Base Layer.Hit");
	static int throwCardState = Animator.StringToHash("LeftArm.throwcard");
	static int strafeState = Animator.StringToHash("Base Layer.Strafe");
	static int turnRightBackState = Animator.StringToHash("Base Layer.TurnRightBack");
	static int turnLeftBackState = Animator.StringToHash("Base Layer.TurnLeftBack");
	static int clawAttack = Animator.StringToHash("Base Layer.ClawsAttack");
	static int attackIdle = Animator.StringToHash("Base Layer.AttackIdle");


	//booleans to track state
	private bool gunDrawn;
	private bool aiming;
	private bool shooting;
	private bool recoil;
	private bool leftGunDrawn;
	private bool aimingLeft;
	private bool shootingLeft;
	private bool recoilLeft;
	private bool isDead;
	private bool isHit;
	private bool pauseAim;
	private bool turnToFollowTarget;
	private bool fastTurn;
	private bool charge;
	private bool aimingAtTarget;


	private float strafeLeftSpeed;
	private float strafeRightSpeed;
	private float strafeSpeed;
	private bool startStrafeLeft;
	private bool stopStrafeLeft;
	private bool startStrafeRight;
	private bool stopStrafeRight;
	private bool isStrafing;
	private float aimIKWeight;
	private bool initialized;

	private float lastYRotation;
	private float initialMovementSpeed;

	private bool meleeAttackStarted;
	private bool meleeAttackInProgress;

	//two handed gun weapon
	private bool rightGunTwoHanded;

	// Use this for initialization
	void Awake ()
	{
		anim = GetComponent<Animator> ();
		col = GetComponent<CapsuleCollider>();
	}

	// Use this for initialization
	void Start ()
	{
		//initialize layer weights
		if (anim.layerCount >= 2) {
			anim.SetLayerWeight (1, 1f);
		}
		if (anim.layerCount >= 3) {
			anim.SetLayerWeight (2, 1f);
		}
	}
	
	//Called when object is returned to the pool
	public void ReinitObject ()
	{
		if (anim != null) {
			anim.SetBool ("Strafe", false);
			anim.SetBool ("Charge", false);
			anim.SetFloat ("StrafeSpeed", 0.0f);
			anim.SetFloat ("Speed", 0.0f);
			anim.SetBool ("DrawGun", false);
			anim.SetBool ("ThrowCard", false);
			anim.SetBool ("DrawPistol", false);
			anim.SetBool ("DrawGun", false);
			anim.SetBool ("DrawPistol", false);
			anim.SetBool ("DrawLeftGun", false);
			anim.SetBool ("DrawLeftPistol", false);
			anim.SetBool ("Reset", true);
			
			//initialize layer weights
			if (anim.layerCount >= 2) {
				anim.SetLayerWeight (1, 1f);
			}
			if (anim.layerCount >= 3) {
				anim.SetLayerWeight (2, 1f);
			}
		}
		
		if (rightGunBelt != null) {
			rightGunBelt.SetActive (false);
		}
		
		turnSpeed = 0.0f;
		
		startPosition = null;
		endPosition = null;
		
		//strafe values
		strafeStartTime = 0.0f;
		strafeStopTime = 0.0f;
		
		//IK value
		aimStartTime = 0.0f;
		aimStopTime = 0.0f;
		
		//IK value
		shootStartTime = 0.0f;
		shootStopTime = 0.0f;
		
		//IK value
		shootLeftStartTime = 0.0f;
		shootLeftStopTime = 0.0f;
		
		//Lerp parameters and values
		movementSpeed = 0.0f;
		movementTargetSpeed = 0.0f;
		movementLerpTime = 0.0f;
		
		strafeTargetSpeed = 0.0f;
		strafeLerpTime = 0.0f;
		strafeInitialSpeed = 0.0f;
		
		aimXRotation = 0.0f;
		aimYRotation = 0.0f;
		
		rightGunInfo = null;
		leftGunInfo = null;
		
		gunDrawn = false;
		aiming = false;
		shooting = false;
		recoil = false;
		leftGunDrawn = false;
		aimingLeft = false;
		shootingLeft = false;
		recoilLeft = false;
		isDead = false;
		isHit = false;
		pauseAim = false;
		turnToFollowTarget = false;
		fastTurn = false;
		charge = false;
		aimingAtTarget = false;
		
		strafeLeftSpeed = 0.0f;
		strafeRightSpeed = 0.0f;
		strafeSpeed = 0.0f;
		startStrafeLeft = false;
		stopStrafeLeft = false;
		startStrafeRight = false;
		stopStrafeRight = false;
		isStrafing = false;
		aimIKWeight = 0.0f;
		initialized = false;
		
		lastYRotation = 0.0f;
		initialMovementSpeed = 0.0f;
		
		meleeAttackStarted = false;
		meleeAttackInProgress = false;
		
		rightGunTwoHanded = false;
	}

	//this function initializes the character's animation based on the specific character model.
	//when it is called, that means that we are changing characters.
	public void InitCharacterAnimation ()
	{
		initialized = true;
		
		if (anim != null) {
			anim.SetBool ("Strafe", false);
			anim.SetBool ("Charge", false);
			anim.SetFloat ("StrafeSpeed", 0.0f);
			anim.SetFloat ("Speed", 0.0f);
			anim.SetBool ("DrawGun", false);
			anim.SetBool ("ThrowCard", false);
			anim.SetBool ("DrawPistol", false);
			anim.SetBool ("HolsterGun", true);
			anim.SetBool ("DrawGun", false);
			anim.SetBool ("DrawPistol", false);
			anim.SetBool ("HolsterLeft", true);
			anim.SetBool ("DrawLeftGun", false);
			anim.SetBool ("DrawLeftPistol", false);
			anim.SetBool ("Reset", true);
			
			//initialize layer weights
			if (anim.layerCount >= 2) {
				anim.SetLayerWeight (1, 1f);
			}
			if (anim.layerCount >= 3) {
				anim.SetLayerWeight (2, 1f);
			}
		}
		
		initRightGunIKTargets ();
		initLeftGunIKTargets ();
		
		rightGunPos = getChildByTag (gameObject, "RightGunPos");
		
		if (rightGunPos == null) {
			Debug.Log ("CharacterAnimationScript: RightGunPos not found");
		}
	}

	public bool isInitialized ()
	{
		return initialized;
	}

	public void SetRightGunInfo (GunInfo gunInfo)
	{
		rightGunInfo = gunInfo;
		
		if (gunInfo != null) {
			rightGunTwoHanded = gunInfo.twoHanded;
		}
		
		initRightGunIKTargets ();
	}

	private void initRightGunIKTargets ()
	{
		if (rightGunTwoHanded) {
			if (rightGunIKTarget != null) {
				rightGunIKTarget.position = new Vector3 (shotgunAimPos.position.x, shotgunAimPos.position.y, shotgunAimPos.position.z);
				rightGunIKTarget.rotation = new Quaternion (shotgunAimPos.rotation.x, shotgunAimPos.rotation.y, shotgunAimPos.rotation.z, shotgunAimPos.rotation.w);
			}
			ikRightGunAimPos = shotgunAimPos;
			ikRightGunRecoilPos = shotgunRecoilPos;
		} else {
			if (rightGunIKTarget != null) {
				rightGunIKTarget.position = new Vector3 (rightGunAimPos.position.x, rightGunAimPos.position.y, rightGunAimPos.position.z);
				rightGunIKTarget.rotation = new Quaternion (rightGunAimPos.rotation.x, rightGunAimPos.rotation.y, rightGunAimPos.rotation.z, rightGunAimPos.rotation.w);
			}
			ikRightGunAimPos = rightGunAimPos;
			ikRightGunRecoilPos = rightGunRecoilPos;
		}
	}

	public void SetLeftGunInfo (GunInfo gunInfo)
	{
		leftGunInfo = gunInfo;
		
		initLeftGunIKTargets ();
	}

	private void initLeftGunIKTargets ()
	{
		if (leftGunAimPos != null && leftGunIKTarget != null) {
			leftGunIKTarget.position = new Vector3 (leftGunAimPos.position.x, leftGunAimPos.position.y, leftGunAimPos.position.z);
			leftGunIKTarget.rotation = new Quaternion (leftGunAimPos.rotation.x, leftGunAimPos.rotation.y, leftGunAimPos.rotation.z, leftGunAimPos.rotation.w);
		}
		
		ikLeftGunAimPos = leftGunAimPos;
		ikLeftGunRecoilPos = leftGunRecoilPos;
	}

	public bool ActivateRightGunBelt ()
	{
		if (rightGunBelt != null) {
			rightGunBelt.SetActive (true);
			return true;
		}
		return false;
	}

	//this function performs IK calculations based on unity calls
	void OnAnimatorIK ()
	{
		if (aiming && !pauseAim) {
			aimStopTime = 0.0f;
			aimIKWeight = Mathf.Lerp (aimIKWeight, 1.0f, aimStartTime);
			anim.SetIKPositionWeight (AvatarIKGoal.RightHand, aimIKWeight);
			anim.SetIKRotationWeight (AvatarIKGoal.RightHand, aimIKWeight);
			aimStartTime += Time.deltaTime * aimSmoother;

			//hold shotgun with the left hand too
			if (rightGunTwoHanded && shotgunLeftHandIKTarget != null && leftGunInfo == null) {
				anim.SetIKPositionWeight (AvatarIKGoal.LeftHand, aimIKWeight);
				anim.SetIKRotationWeight (AvatarIKGoal.LeftHand, aimIKWeight);
				
				anim.SetIKPosition (AvatarIKGoal.LeftHand, shotgunLeftHandIKTarget.position);
				anim.SetIKRotation (AvatarIKGoal.LeftHand, shotgunLeftHandIKTarget.rotation);
			}
			
			if (shooting || recoil) {
				if (shooting) {
					shootStopTime = 0.0f;
					rightGunIKTarget.position = Vector3.Lerp (ikRightGunAimPos.position, ikRightGunRecoilPos.position, shootStartTime);
					rightGunIKTarget.rotation = Quaternion.Lerp (ikRightGunAimPos.rotation, ikRightGunRecoilPos.rotation, shootStartTime);
					shootStartTime += Time.deltaTime * shootStartSmoother;
				} else {
					shootStartTime = 0.0f;
					rightGunIKTarget.position = Vector3.Lerp (ikRightGunRecoilPos.position, ikRightGunAimPos.position, shootStopTime);
					rightGunIKTarget.rotation = Quaternion.Lerp (ikRightGunRecoilPos.rotation, ikRightGunAimPos.rotation, shootStopTime);
					shootStopTime += Time.deltaTime * shootStopSmoother;
				}
			}
			
			anim.SetIKPosition (AvatarIKGoal.RightHand, rightGunIKTarget.position);
			anim.SetIKRotation (AvatarIKGoal.RightHand, rightGunIKTarget.rotation);

			if (leftGunInfo != null) {
				anim.SetIKPositionWeight (AvatarIKGoal.LeftHand, aimIKWeight);
				anim.SetIKRotationWeight (AvatarIKGoal.LeftHand, aimIKWeight);
				
				if (shootingLeft || recoilLeft) {
					if (shootingLeft) {
						shootLeftStopTime = 0.0f;
						leftGunIKTarget.position = Vector3.Lerp (ikLeftGunAimPos.position, ikLeftGunRecoilPos.position, shootLeftStartTime);
						leftGunIKTarget.rotation = Quaternion.Lerp (ikLeftGunAimPos.rotation, ikLeftGunRecoilPos.rotation, shootLeftStartTime);
						shootLeftStartTime += Time.deltaTime * shootStartSmoother;
					} else {
						shootLeftStartTime = 0.0f;
						leftGunIKTarget.position = Vector3.Lerp (ikLeftGunRecoilPos.position, ikLeftGunAimPos.position, shootLeftStopTime);
						leftGunIKTarget.rotation = Quaternion.Lerp (ikLeftGunRecoilPos.rotation, ikLeftGunAimPos.rotation, shootLeftStopTime);
						shootLeftStopTime += Time.deltaTime * shootStopSmoother;
					}
				}
				
				anim.SetIKPosition (AvatarIKGoal.LeftHand, leftGunIKTarget.position);
				anim.SetIKRotation (AvatarIKGoal.LeftHand, leftGunIKTarget.rotation);
			}
		} else {
			aimStartTime = 0.0f;
			aimIKWeight = Mathf.Lerp (aimIKWeight, 0.0f, aimStopTime);
			anim.SetIKPositionWeight (AvatarIKGoal.RightHand, aimIKWeight);
			anim.SetIKRotationWeight (AvatarIKGoal.RightHand, aimIKWeight);
			if (leftGunInfo != null) {
				anim.SetIKPositionWeight (AvatarIKGoal.LeftHand, aimIKWeight);
				anim.SetIKRotationWeight (AvatarIKGoal.LeftHand, aimIKWeight);
			}
			aimStopTime += Time.deltaTime * aimSmoother;

		}
	}

	//this function is called once per frame and calculates the animation based on the current state
	void Update ()
	{
		currentBaseState = anim.GetCurrentAnimatorStateInfo (0);
		anim.speed = animSpeed;

		if (strafeSpeed != strafeTargetSpeed) {
			strafeSpeed = Mathf.Lerp (strafeInitialSpeed, strafeTargetSpeed, strafeLerpTime);
			strafeLerpTime += Time.deltaTime * strafeSmoother;
			anim.SetBool ("Strafe", true);
			anim.SetFloat ("StrafeSpeed", strafeSpeed);
		} else if (strafeSpeed == 0.0f) {
			anim.SetBool ("Strafe", false);
		}

		if (movementSpeed != movementTargetSpeed) {
			movementSpeed = Mathf.Lerp (initialMovementSpeed, movementTargetSpeed, movementLerpTime);
			movementLerpTime += Time.deltaTime * movementSmoother;
			anim.SetBool ("Charge", charge);
			anim.SetFloat ("Speed", movementSpeed);
		}

		//determine if the melee attack is started or ended
		if (meleeAttackInProgress) {
			if (currentBaseState.nameHash != clawAttack) {
				meleeAttackStarted = false;
				meleeAttackInProgress = false;
			}
		} else {
			if (currentBaseState.nameHash == clawAttack) {
				meleeAttackStarted = true;
				meleeAttackInProgress = true;
			}
		}
	}


	//this function is called at a fixed framerate and calculates the animation based on the current state
	void FixedUpdate ()
	{
		anim.speed = animSpeed;
		currentBaseState = anim.GetCurrentAnimatorStateInfo (0);
		if (anim.layerCount >= 2) {
			rightArmLayerState = anim.GetCurrentAnimatorStateInfo (1);
		}

		if (rightArmLayerState.nameHash == aimGunState) {
			aiming = true;
		} else {
			aiming = false;
		}

		if (rightArmLayerState.nameHash == shootGunState) {
			if (shooting) {
				shooting = false;
				anim.SetBool ("Shoot", false);
			}
		}

		if (currentBaseState.nameHash == dieState && !isDead) {
			anim.SetBool ("Die", false);
			isDead = true;
		} 

		if (currentBaseState.nameHash == hitState && !isHit) {
			anim.SetBool ("Hit", false);
			isHit = true;
		}

		if (currentBaseState.nameHash == idleState) {
			if (isHit) {
				isHit = false;
			}
		}

		if (!isStrafing) {
			if (currentBaseState.nameHash == strafeState) {
				isStrafing = true;
			}
		} else {
			if (currentBaseState.nameHash != strafeState && currentBaseState.nameHash != turnRightBackState && currentBaseState.nameHash != turnLeftBackState) {
				isStrafing = false;
				anim.SetBool ("Walkback", false);
				strafeSpeed = 0.0f;
			}
		}

		if (currentBaseState.nameHash == locoState) {
			ResumeAim ();
		} else if (currentBaseState.nameHash == jumpState) {
			PauseAim ();
			if (!anim.IsInTransition (0)) {
				//handles 3 animation clips JumpStart, JumpDrop, JumpLand
				//collider needs to be set back to original after jumping
				col.height = anim.GetFloat ("ColliderHeight");
				
				anim.SetBool ("Jump", false);
			}

			Ray ray = new Ray (transform.position + Vector3.up, -Vector3.up);
			RaycastHit hit = new RaycastHit ();
			if (Physics.Raycast (ray, out hit)) {
				if (hit.distance > 1.75f) {
					anim.MatchTarget (hit.point, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask (new Vector3 (0, 1, 0), 0), 0.35f, 0.5f);
				}
			}
		} else if (currentBaseState.nameHash == jumpDownState) {
			PauseAim ();
			col.center = new Vector3 (0, anim.GetFloat ("ColliderY"), 0);
		} else if (currentBaseState.nameHash == fallState) {
			col.height = anim.GetFloat ("ColliderHeight");
		} else if (currentBaseState.nameHash == rollState) {
			if (!anim.IsInTransition (0)) {
				//restore character collider
				col.height = anim.GetFloat ("ColliderHeight");
				col.center = new Vector3 (0, anim.GetFloat ("ColliderY"), 0);
			}
		} 
	}
	
	public void SetStandardIdle ()
	{
		if (anim != null) {
			anim.SetBool ("SadIdle", false);
			anim.SetBool ("ClapIdle", false);
			anim.SetBool ("VictoryIdle", false);
			anim.SetBool ("LeaningIdle", false);
			anim.SetBool ("DancingIdle", false);
			anim.SetBool ("PointAndLaugh", false);
		}
	}

	public void SetSadIdle ()
	{
		if (anim != null) {
			anim.SetBool ("SadIdle", true);
			anim.SetBool ("ClapIdle", false);
			anim.SetBool ("VictoryIdle", false);
			anim.SetBool ("LeaningIdle", false);
			anim.SetBool ("DancingIdle", false);
			anim.SetBool ("PointAndLaugh", false);
		}
	}

	public void SetClapIdle ()
	{
		if (anim != null) {
			anim.SetBool ("SadIdle", false);
			anim.SetBool ("ClapIdle", true);
			anim.SetBool ("VictoryIdle", false);
			anim.SetBool ("LeaningIdle", false);
			anim.SetBool ("DancingIdle", false);
			anim.SetBool ("PointAndLaugh", false);
		}
	}

	public void SetVictoryIdle ()
	{
		if (anim != null) {
			anim.SetBool ("SadIdle", false);
			anim.SetBool ("ClapIdle", false);
			anim.SetBool ("VictoryIdle", true);
			anim.SetBool ("LeaningIdle", false);
			anim.SetBool ("DancingIdle", false);
			anim.SetBool ("PointAndLaugh", false);
		}
	}

	public void SetLeaningIdle ()
	{
		if (anim != null) {
			anim.SetBool ("SadIdle", false);
			anim.SetBool ("ClapIdle", false);
			anim.SetBool ("VictoryIdle", false);
			anim.SetBool ("LeaningIdle", true);
			anim.SetBool ("DancingIdle", false);
			anim.SetBool ("PointAndLaugh", false);
		}
	}

	public void SetDancingIdle ()
	{
		if (anim != null) {
			anim.SetBool ("SadIdle", false);
			anim.SetBool ("ClapIdle", false);
			anim.SetBool ("VictoryIdle", false);
			anim.SetBool ("LeaningIdle", false);
			anim.SetBool ("DancingIdle", true);
			anim.SetBool ("PointAndLaugh", false);
		}
	}

	public void SetLaughingIdle ()
	{
		if (anim != null) {
			anim.SetBool ("SadIdle", false);
			anim.SetBool ("ClapIdle", false);
			anim.SetBool ("VictoryIdle", false);
			anim.SetBool ("LeaningIdle", false);
			anim.SetBool ("DancingIdle", false);
			anim.SetBool ("PointAndLaugh", true);
		}
	}

	public bool IsMeleeAttackStarted ()
	{
		return meleeAttackStarted;
	}
	
	public void SetMeleeAttackStarted (bool meleeAttackStarted)
	{
		this.meleeAttackStarted = meleeAttackStarted;
	}

	IEnumerator ShootGunAnimation ()
	{
		if (!pauseAim && !isDead) {
			shooting = true;
			yield return new WaitForSeconds (SHOOT_RECOIL_TIME);
			shooting = false;
			recoil = true;
			yield return new WaitForSeconds (SHOOT_RECOVER_TIME);
			recoil = false;
		}
	}
	
	//this function causes the character to shoot a gun
	public bool ShootGun ()
	{
		if (gunDrawn && aimingAtTarget && !pauseAim) {
			StartCoroutine ("ShootGunAnimation");
			return true;
		}
		return false;
	}
	
	
	IEnumerator ShootLeftGunAnimation ()
	{
		if (!pauseAim && !isDead) {
			shootingLeft = true;
			yield return new WaitForSeconds (SHOOT_RECOIL_TIME);
			shootingLeft = false;
			recoilLeft = true;
			yield return new WaitForSeconds (SHOOT_RECOVER_TIME);
			recoilLeft = false;
		}
	}
	
	//this function causes the character to shoot a gun
	public bool ShootLeftGun ()
	{
		if (leftGunDrawn && aimingAtTarget && !pauseAim) {
			StartCoroutine ("ShootLeftGunAnimation");
			return true;
		}
		return false;
	}

	//this function returns the IK targets for the right gun
	public Transform GetRightGunAimPoint ()
	{
		return rightGunAimPoint;
	}
	
	public Transform GetRightGunAimPos ()
	{
		if (rightGunTwoHanded) {
			return shotgunAimPos;
		}
		return rightGunAimPos;
	}
	
	//this function returns the IK targets for the left gun
	public Transform GetLeftGunAimPoint ()
	{
		return leftGunAimPoint;
	}
	
	public Transform GetLeftGunAimPos ()
	{
		return leftGunAimPos;
	}

	//this returns true/false if the character is aiming at the target
	public bool IsAimingAtTarget ()
	{
		return aimingAtTarget;
	}


	//this returns true/false if the character is strafing
	public bool IsStrafing ()
	{
		return isStrafing;
	}


	//this sets the character to walkback away from the target and continue shooting
	public void StrafeToWalkBack (float walkBackSpeed)
	{
		if (isStrafing && walkBackSpeed < 0) {
			movementTargetSpeed = walkBackSpeed;
			anim.SetBool ("Walkback", true);
		}
	}

	public float GetCardThrowInitialDelay ()
	{
		return cardThrowInitialDelay;
	}
	
	//this function causes the character to throw a card
	public void ThrowCard ()
	{
		StartCoroutine (ThrowCardAnimation ());
	}
	
	//this function plays the card throw animation for a moment
	IEnumerator ThrowCardAnimation ()
	{
		if (anim.layerCount >= 3) {
			anim.SetLayerWeight (2, 1f);
		}
		anim.SetBool ("Reset", false);
		anim.SetBool ("ThrowCard", true);
		yield return new WaitForSeconds (GRAB_GUN_DELAY);
		anim.SetBool ("ThrowCard", false);
	}
	
	//this function causes the character to throw a DeadCard
	public void ThrowCard (CardDef cardDef, GameObject cardObject, Transform cardTextPrefab, Transform targetPosition, float throwTime)
	{
		StartCoroutine (ThrowCardAnimation (cardDef, cardObject, cardTextPrefab, targetPosition, throwTime));
	}
	
	//this function causes the character to wait a moment, then throw the DeadCard up with animation and then destroy the card
	IEnumerator ThrowCardAnimation (CardDef cardDef, GameObject cardObject, Transform cardTextPrefab, Transform targetPosition, float throwTime)
	{
		DeadCard deadCard = null;
		
		if (anim.layerCount >= 3) {
			anim.SetLayerWeight (2, 1f);
		}
		anim.SetBool ("Reset", false);
		anim.SetBool ("ThrowCard", true);
		yield return new WaitForSeconds (cardThrowInitialDelay);

		if (cardDef != null && cardThrowPoint != null) {
			deadCard = CreateDeadCard (cardDef, cardObject, cardTextPrefab);
			if (deadCard != null) {
				Vector3 sourcePoint = new Vector3 (cardThrowPoint.transform.position.x, cardThrowPoint.transform.position.y, cardThrowPoint.transform.position.z);
				deadCard.ThrowCard (cardThrowPoint, transform.rotation, targetPosition, 10f, null);
			}
		}
		anim.SetBool ("ThrowCard", false);

		yield return new WaitForSeconds (throwTime + 1f);
		if (deadCard != null) {
			Destroy (deadCard.gameObject);
		}
	}

	//this function creates the card
	private DeadCard CreateCard (CardDef cardDef)
	{
		if (cardDef != null && cardThrowPoint != null) {
			GameObject go = new GameObject ();
			go.name = "Card";
			DeadCard card = go.AddComponent (typeof(DeadCard)) as DeadCard;
			card.Definition = cardDef;
			card.TryBuild ();
			go.transform.position = new Vector3 (cardThrowPoint.transform.position.x, cardThrowPoint.transform.position.y, cardThrowPoint.transform.position.z);
			go.transform.rotation = new Quaternion (cardThrowPoint.transform.rotation.x, cardThrowPoint.transform.rotation.y, cardThrowPoint.transform.rotation.z, cardThrowPoint.transform.rotation.w);
			go.transform.localScale = new Vector3 (0.05f, 0.05f, 0.05f);
			go.transform.Rotate (new Vector3 (0, 180f, 0));
			return card;
		}
		return null;
	}
	
	//this function creates the DeadCard
	private DeadCard CreateDeadCard (CardDef cardDef, GameObject cardObject, Transform cardTextPrefab)
	{
		//this creates a dead card when from a DeadCard CardDef
		if (cardDef != null && cardObject != null && cardTextPrefab != null) {
			GameObject go = new GameObject ();
			go.name = "DeadCard";
			DeadCard deadCard = go.AddComponent (typeof(DeadCard)) as DeadCard;
			deadCard.Definition = cardDef;
			deadCard.cardObject = cardObject;
			deadCard.cardTextPrefab = cardTextPrefab;
			deadCard.TryBuild ();
			go.transform.position = new Vector3 (cardThrowPoint.transform.position.x, cardThrowPoint.transform.position.y, cardThrowPoint.transform.position.z);
			go.transform.rotation = new Quaternion (cardThrowPoint.transform.rotation.x, cardThrowPoint.transform.rotation.y, cardThrowPoint.transform.rotation.z, cardThrowPoint.transform.rotation.w);
			go.transform.localScale = new Vector3 (0.05f, 0.05f, 0.05f);
			go.transform.Rotate (new Vector3 (0, 180f, 0));
			return deadCard;
		}
		Debug.Log ("Create Dead Card: Null");
		return null;
	}

	//this function draws the gun
	public void DrawGun (GameObject gunObject)
	{
		SetStandardIdle ();
		if (!gunDrawn) {
			anim.SetBool ("Reset", false);
			anim.SetBool ("DrawPistol", true);
			anim.SetBool ("HolsterGun", false);
			gunDrawn = true;
			StartCoroutine (GrabGun (gunObject, GRAB_GUN_DELAY));
		}
	}
	
	//this function causes the character to wait a moment, then attach to the gun
	IEnumerator GrabGun (GameObject gunObject, float grabGunDelay)
	{
		yield return new WaitForSeconds (grabGunDelay);
		
		//attach the gun to the character
		if (gunObject != null && rightGunPos != null) {
			gunObject.transform.position = new Vector3 (rightGunPos.position.x, rightGunPos.position.y, rightGunPos.position.z);
			gunObject.transform.rotation = new Quaternion (rightGunPos.rotation.x, rightGunPos.rotation.y, rightGunPos.rotation.z, rightGunPos.rotation.w);
			gunObject.transform.parent = rightGunPos.transform;
		}
	}

	//this function draws the left gun
	public void DrawLeftGun ()
	{
		if (!leftGunDrawn) {
			anim.SetBool ("Reset", false);
			anim.SetBool ("DrawLeftPistol", true);
			anim.SetBool ("HolsterLeft", false);
			leftGunDrawn = true;
		}
	}

	//this function holsters the right gun
	public void HolsterGun ()
	{
		if (gunDrawn) {
			anim.SetBool ("HolsterGun", true);
			anim.SetBool ("DrawGun", false);
			anim.SetBool ("DrawPistol", false);
			gunDrawn = false;
		}
	}

	//this function holsters the left gun
	public void HolsterLeftGun ()
	{
		if (leftGunDrawn) {
			anim.SetBool ("HolsterLeft", true);
			anim.SetBool ("DrawLeftGun", false);
			anim.SetBool ("DrawLeftPistol", false);
			leftGunDrawn = false;
		}
	}
	
	public bool isGunDrawn ()
	{
		return gunDrawn || leftGunDrawn;
	}

	public bool isRightGunDrawn ()
	{
		return gunDrawn;
	}

	public bool isLeftGunDrawn ()
	{
		return leftGunDrawn;
	}

	//this function causes the character to aim at a target
	public void AimAt (Transform aimAtTarget, bool turnToFollow)
	{
		aimTarget = aimAtTarget;
		turnToFollowTarget = turnToFollow;
		pauseAim = false;
	}

	//this function causes the character to stop the aim process
	public void StopAim ()
	{
		aimTarget = null;
		turnToFollowTarget = false;
	}

	//this function pauses the character from aiming
	public void PauseAim ()
	{
		anim.SetBool ("StopAim", true);
		pauseAim = true;
	}

	//this function causes the character to resume aiming after an aim was paused
	public void ResumeAim ()
	{
		anim.SetBool ("StopAim", false);
		pauseAim = false;
	}

	//this function is called if the character is hit
	public void CharacterWasHit ()
	{
		anim.SetBool ("Hit", true);
	}
	
	//this function is called if the character dies
	public void CharacterWasKilled ()
	{
		strafeSpeed = 0.0f;
		strafeTargetSpeed = 0.0f;
		movementSpeed = 0.0f;
		movementTargetSpeed = 0.0f;
		charge = false;
		if (aimTarget != null) {
			transform.LookAt (aimTarget);
		}
		StopAim ();
		anim.SetBool ("Die", true);
		anim.SetFloat ("StrafeSpeed", 0.0f);
		anim.SetFloat ("Speed", 0.0f);
		anim.SetBool ("Charge", false);
		anim.SetBool ("MeleeAttack", false);
	}
	
	//this function causes the character to charge at a speed
	public void Charge (float movementSpeed)
	{
		SetStandardIdle ();
		
		//since the "Charge" animation is part of the main animation state, we do not need to reinitialize the
		//animation here.  It will reinitialize in the update function after charging to slow movement, then stop
		anim.SetBool ("Charge", true);
		charge = true;
		//to make the lerp smooth, set the initial movement speed to be the current movement before setting the new movement target		
		initialMovementSpeed = this.movementSpeed;
		movementLerpTime = 0.0f;
		movementTargetSpeed = movementSpeed;
	}

	//this function causes the character to move forward or backward
	public void Move (float movementSpeed)
	{
		SetStandardIdle ();
		charge = false;
		
		//to make the lerp smooth, set the initial movement speed to be the current movement before setting the new movement target		
		initialMovementSpeed = this.movementSpeed;
		movementLerpTime = 0.0f;
		movementTargetSpeed = movementSpeed;
	}
	
	//this function slowly adjusts the character to the new strafe speed
	public void Strafe (float newStrafeSpeed)
	{
		SetStandardIdle ();
		
		strafeLerpTime = 0.0f;
		strafeInitialSpeed = strafeSpeed;
		strafeTargetSpeed = newStrafeSpeed;
	}

	//this function causes the character to jump
	public void Jump ()
	{
		SetStandardIdle ();
		
		if (currentBaseState.nameHash == locoState) {
			anim.SetBool ("Jump", true);
		}
	}

	//this function causes the movement to slow down when the character is not turning
	public void SlowTurning ()
	{
		if (turnSpeed != 0.0f) {
			if (turnSpeed > minSpeed && !fastTurn) {
				turnSpeed -= slowDownSpeedAdjust;
			} else if (turnSpeed < -1.0f * minSpeed && !fastTurn) {
				turnSpeed += slowDownSpeedAdjust;
			} else {
				turnSpeed = 0.0f;
			}
			if (anim != null) {
				anim.SetFloat ("Direction", turnSpeed);
			}
		}
	}

	//this function slowly adjusts the angle of the character to the target angle
	public void TurnToAngle (float targetAngle)
	{
		float reverseAdjust = 1.0f;

		if (movementSpeed < -0.1f) {
			reverseAdjust = 2.0f;
		}
		float deltaAngle = Mathf.DeltaAngle (transform.localRotation.eulerAngles.y, targetAngle);
		if (deltaAngle > fastTurnAngle || deltaAngle < -1.0f * fastTurnAngle) {
			turnSpeed += fastTurnSpeedAdjust * reverseAdjust * (deltaAngle / 180.0f);
		} else if (deltaAngle > slowTurnAngle || deltaAngle < -1.0f * slowTurnAngle) {
			turnSpeed += slowTurnSpeedAdjust * reverseAdjust * (deltaAngle / 180.0f);
		} else if (turnSpeed > minSpeed && !fastTurn) {
			turnSpeed -= slowDownSpeedAdjust;
		} else if (turnSpeed < -1.0f * minSpeed && !fastTurn) {
			turnSpeed += slowDownSpeedAdjust;
		} else {
			turnSpeed = 0.0f;
		}

		//limit speed to 1 and -1
		if (turnSpeed > 1.0f) {
			turnSpeed = 1.0f;
		} else if (turnSpeed < -1.0f) {
			turnSpeed = -1.0f;
		}
		if (anim != null) {
			anim.SetFloat ("Direction", turnSpeed);
		}

	}

	//this function slowly adjusts the angle of the character to look at a target
	public void TurnToTarget (Transform target)
	{
		TurnToTarget (target, false);
	}
	
	//this function slowly adjusts the angle of the character to look at a target
	public void TurnToTarget (Transform target, bool reverse)
	{
		if (target != null) {
			Vector3 heading = target.position - transform.position;
			Quaternion rotation = Quaternion.LookRotation (heading);
			float deltaAngle;
			float reverseAdjust = 0.0f;
			float adjustSpeed = 1.0f;

			if (reverse || movementSpeed < 0) {
				deltaAngle = Mathf.DeltaAngle (rotation.eulerAngles.y, -1.0f * transform.rotation.eulerAngles.y);
				
				if (deltaAngle < 0) {
					reverseAdjust = 180.0f;
				} else {
					reverseAdjust = -180.0f;
				}
				
				if (movementSpeed < -0.1f) {
					adjustSpeed = 2.0f;
				}
							
				deltaAngle = deltaAngle + reverseAdjust;
			} else {
				deltaAngle = rotation.eulerAngles.y - transform.rotation.eulerAngles.y;
			}

			if (deltaAngle > 180.0f) {
				deltaAngle = (-1.0f * (360.0f - deltaAngle));				
			} else if (deltaAngle < -180.0f) {
				deltaAngle = (360.0f + deltaAngle);
			} 
			
			if (deltaAngle > fastTurnAngle || deltaAngle < -1.0f * fastTurnAngle) {
				turnSpeed += fastTurnSpeedAdjust * adjustSpeed * (deltaAngle / 180.0f);
			} else if (deltaAngle > slowTurnAngle || deltaAngle < -1.0f * slowTurnAngle) {
				turnSpeed += slowTurnSpeedAdjust * adjustSpeed * (deltaAngle / 180.0f);
			} else if (turnSpeed > minSpeed && !fastTurn) {
				turnSpeed -= slowDownSpeedAdjust;
			} else if (turnSpeed < -1.0f * minSpeed && !fastTurn) {
				turnSpeed += slowDownSpeedAdjust;
			} else {
				turnSpeed = 0.0f;
			}
			
			//limit speed to 1 and -1
			if (turnSpeed > 1.0f) {
				turnSpeed = 1.0f;
			} else if (turnSpeed < -1.0f) {
				turnSpeed = -1.0f;
			}
			
			lastYRotation = deltaAngle;
			
			if (anim != null) {
				anim.SetFloat ("Direction", turnSpeed);
			}
		}
	}
	
	//this function performs a rapid rotation to the right or left
	public void FastTurnRotate (float rotateAmount)
	{
		if (turnSpeed > 0.0f) {
			transform.Rotate (new Vector3 (0, rotateAmount, 0));
		} else if (turnSpeed < 0.0f) {
			transform.Rotate (new Vector3 (0, -1.0f * rotateAmount, 0));
		}
	}
	
	//this function calculates the angle of the character to look at a target without turning
	public float GetAngleToTarget (Transform target, bool reverse)
	{
		Vector3 heading = target.position - transform.position;
		Quaternion rotation = Quaternion.LookRotation (heading);
		float deltaAngle;
		float reverseAdjust = 0.0f;
		
		if (reverse) {
			deltaAngle = -(-1.0f * rotation.eulerAngles.y - transform.rotation.eulerAngles.y);
			reverseAdjust = 180.0f;
		} else {
			deltaAngle = rotation.eulerAngles.y - transform.rotation.eulerAngles.y;
		}

		if (deltaAngle > 180.0f) {
			deltaAngle = (-1.0f * (360.0f - deltaAngle));
		} else if (deltaAngle < -180.0f) {
			deltaAngle = (360.0f + deltaAngle);
		}

		if (deltaAngle >= 0) {
			return deltaAngle - reverseAdjust;
		} else {
			return deltaAngle + reverseAdjust;
		}
	}

	//this function returns true/false if the character is turning
	public bool isTurning ()
	{
		return !(turnSpeed == 0.0f);
	}
	
	//this function sets the turn speed to be fast or not
	public void SetFastTurn (bool fastTurn)
	{
		this.fastTurn = fastTurn;
	}
	
	//this function gets if the turn speed is fast or not
	public bool GetFastTurn ()
	{
		return fastTurn;
	}

	//this function causes the character to stop any movement
	public void StopMovement ()
	{
		Move (0.0f);
		Strafe (0.0f);
	}
	
	//this function returns true/false if the character is moving
	public bool IsMovementStopped ()
	{
		return turnSpeed == 0.0f && movementSpeed == 0.0f;
	}
	
	//This function returns the movement speed for this frame
	public float GetMovementSpeed ()
	{
		return movementSpeed;
	}
	
	//this function starts a melee attack with the claws
	public void StartMeleeAttack ()
	{
		anim.SetBool ("Charge", true);
		charge = true;
		anim.SetBool ("MeleeAttack", true);
	}

	//this function stops a melee attack with the claws
	public void StopMeleeAttack ()
	{
		anim.SetBool ("MeleeAttack", false);
	}

	//this function aims the character's gun at a target
	public void AimAtTarget (Transform target)
	{
		if (gunDrawn) {			
			aimTarget = target;
			pauseAim = false;

			Vector3 heading = target.position - transform.position;
			Quaternion rotation = Quaternion.LookRotation (heading);
			float deltaAngle = rotation.eulerAngles.y - transform.rotation.eulerAngles.y;
			
			if (deltaAngle > 180.0f) {
				deltaAngle = (-1.0f * (360.0f - deltaAngle));				
			} else if (deltaAngle < -180.0f) {
				deltaAngle = (360.0f + deltaAngle);
			} 

			//now we can determine if the body angle is within the appropriate range for the aim angle to be turned on
			if (deltaAngle <= maxAimAngle && deltaAngle >= -1.0f * maxAimAngle) {
				aimingAtTarget = true;
				rightGunAimPoint.LookAt (target);
				if (leftGunDrawn && leftGunAimPoint != null) {
					leftGunAimPoint.LookAt (target);
				}
			} else {
				aimingAtTarget = false;
			}
		}
	}
	
	//this function aims the character's gun at the absolute rotation
	public void RotateAim (float xRotation, float yRotation)
	{
		aimingAtTarget = false;
		rightGunAimPoint.Rotate (new Vector3 (xRotation, yRotation, 0));
		if (leftGunDrawn && leftGunAimPoint != null) {
			leftGunAimPoint.Rotate (new Vector3 (xRotation, yRotation, 0));
		}
	}

	IEnumerator AnimationTest ()
	{
		yield return new WaitForSeconds (4f);
		DrawGun (null);

		yield return new WaitForSeconds (1f);
		Strafe (-1.0f);
		yield return new WaitForSeconds (2f);
		Strafe (1.0f);
		yield return new WaitForSeconds (2f);
		Strafe (0.0f);
	}
	
	//this function gets the specified child of a gameObject based on its tag
	public Transform getChildByTag (GameObject gameObject, string tag)
	{
		Transform[] childrenTransforms;

		childrenTransforms = gameObject.GetComponentsInChildren<Transform> ();
		
		foreach (Transform childTransform in childrenTransforms) {
			if (childTransform.tag == tag) {
				return childTransform;
			}
		}
		
		return null;
	}

	
	//this function resets the transform of the static character back to the local position zero
	public void  ResetPositionAndRotation ()
	{
		transform.localPosition = new Vector3 (0, 0, 0);
		transform.localEulerAngles = new Vector3 (0, 0, 0);
	}
}
