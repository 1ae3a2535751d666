/*
 * Animates a humanoid through an Animator. FixedUpdate eases the StrafeSpeed parameter toward the
 * value given to Strafe and mirrors layer states into flags. OnAnimatorIK blends the right hand
 * onto gunAimPos while the right-arm layer is in Aim, and toward gunRecoilPos during a shot. Start
 * raises the layer weights and launches a fixed timed sequence of draw, strafe and stop.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class EnemyStrafeScript : MonoBehaviour {

	/// <summary>
	/// Compared with nameHash from layer 0 or layer 2 in FixedUpdate.
	/// </summary>
	private static int idleState = Animator.StringToHash("Base Layer.Idle");
	private static int locoState = Animator.StringToHash("Base Layer.Locomotion");
	private static int jumpState = Animator.StringToHash("Base Layer.Jump");
	private static int jumpDownState = Animator.StringToHash("Base Layer.JumpDown");
	private static int fallState = Animator.StringToHash("Base Layer.Fall");
	private static int rollState = Animator.StringToHash("Base Layer.Roll");
	private static int waveState = Animator.StringToHash("Layer2.Wave");
	private static int drawGunState = Animator.StringToHash("RightArm.Draw2");
	private static int holsterGunState = Animator.StringToHash("RightArm.Holster");
	private static int shootGunState = Animator.StringToHash("RightArm.Shoot");
	private static int aimGunState = Animator.StringToHash("RightArm.Aim");
	private static int dieState = Animator.StringToHash("Base Layer.Die");
	private static int hitState = Animator.StringToHash("Base Layer.Hit");
	
	public Transform gunAimPos;
	public Transform gunRecoilPos;

	private Transform startPosition;
	private Transform endPosition;
	
	private float strafeStartTime;
	private float strafeStopTime;
	
	private float aimStartTime;
	private float aimStopTime;
	
	private float shootStartTime;
	private float shootStopTime;
	
	private float strafeTargetSpeed;
	private float strafeLerpTime;
	
	private Animator anim;
	private AnimatorStateInfo currentBaseState;
	private AnimatorStateInfo rightArmLayerState;
	private CapsuleCollider col;
	
	private bool gunDrawn = false;
	private bool aiming = false;
	private bool shooting = false;
	private bool recoil = false;
	
	private bool isDead = false;
	private bool isHit = false;
	private bool stopAim = false;
	
	public float animSpeed = 1.5f;
	public float strafeSmoother = 8f;
	public float aimSmoother = 2f;
	public float shootStartSmoother = 30f;
	public float shootStopSmoother = 10f;
	
	private float strafeLeftSpeed = 0f;
	private float strafeRightSpeed = 0f;
	private float strafeSpeed;

	private bool startStrafeLeft = false;
	private bool stopStrafeLeft = false;
	
	private bool startStrafeRight = false;
	private bool stopStrafeRight = false;
	
	private float aimIKWeight = 0f;

	// Use this for initialization
	void Start () {
	
		anim = GetComponent<Animator>();
		col = GetComponent<CapsuleCollider>();
		
		// Full weight is applied only to layers that exist.
		if ( anim.layerCount >= 2 ) {
			anim.SetLayerWeight ( 1, 1 );
		}

		if ( anim.layerCount >= 3 ) {
			anim.SetLayerWeight ( 2, 1 );
		}
		
		StartCoroutine ( "EnemyAnimation" );
	}
	
	void OnAnimatorIK () {
		
		if ( aiming && !stopAim ) {
			aimStopTime = 0f;
			// The lerp factor grows by deltaTime * aimSmoother per IK pass, and Lerp clamps it at
			// 1. With aimSmoother 2, the hand reaches full weight after about 0.5 s of aiming.
			aimIKWeight = Mathf.Lerp ( aimIKWeight, 1.0f, aimStartTime );
			
			anim.SetIKPositionWeight ( AvatarIKGoal.RightHand, aimIKWeight );
			anim.SetIKRotationWeight ( AvatarIKGoal.RightHand, aimIKWeight );
			
			aimStartTime += Time.deltaTime * aimSmoother;
			
			// Example: with shootStartSmoother 30 and a deltaTime of 0.016, the factor grows 0.48
			// per call, so the hand reaches the recoil pose in about 3 calls. The return eases
			// back at 10 per second, taking about 0.1 s.
			if ( gunRecoilPos != null && ( shooting || recoil ) ) {
					
				if ( shooting ) {
					shootStopTime = 0f;
					
					anim.SetIKPosition( AvatarIKGoal.RightHand, Vector3.Lerp ( gunAimPos.position, gunRecoilPos.position, shootStartTime ) ) ;
					anim.SetIKRotation( AvatarIKGoal.RightHand,  Quaternion.Lerp ( gunAimPos.rotation, gunRecoilPos.rotation, shootStartTime ) );
					
					shootStartTime += Time.deltaTime * shootStartSmoother;
				} else {
					shootStartTime = 0f;
					
					anim.SetIKPosition( AvatarIKGoal.RightHand, Vector3.Lerp ( gunRecoilPos.position, gunAimPos.position, shootStopTime ) ) ;
					anim.SetIKRotation( AvatarIKGoal.RightHand,  Quaternion.Lerp ( gunRecoilPos.rotation, gunAimPos.rotation, shootStopTime ) );
					
					shootStopTime += Time.deltaTime * shootStopSmoother;
				}
			} else if ( gunAimPos != null ) {
				anim.SetIKPosition( AvatarIKGoal.RightHand, gunAimPos.position ) ;
				anim.SetIKRotation( AvatarIKGoal.RightHand, gunAimPos.rotation );
			}
		} else {
			// The applied weights drop to 0 at once, while aimIKWeight only eases down, so the
			// next aim begins from whatever value remains.
			aimStartTime = 0f;
			aimIKWeight = Mathf.Lerp ( aimIKWeight, 0f, aimStopTime );
			
			anim.SetIKPositionWeight ( AvatarIKGoal.RightHand, 0f );
			anim.SetIKRotationWeight ( AvatarIKGoal.RightHand, 0f );
			
			aimStopTime += Time.deltaTime * aimSmoother;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void FixedUpdate () {
		
		anim.speed = animSpeed;
		currentBaseState = anim.GetCurrentAnimatorStateInfo ( 0 );
		
		if ( anim.layerCount >= 3 ) {
			rightArmLayerState = anim.GetCurrentAnimatorStateInfo ( 2 );
		}
		
		// Lerp with a factor of 1 returns the target exactly, so the exact equality eventually
		// holds. Example: with Strafe(1) from 0, strafeSmoother 8 and a 0.02 fixed step, the
		// factor goes 0, 0.16, 0.32 and so on, reaching 1 within about 8 steps.
		if ( strafeSpeed != strafeTargetSpeed ) {
			strafeSpeed = Mathf.Lerp ( strafeSpeed, strafeTargetSpeed, strafeLerpTime );
			strafeLerpTime += Time.deltaTime * strafeSmoother;
			
			anim.SetBool ( "Strafe", true );
			
			anim.SetFloat ( "StrafeSpeed", strafeSpeed );
		} else if ( strafeSpeed == 0 ) {
			anim.SetBool ( "Strafe", false );
		}
		
		// With fewer than 3 layers, rightArmLayerState keeps its default value and is never read
		// from the Animator.
		if ( rightArmLayerState.nameHash == aimGunState ) {
			aiming = true;
		} else {
			aiming = false;
		}
		
		// Each trigger-like bool is cleared on the first frame its state is seen. isDead and isHit
		// keep Die and Hit from being cleared again.
		if ( rightArmLayerState.nameHash == shootGunState && shooting ) {
			shooting = false;
			anim.SetBool ( "Shoot", false );
		}

		if ( currentBaseState.nameHash == dieState && !isDead ) {
			anim.SetBool ( "Die", false );
			isDead = true;
		}
		
		if ( currentBaseState.nameHash == hitState && !isHit ) {
			anim.SetBool ( "Hit", false );
			isHit = true;
		}

		// Returning to Idle re-arms the Hit reset for the next hit.
		if ( currentBaseState.nameHash == idleState && isHit ) {
			isHit = false;
		}
	}

	IEnumerator ShootGunAnimation () {

		// The shooting phase lasts 0.1 s and recoil 0.3 s; both flags select branches in
		// OnAnimatorIK. Stopped aiming or death skips the shot.
		if ( !stopAim && !isDead ) {
						shooting = true;
						yield return new WaitForSeconds ( 0.1f );
						shooting = false;
			
						recoil = true;
						yield return new WaitForSeconds ( 0.3f );
						recoil = false;
				}
	}

	public void ShootGun () {
		if ( gunDrawn ) {
			// Has no effect unless DrawGun has run.
			StartCoroutine ( "ShootGunAnimation" );
		}
	}
	
	public void DrawGun () {
		if ( !gunDrawn ) {
			Debug.Log ( "Draw Gun" );
			anim.SetBool( "DrawGun", true );
			anim.SetBool ( "HolsterGun", false );
			gunDrawn = true;
		}
	}
	
	public void HolsterGun(){
		if ( gunDrawn ) {
			Debug.Log ( "Holster Gun" );
			anim.SetBool ( "HolsterGun", true );
			anim.SetBool( "DrawGun", false );
			gunDrawn = false;
		}
	}
	
	public void StopAim(){
		anim.SetBool ( "StopAim", true );
		stopAim = true;
	}
	
	public void ResumeAim(){
		anim.SetBool ( "StopAim", false );
		stopAim = false;
	}
	
	public void WasHit(){}
	public void WasKilled(){}
	
	public void Strafe(float newStrafeSpeed){
		// Resetting the factor restarts the easing from the current speed.
		strafeLerpTime = 0f;
		strafeTargetSpeed = newStrafeSpeed;
	}
	
	/// <summary>
	/// Timeline from Start: draw at 4 s, strafe at -1 at 5 s, +1 at 7 s, and stop at 9 s.
	/// </summary>
	IEnumerator EnemyAnimation () {
		yield return new WaitForSeconds ( 4f );
		
		DrawGun ();
		
		yield return new WaitForSeconds ( 1.0f );
		
		Strafe ( -1.0f );
		
		yield return new WaitForSeconds ( 2.0f );
		
		Strafe ( 1.0f );
		
		yield return new WaitForSeconds ( 2.0f );
		
		Strafe ( 0.0f );
	}
}
