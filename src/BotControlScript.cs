/*
 * Drives a humanoid Animator from keyboard and mouse in FixedUpdate. The axes feed Speed and
 * Direction, Fire2 toggles draw and holster, Fire1 starts a timed shoot-and-recoil coroutine, x
 * and z trigger Die and Hit, and comma and period strafe. Each step it reads the base and
 * right-arm layer states, clears one-shot bools once their state is entered, and resizes the
 * capsule from animation curves. OnAnimatorIK then blends the right hand toward the gun aim and
 * recoil transforms, using flags that FixedUpdate and ShootGun set.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof (CapsuleCollider))]
[RequireComponent(typeof (Rigidbody))]
[RequireComponent(typeof (Animator))]

public class BotControlScript : MonoBehaviour
{
	//animator states
	static int idleState = Animator.StringToHash("Base Layer.Idle");
	/// <summary>
	/// These hashes are compared with nameHash, so each string must match the controller's layer
	/// and state path exactly.
	/// </summary>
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
	static int dieState = Animator.StringToHash("Base Layer.Die");
	static int hitState = Animator.StringToHash("Base Layer.Hit");

	[System.NonSerialized] public float lookWeight;						// the amount to transition when using head look
	[System.NonSerialized] public Transform enemy; 						// the enemy target

	//gun positions
	public Transform gunAimPos;											// the gun's aim position reference
	public Transform gunRecoilPos;										// the gun's shooting position reference
	public bool useCurves;												// used to controll if you allow the character to use curves to controll some actions

	/// <summary>
	/// The start and stop "times" below are Lerp factors that grow by deltaTime times a smoother.
	/// With strafeSmoother 8 and a 0.02 s step they grow by 0.16 per step and reach 1 after about 7
	/// steps.
	/// </summary>
	float strafeStartTime = 0;											// used to controll the time to strafe left and right
	float strafeStopTime = 0;											// used to controll the time to stop strafing
	float strafeLeftStartTime = 0;										// used to controll the time to strafe left
	float strafeLeftStopTime = 0;										// used to controll the time to stop strafing left
	float strafeRightStartTime = 0;										// used to controll the time to strafe right
	float strafeRightStopTime = 0;										// used to controll the time to stop strafing right
	float aimStartTime = 0;												// used to controll the time to aim right
	float aimStopTime = 0;												// used to controll the time to stop aiming
	float shootStartTime = 0;											// used to controll the time to shoot my gun
	float shootStopTime = 0;											// used to controll the time to stop shooting my gun

	public float animSpeed = 1.5f;										// a public setting for overall animator animation speed
	public float lookSmoother = 3f;										// a smoothing setting for when rotating the character
	public float strafeSmoother = 8.0f;									// used to make strafing transitions smooth
	public float aimSmoother = 2f;	    								// used to make transitions from not aiming to aiming smooth
	public float shootStartSmoother = 30f;								// used to make transitions from aiming to shooting smooth
	public float shootStopSmoother = 10f;	    						// used to make transitions from shooting back to aiming smooth
	
	Animator anim;														// a reference to the animator on the character
	AnimatorStateInfo currentBaseState;									// a reference to the current state of the animator, used for base layer
	AnimatorStateInfo layer2CurrentState;								// a reference to the current state of the animator, used for layer 2
	AnimatorStateInfo rightArmLayerState;								// a reference to the current state of the animator, used for the right arm layer
	CapsuleCollider col;												// a reference to the capsule collider of the character

	bool gunDrawn = false;												// used to set our geometry as active or not, as well as control the draw and holster functions
	bool aiming = false;												// used to check if the character is aiming
	bool shooting = false;												// used to check if character is shooting
	bool recoil = false;												// used to check if character is recoiling
	bool isDead = false;												// used to check if character is dead
	bool isHit = false;													// used to check if character is hit
	bool stopAim = false;												// used to check when to stop aiming
	float strafeLeftSpeed = 0; 											// used to hold strafe left speed
	float strafeRightSpeed = 0;											// used to hold strafe right speed
	float strafeSpeed = 0;												// used to hold strafe speed
	bool startStrafeLeft = false;										// used to start strafing left
	bool stopStrafeLeft = false;										// used to stop strafing left
	bool startStrafeRight = false;										// used to start strafing right
	bool stopStrafeRight = false;										// used to stop strafing right
	float aimIKWeight;													// holds the IK weight

	/// <summary>
	/// A layer weight is set only if that layer exists, which keeps the index in range on
	/// controllers with fewer layers.
	/// </summary>
	void Start ()
	{
		//initialising reference variables
		anim = GetComponent<Animator>();					  		
		col = GetComponent<CapsuleCollider>();				
		if(anim.layerCount >= 2)
			anim.SetLayerWeight(1,1);
		if(anim.layerCount >= 3)
			anim.SetLayerWeight(2,1);
	}
	
	/*
	 * OnAnimatorIK is used to adjust the right hand position when aiming
	 */	
	void OnAnimatorIK ()
	{
		//if we are aiming, and haven't stopped
		if(aiming && !stopAim)
		{
			// Resetting the stop factor means the next release blends out from the start.
			aimStopTime = 0;
			
			//set the weight of the ik aiming smoothly
			aimIKWeight = Mathf.Lerp(aimIKWeight, 1, aimStartTime);
			anim.SetIKPositionWeight (AvatarIKGoal.RightHand, aimIKWeight);
			anim.SetIKRotationWeight (AvatarIKGoal.RightHand, aimIKWeight);
			aimStartTime += Time.deltaTime * aimSmoother;
			
			//if we have a recoil point specified
			if(gunRecoilPos != null)
			{
				//if we are to shoot, or we are currently recoiling
				if(shooting || recoil)
				{
					//do the smooth shooting pose thing
					if(shooting)
					{
						// While shooting, the hand moves from the aim pose to the recoil pose. At
						// 30 per second the factor reaches 1 in about 0.03 s, well inside the 0.1
						// s that ShootGun keeps the flag set.
						shootStopTime = 0;
						anim.SetIKPosition (AvatarIKGoal.RightHand, 
						                    Vector3.Lerp(gunAimPos.position, gunRecoilPos.position, shootStartTime));
						
						anim.SetIKRotation (AvatarIKGoal.RightHand, 
						                    Quaternion.Lerp(gunAimPos.rotation, gunRecoilPos.rotation, shootStartTime));
						shootStartTime += Time.deltaTime * shootStartSmoother;
					}
					else
					{
						// During recoil the hand returns toward the aim pose at 10 per second,
						// about 0.1 s, within the 0.3 s recoil window.
						shootStartTime = 0;
						anim.SetIKPosition (AvatarIKGoal.RightHand, 
						                    Vector3.Lerp(gunRecoilPos.position, gunAimPos.position, shootStopTime));
						
						anim.SetIKRotation (AvatarIKGoal.RightHand, 
						                    Quaternion.Lerp(gunRecoilPos.rotation, gunAimPos.rotation, shootStopTime));
						shootStopTime += Time.deltaTime * shootStopSmoother;
					}
				}
				else
				{
					//manage the ik positioning of the right hand based on where we want the arm to be when aiming
					if(gunAimPos != null)
					{
						anim.SetIKPosition (AvatarIKGoal.RightHand, gunAimPos.position);
						anim.SetIKRotation (AvatarIKGoal.RightHand, gunAimPos.rotation);
					}
				}
			}
			else
			{
				//manage the ik positioning of the right hand based on where we want the arm to be when aiming
				if(gunAimPos != null)
				{
					anim.SetIKPosition (AvatarIKGoal.RightHand, gunAimPos.position);
					anim.SetIKRotation (AvatarIKGoal.RightHand, gunAimPos.rotation);
				}
			}
		}
		else
		{
			// When not aiming, the start factor is reset so that the next aim blends in again, and
			// the IK weights blend out to zero.
			aimStartTime = 0;
			
			//set the weight of the ik aiming smoothly
			aimIKWeight = Mathf.Lerp(aimIKWeight, 0, aimStopTime);
			anim.SetIKPositionWeight (AvatarIKGoal.RightHand, aimIKWeight);
			anim.SetIKRotationWeight (AvatarIKGoal.RightHand, aimIKWeight);
			aimStopTime += Time.deltaTime * aimSmoother;
		}
	}

	
	/*
	 * FixedUpdate is where we take in our user input, and control all aspects of the character
	 * We set aiming states as well
	 */
	void FixedUpdate ()
	{
		//grab the axis input from unity
		float h = Input.GetAxis("Horizontal");
		float v = Input.GetAxis("Vertical");
		
		//set features of the animator based on user input and speed settings
		anim.SetFloat("Speed", v);
		anim.SetFloat("Direction", h); 
		anim.speed = animSpeed;
		anim.SetLookAtWeight(lookWeight);
		
		//grab the current state of the character, based on what state will be set in the anim controller
		currentBaseState = anim.GetCurrentAnimatorStateInfo(0);
		// The right-arm layer is read from index 1, but only when that layer exists.
		if(anim.layerCount >= 2)
			rightArmLayerState = anim.GetCurrentAnimatorStateInfo(1);
		if(anim.layerCount >= 3)
			layer2CurrentState = anim.GetCurrentAnimatorStateInfo(2);
		
		//on Fire2
		if(Input.GetButtonDown("Fire2"))
		{
			//holster the gun
			if(gunDrawn)
			{
				Debug.Log("Holster Gun");
				// Both bools are set in opposite directions so that the controller never sees a
				// draw and a holster request together.
				anim.SetBool("HolsterGun", true);
				anim.SetBool("DrawGun", false);
				gunDrawn = false;
			}
			//draw the gun
			else
			{
				Debug.Log("Draw Gun");
				anim.SetBool("DrawGun", true);
				anim.SetBool("HolsterGun", false);
				gunDrawn = true;
			}
		}
		
		//shoot the gun
		if(Input.GetButtonDown("Fire1") && gunDrawn)
		{
			// Started by name, so each press runs a new, separate instance.
			StartCoroutine("ShootGun");
		}
		
		//die
		if(Input.GetKeyUp("x") && !isDead)
		{
			Debug.Log("Die");
			// Stopping the aim first releases the hand IK before the death animation plays.
			StopAim();
			
			anim.SetBool("Die", true);
		}
		
		//if hit
		if(Input.GetKeyUp("z") && !isHit)
		{
			Debug.Log("Hit");
			anim.SetBool("Hit", true);
		}
		
		//if we want to strafe left
		if(Input.GetKey(","))
		{
			// Each strafe branch resets the other direction's factor, so a switch blends from the
			// current speed. strafeSpeed stays between -1 and 1.
			strafeStopTime = 0;
			strafeRightStartTime = 0;
			
			strafeSpeed = Mathf.Lerp(strafeSpeed, -1.0f, strafeLeftStartTime);
			strafeLeftStartTime += Time.deltaTime * strafeSmoother;
			
			anim.SetBool("Strafe", true);
		}
		//if we want to strafe right
		else if(Input.GetKey("."))
		{
			strafeStopTime = 0;
			strafeLeftStartTime = 0;

			strafeSpeed = Mathf.Lerp(strafeSpeed, 1.0f, strafeRightStartTime);
			strafeRightStartTime += Time.deltaTime * strafeSmoother;
			
			anim.SetBool("Strafe", true);
		}
		//otherwise stop strafing
		else
		{
			strafeLeftStartTime = 0;
			strafeRightStartTime = 0;
			
			strafeSpeed = Mathf.Lerp(strafeSpeed, 0.0f, strafeStopTime);
			strafeStopTime += Time.deltaTime * strafeSmoother;
			
			anim.SetBool("Strafe", false);
		}
		
		//set the strafe speed
		anim.SetFloat("StrafeSpeed",strafeSpeed);

		//check if we are aiming
		if(rightArmLayerState.nameHash == aimGunState)
			aiming = true;
		else
			aiming = false;
		
		//check if we are shooting
		if(rightArmLayerState.nameHash == shootGunState && shooting)
		{
			// Once the shoot state is reached, the flag and the Shoot bool are cleared so the shot
			// does not repeat.
			Debug.Log("Reset Gun");
			shooting = false;
			anim.SetBool("Shoot", false);
		}
		
		//check each state if our flags don't match
		if(currentBaseState.nameHash == dieState && !isDead)
		{
			// Die is cleared on entering the state so it fires once; isDead then blocks the x key,
			// and nothing in this class resets it.
			anim.SetBool("Die", false);
			isDead = true;
		}
		if(currentBaseState.nameHash == hitState && !isHit)
		{
			// Hit is likewise a one-shot; isHit goes back to false only when the base layer
			// reaches Idle.
			anim.SetBool("Hit", false);
			isHit = true;
		}
		
		//if idle, and hit, then remove hit flag
		if(currentBaseState.nameHash == idleState && isHit)
		{
			isHit = false;
		}
		
		//if we are locomoting
		if(currentBaseState.nameHash == locoState)
		{
			// Jumping is allowed only from Locomotion, and this state also turns aiming back on.
			if(Input.GetButtonDown("Jump"))
			{
				anim.SetBool("Jump", true);
			}

			//reset aiming
			ResumeAim();
		}

		//else if we are jumping
		else if(currentBaseState.nameHash == jumpState)
		{
			//stop aiming
			StopAim();
			
			//if not transitioning
			if(anim.IsInTransition(0) == false)
			{
				//if we are using curves
				if(useCurves == true)
				{
					//change the size of the hit collider as it jumps
					col.height = anim.GetFloat("ColliderHeight");
				}
				// Jump is cleared only after the transition into the jump has finished.
				anim.SetBool("Jump", false);
			}

			//match the root to the ground below when it is far enough away
			Ray ray = new Ray(transform.position + Vector3.up, -Vector3.up);
			RaycastHit hitInfo = new RaycastHit();
			if (Physics.Raycast(ray, out hitInfo))
			{
				if(hitInfo.distance > 1.75f)
				{
					anim.MatchTarget(hitInfo.point, Quaternion.identity, AvatarTarget.Root,
					                 new MatchTargetWeightMask(new Vector3(0, 1, 0), 0), .35f, .5f);
				}
			}
		}
		
		//jump down
		else if(currentBaseState.nameHash == jumpDownState)
		{
			//stop aiming
			StopAim();
			
			//change the size of the hit collider as it jumps down
			col.center = new Vector3(0, anim.GetFloat("ColliderY"), 0);
		}
		
		//fall
		else if(currentBaseState.nameHash == fallState)
		{
			//change the hit collider size based on the animation collider settings for fall state
			col.height = anim.GetFloat("ColliderHeight");
		}
		
		//roll
		else if(currentBaseState.nameHash == rollState)
		{
			//if not transitioning
			if(anim.IsInTransition(0) == false)
			{
				if(useCurves == true)
				{
					//change the hit collider size based on the animation collider settings for roll state
					col.height = anim.GetFloat("ColliderHeight");
				}
				
				// Unlike the height, the centre is set whether or not useCurves is true.
				col.center = new Vector3(0, anim.GetFloat("ColliderY"), 0);
			}
		}

		//idle
		else if(currentBaseState.nameHash == idleState)
		{
			//waving state
			if(Input.GetButtonUp("Jump"))
			{
				// Releasing Jump while idle triggers a wave.
				anim.SetBool("Wave", true);
			}
		}

		//layer 2 state
		if(layer2CurrentState.nameHash == waveState)
		{
			anim.SetBool("Wave", false);
		}
	}

	/*
	 * ShootGun will pretend to shoot the gun, by transitioning to the shoot state and the recoil state
	 */
	IEnumerator ShootGun()
	{
		//if we are not stopped aiming, and not dead
		if(!stopAim && !isDead)
		{
			//animation controlling
			Debug.Log("Shoot Gun");
			// Shoots only while aiming is allowed and the character is alive. The flag stays true
			// for 0.1 s, then recoil for 0.3 s, and OnAnimatorIK reads both.
			shooting = true;
			anim.SetBool("Shoot", true);
			yield return new WaitForSeconds(0.1f);
			
			shooting = false;
			recoil = true;
			yield return new WaitForSeconds(0.3f);
			
			recoil = false;
		}
	}

	/*
	 * StopAim will tell the anim controller to stop aiming for the character
	 */
	void StopAim()
	{
		// Sets both the controller bool and the local flag, which OnAnimatorIK and ShootGun check.
		anim.SetBool("StopAim", true);
		stopAim = true;
	}

	/*
	 * ResumeAim will tell the anim controller to keep aiming for the character
	 */
	void ResumeAim()
	{
		anim.SetBool("StopAim", false);
		stopAim = false;
	}
}
