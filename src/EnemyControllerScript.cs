/*
 * Runs one shooter-game character, either an enemy or a bystander. Each frame it measures the
 * distance from the model to a target, activates or deactivates by distance, draws the gun and
 * schedules repeating shots with Invoke, and drives idle, move and strafe states through a
 * CharacterAnimationScript. Shots are raycasts that report hits or misses to the player by
 * SendMessage. Incoming BodyWasHit and HeadWasHit messages lower health or penalize shooting an
 * innocent. Points go to the ScoreText object and appear as a fading label that Update animates.
 * Subclasses hook in through the virtual On* methods, and OnControllerComplete hands the model to
 * a chained controller.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Every sound is played through the component's audio property, so an AudioSource must be present.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class EnemyControllerScript : MonoBehaviour {

	/// <summary>
	/// These are the values of movementState, which OnMovement switches on; IsAtMovementTarget
	/// counts only the idle state as having arrived.
	/// </summary>
	private const int MOVEMENT_STATE_IDLE = 0;
	private const int MOVEMENT_STATE_MOVE = 1;
	private const int MOVEMENT_STATE_STRAFE_RIGHT = 2;
	private const int MOVEMENT_STATE_STRAFE_LEFT = 3;

	/// <summary>
	/// These are the Lerp endpoints for the points label scale, with t = 100/distanceToTarget
	/// clamped by Lerp to [0,1]. Any distance of 100 or less gives 0.35; at distance 200, t is 0.5
	/// and the scale is 0.2.
	/// </summary>
	private const float POINTS_TEXT_CLOSE_SCALE = 0.05f;
	private const float POINTS_TEXT_FAR_SCALE = 0.35f;

	public GameObject enemyModel;
	public Transform target;
	public GameObject deathEffect;
	public float deathEffectDelay = 1.0f;
	/// <summary>
	/// When this controller completes, OnControllerComplete starts this controller on the same
	/// model; if it is null, destroyOnComplete decides whether this object is destroyed.
	/// </summary>
	public EnemyControllerScript nextMovementController;
	public bool destroyOnComplete;
	public EnemyControllerScript.EnemyType enemyType;
	/// <summary>
	/// Only applied when Activate is called with useActivateDelay true; StartActivate zeroes it, so
	/// later activations happen at once.
	/// </summary>
	public float startDelay;
	/// <summary>
	/// Activation at 10 or less and deactivation above 15 leave a gap, so a target near one
	/// threshold does not toggle the controller every frame.
	/// </summary>
	public float activateTargetDistance = 10.0f;
	public float drawGunDistance = 10.0f;
	public float deactivateTargetDistance = 15.0f;
	/// <summary>
	/// Serves both as the arrival radius and as how far past the closest approach the character may
	/// drift before counting as arrived.
	/// </summary>
	public float movementTargetTriggerDistance = 0.3f;
	public float minTurnToTargetDistance = 1.0f;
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
	public bool playHitSounds;
	public AudioClip[] hitSounds;
	public AudioClip dieSound;
	/// <summary>
	/// These are seconds from DrawGun to death; Die uses them to choose quick, standard or slow
	/// points.
	/// </summary>
	public float quickShotTime = 2.0f;
	public float slowShotTime = 5.0f;
	public int quickShotPoints = 200;
	public int standardShotPoints = 100;
	public int slowShotPoints = 50;
	public int headShotBonus = 50;
	/// <summary>
	/// Reduced by baseDamage or baseDamage*headDamageMultiplier; with the defaults, two body hits
	/// (1 each) or one head hit (2) bring it to 0.
	/// </summary>
	public float health = 2;
	public float headDamageMultiplier = 2;
	public AudioClip gunshotSound;
	public float baseDamage = 1;
	public AudioClip deathEffectSound;
	public Transform pointsTextPrefab;

	// Local Properties
	private CharacterAnimationScript characterAnimation;
	private Transform rightGunAimPoint;
	/// <summary>
	/// Set by Hit and added into calculateShootInterval; fireShot zeroes it.
	/// </summary>
	private float hitDelay;
	/// <summary>
	/// Set by Hit as extra aim spread; fireShot applies it to one shot and then zeroes it.
	/// </summary>
	private float hitError;
	/// <summary>
	/// Zero except after the shot that empties the magazine, when it holds reloadDelay.
	/// </summary>
	private float currentReloadDelay;
	private int bulletsLeft;
	/// <summary>
	/// Increases with each shot and is passed to fireShot, so calcAimError can widen the spread of
	/// the first two shots.
	/// </summary>
	private int shotCount;
	private RaycastHit hit;
	/// <summary>
	/// Stays true until DrawGun; while true, hits and death score a -100 penalty instead of damage
	/// or kill points.
	/// </summary>
	private bool innocent = true;
	private Transform gunSmoke;
	private ParticleEmitter gunSmokeEmitter;
	private Transform muzzleFlash;
	private float distanceToTarget;
	private float distanceToMovementTarget;
	private bool activated;
	private bool shooting;
	private bool isDead;
	private bool reachedMovementTarget;
	private bool minTargetDistanceSet;
	/// <summary>
	/// Closest distance to the current movement target seen since the target was set;
	/// ReachedMovementTarget uses it to detect an overshoot.
	/// </summary>
	private float minTargetDistance;
	private bool controllerStopped;
	private bool stopShooting;
	private Transform pointsText;
	private Transform oldPointsText;
	private TextMesh pointsTextMesh;
	/// <summary>
	/// Fades by 0.4 per second, so a label starting at alpha 1 disappears after 2.5 seconds.
	/// </summary>
	private float pointsTextAlpha;
	private float pointsTextYPos;
	private Vector3 pointsTextScale;
	private Transform currentMovementTarget;
	private int movementState;
	/// <summary>
	/// While true, FixedUpdate faces the shoot target; every moving state clears it and the idle
	/// state sets it again.
	/// </summary>
	private bool turnToTarget = true;
	private float strafeSpeed;
	/// <summary>
	/// MoveCharacter compares these with the current speeds, so the animation is only told about
	/// changes.
	/// </summary>
	private float lastStrafeSpeed;
	private float moveTargetSpeed;
	private float movementSpeed;
	private float lastMovementSpeed;
	private float drawTime;
	private GameObject playerObject;
	private Transform pointsTextPos;
	private GameObject scoreText;

	private void Start () {
		bulletsLeft = gunCapacity;
		playerObject = GameObject.FindGameObjectWithTag("MainCamera");
		if (enemyType == EnemyControllerScript.EnemyType.random) {
			// The integer Range excludes its maximum, so r is 0 or 1 and each type has a half
			// chance.
			int r = UnityEngine.Random.Range(0,2);
			if(r == 1){
				enemyType = EnemyControllerScript.EnemyType.bystander;
			}else{
				enemyType = EnemyControllerScript.EnemyType.enemy;
			}
		}
		scoreText = GameObject.FindGameObjectWithTag("ScoreText");
		// OnInit runs before StartController, so a subclass is set up before OnStart fires.
		OnInit();
		StartController(enemyModel);
	}

	/// <summary>
	/// Takes over a model, looks up its tagged parts and resets the activation flags.
	/// OnControllerComplete also calls it on a chained controller with another controller's model.
	/// </summary>
	private void StartController(GameObject enemyModel){
		Debug.Log("Start Controller");
		this.enemyModel = enemyModel;
		if (enemyModel != null) {
			Debug.Log("Starting Controller");
			// Missing tagged parts stay null, and every later effect checks for null before using
			// them.
			gunSmoke = this.getChildByTag(enemyModel,"GunSmoke");
			if(gunSmoke != null){
				Debug.Log("Found Gunsmoke");
				gunSmokeEmitter = gunSmoke.GetComponent<ParticleEmitter>();
			}else{
				Debug.Log("Gunsmoke not found");
			}
			muzzleFlash = this.getChildByTag(enemyModel,"MuzzleFlash");
			if(muzzleFlash != null){
				Debug.Log("Found Muzzle Flash");
			}else{
				Debug.Log("Muzzle Flash not found");
			}
			pointsTextPos = this.getChildByTag(enemyModel,"PointsText");
			controllerStopped = false;
			activated = false;
			characterAnimation = enemyModel.GetComponent<CharacterAnimationScript>();
			if(characterAnimation != null){
				rightGunAimPoint = characterAnimation.GetRightGunAimPoint();
			}
			this.OnStart();
		}
	}

	/// <summary>
	/// Clearing enemyModel and setting controllerStopped makes this component's Update, FixedUpdate
	/// and Shoot do nothing from then on.
	/// </summary>
	private void StopController(){
		Debug.Log("StopController");
		this.OnStop();
		controllerStopped = true;
		enemyModel = null;
		activated = false;
	}

	private void Update () {
		if(!controllerStopped && enemyModel != null && !isDead){
			if(characterAnimation != null && target != null){
				distanceToTarget = Vector3.Distance(enemyModel.transform.position,target.position);
				bool gunDrawn = characterAnimation.isGunDrawn();
				// Uses Activate without delay, so startDelay only matters when Activate(true) is
				// called elsewhere.
				if(distanceToTarget <= activateTargetDistance && !activated){
					Debug.Log("Activating Controller");
					this.Activate();
				}else if(distanceToTarget > deactivateTargetDistance && activated){
					this.Deactivate();
				}
				// Only the enemy type draws automatically by distance; bystanders and multiplayer
				// characters never draw here.
				if(!gunDrawn && distanceToTarget <= drawGunDistance && enemyType == EnemyControllerScript.EnemyType.enemy){
					DrawAndShoot();
				}
				if(gunDrawn){
					//aim at target
					characterAnimation.AimAtTarget(target);
				}
			}
			if(activated){
				this.OnActiveUpdate();
				this.OnMovement();
			}
		}
		// This block runs outside the alive check, so a label shown at death still fades out.
		if(pointsText != null && playerObject != null){
			pointsText.LookAt(playerObject.transform);
			// LookAt points the label's forward axis at the camera, and the half turn about Y then
			// points it away.
			pointsText.Rotate(new Vector3(0,180,0));
			pointsTextAlpha -= 0.4f * Time.deltaTime;
			// distanceToTarget is only refreshed while the controller is alive and running, so
			// after death the scale stays at its last value.
			float f = Mathf.Lerp(EnemyControllerScript.POINTS_TEXT_CLOSE_SCALE,EnemyControllerScript.POINTS_TEXT_FAR_SCALE,100/distanceToTarget);
			this.pointsTextScale = new Vector3(f,f,f);
			this.pointsText.transform.localScale = this.pointsTextScale;
			if(pointsTextMesh != null){
				Color c = pointsTextMesh.renderer.material.color;
				pointsTextMesh.renderer.material.color = new Color(c.r,c.g,c.b,pointsTextAlpha);
				pointsTextYPos += 0.5f * Time.deltaTime;
				// Height comes from pointsTextYPos, which rises 0.5 units per second; x and z stay
				// where they are.
				Vector3 v = new Vector3(pointsText.transform.position.x,pointsTextYPos,pointsTextMesh.transform.position.z);
				pointsText.transform.position = v;
			}
			if(pointsTextAlpha <= 0){
				Destroy(pointsText.gameObject);
				pointsText = null;
			}
		}
	}

	private void FixedUpdate () {
		if(!controllerStopped && enemyModel != null && !isDead){
			if(characterAnimation != null){
				// Facing the shoot target wins; the movement target is only faced while moving
				// with turnToTarget cleared.
				if(turnToTarget && target != null){
					//Turn enemy to face target
					characterAnimation.TurnToTarget(target);
				}else if(this.movementState == EnemyControllerScript.MOVEMENT_STATE_MOVE){
					float d = Vector3.Distance(enemyModel.transform.position,currentMovementTarget.position);
					// Turning stops within minTurnToTargetDistance of the point, using the
					// distance that ReachedMovementTarget last stored.
					if(this.distanceToMovementTarget >= this.minTurnToTargetDistance){
						characterAnimation.TurnToTarget(currentMovementTarget);
					}
				}
			}
			//run active fixed update methods
			if(activated){
				this.OnActiveFixedUpdate();
			}
		}
	}

	public float GetDistanceToTarget(){
		return this.distanceToTarget;
	}

	public void setTurnToTarget(bool turnToTarget){
		this.turnToTarget = turnToTarget;
	}
	
	/// <summary>
	/// The On* hooks are empty here; subclasses override them to add behaviour at each stage.
	/// </summary>
	public virtual void OnInit (){
	}
	
	public virtual void OnStart(){
	}
	
	public virtual void OnStop(){
	}

	public virtual void OnActiveUpdate(){
	}
	
	public virtual void OnActiveFixedUpdate (){
	}

	//return whether the character is dead or not
	public bool IsDead(){
		return this.isDead;
	}

	//return whether this is an enemy
	public bool IsEnemy(){
		return this.enemyType == EnemyControllerScript.EnemyType.enemy;
	}

	//Activate the Controller
	public void Activate(bool useActivateDelay = false){
		if(!this.activated){
			this.activated = true;
			// activated is set before the delay, so Update starts calling OnMovement and
			// OnActiveUpdate even while OnActivate is still pending.
			if(this.startDelay > 0 && useActivateDelay){
				Invoke("StartActivate",this.startDelay);
			}else {
				this.StartActivate();
			}
		}
	}
	private void StartActivate(){
		this.startDelay = 0;
		this.OnActivate();
	}
	
	public virtual void OnActivate(){
	}
	
	//Draw weapon and start shooting
	public void DrawAndShoot(){
		if(this.characterAnimation != null && !this.characterAnimation.isGunDrawn()){
			this.OnDrawAndShoot();
			//draw the gun
			DrawGun();
			//start shooting at target
			StartShooting();
		}
	}
	
	public virtual void OnDrawAndShoot(){
	}
	
	//Deactivate the Controller
	public void Deactivate(){
		if(this.activated){
			this.activated = false;
			OnDeactivate();
		}
	}
	
	/// <summary>
	/// The default holsters the gun; an override replaces this unless it does the same.
	/// </summary>
	public virtual void OnDeactivate(){
		if(this.characterAnimation != null && this.characterAnimation.isGunDrawn()){
			this.characterAnimation.HolsterGun();
		}
	}
	
	/// <summary>
	/// The first shot comes one full interval after this call, not immediately.
	/// </summary>
	public void StartShooting(){
		Debug.Log("Start Shooting");
		stopShooting = false;
		Invoke("Shoot",calculateShootInterval());
	}
	
	public void StopShooting(){
		stopShooting = true;
	}
	
	/// <summary>
	/// Reschedules itself with Invoke. The chain ends once the gun is holstered, StopShooting is
	/// called, or the character is stopped, dead or inactive. For multiplayer characters one shot
	/// fires and no next one is scheduled here.
	/// </summary>
	private void Shoot(){
		if(characterAnimation != null && characterAnimation.isGunDrawn() && !stopShooting){
			if(!controllerStopped && !isDead && gameObject.activeInHierarchy){
				shotCount++;
				StartCoroutine("fireShot",shotCount);
				if(!isMultiplayer()){
					bulletsLeft--;
					// With gunCapacity 6, shots one to five leave bullets and no reload delay. The
					// sixth leaves 0, refills the magazine and adds reloadDelay to the next
					// interval.
					if(bulletsLeft > 0){
						currentReloadDelay = 0;
					}else{
						currentReloadDelay = reloadDelay;
						bulletsLeft = gunCapacity;
					}
					if(characterAnimation.isGunDrawn() && !stopShooting && !controllerStopped && !isDead && gameObject.activeInHierarchy){
						Invoke("Shoot",calculateShootInterval());
					}
				}
			}
		}
	}
	
	public bool isMultiplayer(){
		return enemyType == EnemyControllerScript.EnemyType.multiplayer;
	}
	
	/// <summary>
	/// With the defaults this is 1 + [0,1) + 0.5 if just hit + 2 after emptying the magazine,
	/// giving 1 to 4.5 seconds.
	/// </summary>
	private float calculateShootInterval(){
		float pseudoRandomDelay = UnityEngine.Random.Range(minRandShootDelay,maxRandShootDelay);
		return shootInterval + pseudoRandomDelay + hitDelay + currentReloadDelay;
	}
	
	private IEnumerator fireShot(int shotNumber){
		// StartCoroutine runs this up to its first yield at once, so this reset and the shot
		// happen before Shoot computes the next interval.
		hitDelay = 0;
		characterAnimation.ShootGun();
		if(gunSmokeEmitter != null){
			gunSmokeEmitter.emit = true;
		}
		if(muzzleFlash != null){
			muzzleFlash.renderer.enabled = true;
		}
		if(gunshotSound != null){
			audio.PlayOneShot(gunshotSound, AudioListener.volume);
		}
		if(!isMultiplayer() && rightGunAimPoint != null){
			// Random error is added to the x and z of the world-space direction without
			// normalizing; the ray starts at this object's position, not the gun's.
			Vector3 forwardVector = rightGunAimPoint.TransformDirection(Vector3.forward);
			forwardVector.x += calcAimError(aimError,shotNumber) + calcAimError(hitError,shotNumber);
			forwardVector.z += calcAimError(aimError,shotNumber) + calcAimError(hitError,shotNumber);
			if(Physics.Raycast(transform.position,forwardVector,out hit,shotRange)){
				Debug.Log("hit: " + hit.collider.gameObject.name + " - " + hit.collider.gameObject.tag);
				// A ray hitting anything other than a camera- or player-tagged collider, or
				// hitting nothing, sends Missed to the camera object.
				if(hit.collider.gameObject.tag == "MainCamera" || hit.collider.gameObject.tag == "player"){
					Debug.Log("hit player");
					hit.collider.gameObject.SendMessage("BodyWasHit");
				}else{
					if(playerObject != null){
						playerObject.SendMessage("Missed");
					}
				}
			}else{
				if(playerObject != null){
					playerObject.SendMessage("Missed");
				}
			}
			hitError = 0;
		}
		// The muzzle flash and smoke stay on for half a second per shot.
		yield return new WaitForSeconds(0.5f);
		
		if(muzzleFlash != null){
			muzzleFlash.renderer.enabled = false;
		}
		if(gunSmokeEmitter != null){
			gunSmokeEmitter.emit = false;
		}
	}
	
	/// <summary>
	/// Averaging three uniform samples from ±range keeps errors nearer zero than one sample would.
	/// The range doubles on shot 1 and is 1.5 times larger on shot 2; for example, aimError 0.3 on
	/// shot 1 gives a result within ±0.6. A zero range gives 0.
	/// </summary>
	private float calcAimError(float errorRange, int shotNumber){
		float result = 0;
		int splits = 3;
		if(shotNumber == 1){
			errorRange *= 2;
		}else if (shotNumber == 2){
			errorRange *= 1.5f;
		}
		for(int i=0; i < splits; i++){
			result += UnityEngine.Random.Range(-1*errorRange,errorRange);
		}
		return result / splits;
	}
	
	public void DrawGun(){
		// The innocent flag and drawTime change even if the gun is already drawn, which restarts
		// the timing used for points.
		innocent = false;
		this.drawTime = Time.time;
		if(characterAnimation != null && !characterAnimation.isGunDrawn()){
			characterAnimation.DrawGun(null);
		}
	}
	
	public void HolsterGun(){
		if(characterAnimation != null){
			characterAnimation.HolsterGun();
		}
	}
	
	/// <summary>
	/// Clears the arrival state so the same target can be approached again.
	/// </summary>
	public void ResetMovementTarget(){
		reachedMovementTarget = false;
		minTargetDistanceSet = false;
	}
	
	public bool IsAtMovementTarget(){
		return this.reachedMovementTarget && this.movementState == MOVEMENT_STATE_IDLE;
	}
	
	/// <summary>
	/// Returns false for any target other than the current one, even one that was reached earlier.
	/// </summary>
	public bool IsAtMovementTarget(Transform movementTarget){
		if(movementTarget == currentMovementTarget){
			return this.IsAtMovementTarget();
		}
		return false;
	}
	
	public void StrafeRightToTarget(Transform movementTarget){
		if (movementTarget != null) {
			// Only a new target resets progress; reissuing the same, already reached target
			// returns to idle on the next OnMovement.
			if (movementTarget != currentMovementTarget) {
				currentMovementTarget = movementTarget;
				minTargetDistanceSet = false;
				reachedMovementTarget = false;
			}
			movementState = MOVEMENT_STATE_STRAFE_RIGHT;
		}
	}
	
	public void StrafeLeftToTarget(Transform movementTarget){
		if (movementTarget != null) {
			if (movementTarget != currentMovementTarget) {
				currentMovementTarget = movementTarget;
				minTargetDistanceSet = false;
				reachedMovementTarget = false;
			}
			movementState = MOVEMENT_STATE_STRAFE_LEFT;
		}
	}
	
	// Move to the target
	public void MoveToTarget(float moveSpeed){
		this.moveTargetSpeed = moveSpeed;
		// Moves toward the shoot target itself rather than a separate movement point.
		if(currentMovementTarget != target){
			currentMovementTarget = target;
			minTargetDistanceSet = false;
			reachedMovementTarget = false;
		}
		this.movementState = EnemyControllerScript.MOVEMENT_STATE_MOVE;
	}
	
	public void MoveToTarget(Transform movementTarget,float moveSpeed){
		if (movementTarget != null) {
			this.moveTargetSpeed = moveSpeed;
			if (movementTarget != currentMovementTarget) {
				currentMovementTarget = movementTarget;
				minTargetDistanceSet = false;
				reachedMovementTarget = false;
			}
			movementState = EnemyControllerScript.MOVEMENT_STATE_MOVE;
		}
	}
	
	/// <summary>
	/// Arrival is reached either within the trigger radius or by drifting more than that radius
	/// beyond the closest distance seen. For example, with trigger 0.3, closest 2.0 and current
	/// 2.4, the gap of 0.4 counts as arrived. The first call only records the baseline. Once set,
	/// the result stays true until the target changes.
	/// </summary>
	private bool ReachedMovementTarget(){
		if(currentMovementTarget != null){
			if(reachedMovementTarget){
				return true;
			}
			distanceToMovementTarget = Vector3.Distance(enemyModel.transform.position,currentMovementTarget.position);
			
			if(minTargetDistanceSet){
				if(distanceToMovementTarget - minTargetDistance > movementTargetTriggerDistance || distanceToMovementTarget < movementTargetTriggerDistance){
					Debug.Log("Reached Movement Target");
					reachedMovementTarget = true;
					return true;
				}
			}
			if(!minTargetDistanceSet){
				minTargetDistanceSet = true;
				minTargetDistance = distanceToMovementTarget;
			}else if(distanceToMovementTarget < minTargetDistance){
				minTargetDistance = distanceToMovementTarget;
			}
		}
		return false;
	}
	
	public void StopMovement(){
		Debug.Log("Stop Movement");
		movementState = EnemyControllerScript.MOVEMENT_STATE_IDLE;
		strafeSpeed = 0;
		lastStrafeSpeed = 0;
		// Only the strafe animation is reset here; movementSpeed and lastMovementSpeed keep their
		// values.
		if(characterAnimation != null){
			Debug.Log("Strafe: " + strafeSpeed);
			characterAnimation.Strafe(this.strafeSpeed);
		}
	}
	
	/// <summary>
	/// Called each Update while the controller is activated; sets the wanted speeds and then passes
	/// any change to the animation.
	/// </summary>
	private void OnMovement(){
		switch(movementState){
			case MOVEMENT_STATE_IDLE:
				strafeSpeed = 0.0f;
				movementSpeed = 0;
				this.turnToTarget = true;
				break;
			case MOVEMENT_STATE_STRAFE_RIGHT:
				this.turnToTarget = false;
				if(ReachedMovementTarget()){
					// On arrival the state turns idle, but the speeds are only zeroed by the idle
					// case on the next call.
					movementState = MOVEMENT_STATE_IDLE;
				}else{
					strafeSpeed = 1.0f;
				}
				break;   
			case MOVEMENT_STATE_STRAFE_LEFT:
				this.turnToTarget = false;
				if(ReachedMovementTarget()){
					movementState = MOVEMENT_STATE_IDLE;
				}else{
					strafeSpeed = -1.0f;
				}
				break;   
			case MOVEMENT_STATE_MOVE:
				this.turnToTarget = false;
				if(ReachedMovementTarget()){
					this.movementState = MOVEMENT_STATE_IDLE;
				}else{
					movementSpeed = this.moveTargetSpeed;
				}
				break;
		}
		MoveCharacter();
	}
	
	private void MoveCharacter(){
		// A strafe change wins in a given frame, and a change in move speed waits for a later
		// frame because of the else.
		if(strafeSpeed != lastStrafeSpeed){
			lastStrafeSpeed = strafeSpeed;
			if(characterAnimation != null){
				this.turnToTarget = false;
				characterAnimation.Strafe(this.strafeSpeed);
			}
		}else if (movementSpeed != lastMovementSpeed){
			lastMovementSpeed = movementSpeed;
			if(characterAnimation != null){
				this.turnToTarget = false;
				characterAnimation.Move(this.movementSpeed);
			}
		}
	}
	
	/// <summary>
	/// A non-lethal hit delays the next shot by hitShootDelay and widens the aim by hitAimError.
	/// </summary>
	private void Hit(){
		Debug.Log("Enemy Hit");
		hitDelay = hitShootDelay;
		hitError = hitAimError;
		if(hitSounds.Length > 0 && playHitSounds){
			int r = UnityEngine.Random.Range(0,hitSounds.Length);
			Debug.Log ("Hit Sound #" + r);
			if (r < hitSounds.Length) {
				audio.PlayOneShot(hitSounds [r], AudioListener.volume);
			}
		}
		if(characterAnimation != null){
			characterAnimation.CharacterWasHit();
		}
	}
	
	private void Die(bool headShot = false){
		this.isDead = true;
		Debug.Log("Enemy Died");
		// An innocent dies with only the penalty: no death sound, animation or death effect.
		if(this.innocent){
			this.AwardPoints(-100,"Innocent!",Color.red);
		}else{
			float delta = Time.time - drawTime;
			Color color;
			int points = 0;
			string bonusText = string.Empty;
			if(dieSound != null && playHitSounds){
				audio.PlayOneShot(dieSound, AudioListener.volume);
			}
			if(characterAnimation != null){
				characterAnimation.CharacterWasKilled();
			}
			// For example, drawing at 10.0s and dying at 11.5s gives 1.5 ≤ 2, so 200 points; a
			// head shot adds 50 for 250, and its text replaces "Quick Shot!".
			if(delta <= quickShotTime){
				points += quickShotPoints;
				color = Color.blue;
				bonusText = "Quick Shot!";
			}else if(delta >= slowShotTime){
				points += slowShotPoints;
				color = Color.yellow;
			}else{
				points += standardShotPoints;
				color = Color.green;
			}
			if(headShot){
				points += headShotBonus;
				bonusText = "Head Shot!";
			}
			this.AwardPoints(points,bonusText,color);
			if(deathEffect != null){
				StartCoroutine(this.showDeathEffect());
			}
		}
	}

	/// <summary>
	/// Destroys the model after the delay, not this component or its object.
	/// </summary>
	private IEnumerator showDeathEffect(){
		yield return new WaitForSeconds(deathEffectDelay);
		if(deathEffect != null && enemyModel != null){
			Instantiate(deathEffect,enemyModel.transform.position,enemyModel.transform.rotation);
			if(deathEffectSound != null){
				audio.PlayOneShot(deathEffectSound, AudioListener.volume);
			}
			if(enemyModel != null){
				Destroy(enemyModel);
			}
		}
	}
	
	/// <summary>
	/// Shooting a character that never drew costs 100 points per hit and leaves its health
	/// unchanged.
	/// </summary>
	public void BodyWasHit(){
		Debug.Log("Body Was Hit");
		if(!innocent){
			WasHit(baseDamage);
		}else{
			this.AwardPoints(-100,"Innocent!",Color.red);
		}
	}
	
	public void HeadWasHit(){
		Debug.Log("Head Was Hit");
		if(!innocent){
			WasHit(baseDamage * headDamageMultiplier,true);
		}else{
			this.AwardPoints(-100,"Innocent!",Color.red);
		}
	}
	
	/// <summary>
	/// Hits on a dead character are ignored. Multiplayer damage goes to the platform layer and
	/// local health stays as it is. A lethal head shot gets its bonus through Die, and a non-lethal
	/// one gets it here.
	/// </summary>
	private void WasHit(float damage, bool headShot = false){
		Debug.Log("Was Hit");
		if(!this.isDead){
			if(isMultiplayer()){
				Debug.Log("isMultiplayer");
				SendMultiplayerMessage("sendShotHitMessage",damage);
			}else{
				Debug.Log("reduce health");
				health -= damage;
				if(health <= 0){
					Die(headShot);
				}else{
					if(headShot){
						AwardPoints(headShotBonus,"Head Shot!",Color.green);
					}
					Hit();
				}
			}
		}else{
			Debug.Log("isDead");
		}
		
	}
	
	/// <summary>
	/// Hands the model to nextMovementController and carries over the drawn state and drawTime, so
	/// timing points continue and shooting restarts. It then stops the previous controller. Without
	/// a next controller, the object is destroyed only if destroyOnComplete is set.
	/// </summary>
	public void OnControllerComplete(EnemyControllerScript previousController){
		Debug.Log("OnControllerComplete");
		if(previousController != null && nextMovementController != null){
			nextMovementController.StartController(enemyModel);
			if(!previousController.innocent){
				nextMovementController.innocent = false;
				nextMovementController.drawTime = previousController.drawTime;
				nextMovementController.StartShooting();
			}
			previousController.StopController();
		}else if(destroyOnComplete){
			Destroy(gameObject);
		}
	}
	
	public void AwardPoints(int points,Color color){
		this.AwardPoints(points,string.Empty,color);
	}
	
	public void AwardPoints(int points, string text, Color color){
		// The sign only affects the label format: 150 gives "text\n+150" and -100 gives
		// "Innocent!\n-100".
		if(points >= 0){
			this.ShowPointsText(text + "\n+" + points,color);
		}else{
			this.ShowPointsText(text + "\n" + points,color);
		}
		if(scoreText != null){
			// The score goes by SendMessage to the ScoreText-tagged object found in Start.
			scoreText.SendMessage("AddToScore",points);
		}else{
			Debug.Log("scoreText is null");
		}
	}

	public void ShowPointsText(string text,Color color){
		Debug.Log("Show Points Text: " + text);
		// Only one label exists per controller; a new award replaces the one still fading.
		if(pointsText != null){
			oldPointsText = pointsText;
			Destroy(oldPointsText.gameObject);
		}
		if(pointsTextPrefab != null && enemyModel != null){
			float f = Mathf.Lerp(EnemyControllerScript.POINTS_TEXT_CLOSE_SCALE,EnemyControllerScript.POINTS_TEXT_FAR_SCALE,100/distanceToTarget);
			Vector3 v;
			if(pointsTextPos != null){
				pointsTextYPos = pointsTextPos.position.y;
				v = new Vector3(pointsTextPos.position.x,pointsTextYPos,pointsTextPos.position.z);
			}else{
				// Without a PointsText child, the label sits 1.5 units above this object, offset
				// +1 in x and -1 in z from the model.
				pointsTextYPos = transform.position.y + 1.5f;
				v = new Vector3(enemyModel.transform.position.x + 1,pointsTextYPos,enemyModel.transform.position.z - 1);
				Debug.Log("PointsTextPos not found");
			}
			pointsText = (Transform)Instantiate(pointsTextPrefab,v,enemyModel.transform.rotation);
			if(pointsText != null){
				pointsTextScale = new Vector3(f,f,f);
				pointsText.transform.localScale = pointsTextScale;
				
				pointsTextMesh= pointsText.GetComponent <TextMesh>();   
				if(pointsTextMesh != null){
					pointsTextMesh.text = text;
					pointsTextMesh.renderer.material.color = color;
					// The fade starts from the color's own alpha, which is 1 for the built-in
					// colors passed here.
					pointsTextAlpha = color.a;
				}else{
					Debug.Log("pointsTextMesh is null");
				}
				pointsText.LookAt(playerObject.transform);
				pointsText.Rotate(new Vector3(0,180,0));
			}else{
				Debug.Log("pointsText is null");
			}
		}else{
			Debug.Log("pointsTextPrefab is null");
		}
	}
	
	/// <summary>
	/// GetComponentsInChildren includes the object itself but not inactive children by default, and
	/// the first tagged match in hierarchy order wins.
	/// </summary>
	public Transform getChildByTag(GameObject gameObject, string tag){
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform childTransform in transforms){
			if(childTransform.tag == tag){
				return childTransform;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Calls the named method on the current Android activity; on any other platform it does
	/// nothing.
	/// </summary>
	private void SendMultiplayerMessage(string method){
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			if(jc != null){
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
				if(jo != null){
					jo.Call(method);
				}
			}
		}
	}
	
	private void SendMultiplayerMessage(string method, float damageData){
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			if(jc != null){
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
				if(jo != null){
					// The damage is truncated for the call, so 2.5 is sent as 2.
					int intData = (int)damageData;
					jo.Call(method,intData);
					jo.Dispose();
				}
				jc.Dispose();
			}
		}
	}

	
	/// <summary>
	/// random is replaced in Start by enemy or bystander.
	/// </summary>
	public enum EnemyType {enemy,bystander,random,multiplayer};
}
