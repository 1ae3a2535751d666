/*
 * Drives a boss enemy through an integer state machine that advances once per active frame in
 * OnActiveUpdate. After an opening walk to moveTarget, a random timer moves moveTarget onto
 * leftTarget, rightTarget or the model's own spot at intervals. The sideways gap between
 * moveTarget and the model then picks a direction. That direction and the quadrant the tracked
 * target lies in choose strafing, walking forward or walking back. Changing movement goes through
 * StopMovement and, when the facing must change, TurnTo; both store the chosen state in nextState
 * until the stop or turn finishes, and the helpers convert yaw angles into AimQuadrant values.
 */
using System;
using Rewired;
using UnityEngine;

public class EnemyBossBase : EnemyBase {
	
	public float moveForwardSpeed = 0.02f;

	/// <summary>
	/// Acts as a movable waypoint rather than a fixed point, because its position is overwritten at
	/// runtime with that of leftTarget, rightTarget or the model.
	/// </summary>
	public Transform moveTarget;
	public Transform leftTarget;
	public Transform rightTarget;

	/// <summary>
	/// Bounds in seconds for the random interval between movement re-rolls in OnActiveUpdate.
	/// </summary>
	public float minDirectionChangeTime = 2f;
	public float maxDirectionChangeTime = 4f;
	
	public float strafeVelocity = 4f;		// velocity while strafing
	public float strafeVelocityDelta = 10f;	// how fast velocity changes while strafing
	
	public bool zLock = true;

	/// <summary>
	/// Values for enemyState and nextState; because an int field defaults to 0, INIT_MOVING_FORWARD
	/// is the starting state.
	/// </summary>
	const int INIT_MOVING_FORWARD = 0;
	const int STANDING_STILL = 1;
	const int MOVING_LEFT = 2;
	const int STRAFING_LEFT = 3;
	const int TURN_LEFT = 4;//not used
	const int TURNING_LEFT = 5;
	const int WALKING_LEFT = 6;
	const int MOVING_RIGHT = 7;
	const int STRAFING_RIGHT = 8;
	const int TURN_RIGHT = 9;//not used
	const int TURNING_RIGHT = 10;
	const int WALKING_RIGHT = 11;
	const int MOVE_FORWARD = 12;
	const int MOVING_FORWARD = 13;
	const int MOVE_BACK = 14;
	const int MOVING_BACK = 15;
	const int STRAFING_LEFT_BACKWARDS = 16;
	const int STRAFING_RIGHT_BACKWARDS = 17;
	const int STOPPING = 18;
	const int TURN_TO_QUADRANT = 19;
	const int TURNING = 20;				// generic turning state
	const int STRAFE_TO_MOVE_BACK = 21;
	
	/// <summary>
	/// Set by Strafe to -strafeVelocity, strafeVelocity or 0.
	/// </summary>
	float strafeTargetSpeed;
	
	/// <summary>
	/// Becomes true once the opening walk reaches its target, after which ShouldDraw returns true
	/// whatever the base class says.
	/// </summary>
	bool shouldDraw = false;
	
	int enemyState;
	/// <summary>
	/// State to enter once a STOPPING or TURNING phase completes; written by TurnTo and
	/// StopMovement.
	/// </summary>
	int nextState = STANDING_STILL;

	public float enemyRotationOffset = -90f;

	bool turnToTarget = true;
	
	/// <summary>
	/// Units per second the model slides along local z to stay within Z_RANGE of moveTarget while
	/// zLock is set.
	/// </summary>
	float zAdjustVelocity = 1f;

	const float MAX_STRAFE_ANGLE = 40f;
	const float MIN_WALK_ANGLE = 38f;
	const float MIN_TARGET_MOVE_DISTANCE = 1f;
	const float MIN_TURN_TO_TARGET_DISTANCE = 2f;
	const float Z_RANGE = .3f;
	const float MIN_MOVE_DISTANCE = 1f;

	GameObject enemyModel;

	GameObject playerObject;
	
	/// <summary>
	/// Quadrant the current movement wants the model to face; the per-state code checks it every
	/// frame and either rotates the model or stops it.
	/// </summary>
	AimQuadrant targetFacing = AimQuadrant.front;
	
	AimQuadrant turnToQuadrant = AimQuadrant.none;
	
	MoveDirection moveDirection = MoveDirection.none;
	
	bool movedLeft = false;
	bool movedRight = false;
	bool walkingBackwards = false;

	float timeSinceMovementChange = 0f;
	float nextMovementChangeTime = 0f;
	
	/// <summary>
	/// Model's local yaw captured in OnInitBase, used by GetAngleToTarget as its zero reference.
	/// </summary>
	float initialEnemyAngle = 0f;
	float initialTurnAngle = 0f;
	
	Transform trackTarget = null;
	
	void Start () {
		OnStart();
	}

	void Update () {
		OnUpdate();
	}
	
	override public bool ShouldDraw() {
		if (shouldDraw) {
			return true;
		}
			
		return base.ShouldDraw();
	}
	
	override public void OnStart () {
		base.OnStart();
		// Hide the marker renderers so that only the markers' transforms take part.
		if (moveTarget != null && moveTarget.renderer != null) {
			moveTarget.renderer.enabled = false;
		}
		
		if (leftTarget != null && leftTarget.renderer != null) {
			leftTarget.renderer.enabled = false;
		}
		
		if (rightTarget != null && rightTarget.renderer != null) {
			rightTarget.renderer.enabled = false;
		}
	}
	
	override public void OnUpdate () {
		base.OnUpdate();
	}
	
	override public void OnInit() {
		base.OnInit();
	}
	
	/// <summary>
	/// Turns off base idle turning and auto targeting so that this class controls facing itself,
	/// caches the model and its starting yaw, and begins tracking the inherited target.
	/// OnActiveUpdate dereferences enemyModel without a check, so it must be found here.
	/// </summary>
	override public void OnInitBase() {
		base.OnInitBase();
		// turn to target in idle
		SetEnemyTurnToTargetOnIdle(false);
		
		// auto target off
		EnemySetAutoTarget(false);
		enemyModel = GetEnemyModel();
		
		if (enemyModel != null) {
			initialEnemyAngle = enemyModel.transform.localRotation.eulerAngles.y;
			Debug.Log ("Initial Enemy Angle: " + initialEnemyAngle );
		}
		
		// trackTarget is copied from the inherited target once, here; OnActiveUpdate reads its
		// position without a null check.
		trackTarget = target;
		
		// track target
		EnemyTrackTarget(trackTarget);
	}
	
	override public void OnActivate() {
		base.OnActivate();
		// Activation starts the walk to moveTarget at moveForwardSpeed only while the opening
		// state is still current; after that, the state machine controls all movement.
		if (enemyState == INIT_MOVING_FORWARD) {
			EnemyMoveToTarget( moveTarget, moveForwardSpeed );
		}
	}
	
	override public void OnDrawAndShoot() {
		base.OnDrawAndShoot();
	}
	
	override public void OnDeactivate() {
		EnemyStopMovement();
		
		base.OnDeactivate();
	}
	
	override public bool TurnEnemyToTarget() {
		return turnToTarget;
	}
	
	/// <summary>
	/// Reads the geometry first, then decides movement from moveDirection and aimQuadrant, then may
	/// re-roll moveTarget, and finally advances the current state. Because the re-roll runs after
	/// the decision, a new moveTarget affects moveDirection only on the next frame.
	/// </summary>
	override public void OnActiveUpdate() {
		base.OnActiveUpdate();
		
		float moveTargetDistance = Vector3.Distance(enemyModel.transform.position, moveTarget.position);
		// targetAngle is the world yaw of the direction to trackTarget, while facingQuadrant comes
		// from the model's local yaw; both pass through GetAimQuadrant so they use one quadrant
		// scheme.
		Vector3 targetDirection = trackTarget.position - enemyModel.transform.position;
		float angleTo = Vector3.Angle (targetDirection, enemyModel.transform.forward);
		Quaternion finalTurnDirection = Quaternion.LookRotation(targetDirection);
		
        float targetAngle = finalTurnDirection.eulerAngles.y;
		float enemyAngle = enemyModel.transform.localRotation.eulerAngles.y + base.transform.localRotation.eulerAngles.y;
		
		AimQuadrant aimQuadrant = GetAimQuadrant( targetAngle );
		AimQuadrant facingQuadrant = GetFacingQuadrant(enemyModel.transform.localRotation.eulerAngles.y);
		
		float xMoveDelta = moveTarget.localPosition.x - enemyModel.transform.localPosition.x;
		float zMoveDelta = moveTarget.localPosition.z - enemyModel.transform.localPosition.z;
		
		// Nudges the model along local z toward moveTarget by zAdjustVelocity * deltaTime, e.g.
		// 0.02 units in a 0.02 s frame; nothing happens while the gap is within ±0.3.
		if (zLock) {
			if (zMoveDelta > Z_RANGE) {
				enemyModel.transform.localPosition = new Vector3(enemyModel.transform.localPosition.x, enemyModel.transform.localPosition.y, enemyModel.transform.localPosition.z + zAdjustVelocity * Time.deltaTime);
			}
			else if (zMoveDelta < -1f * Z_RANGE) {
				enemyModel.transform.localPosition = new Vector3(enemyModel.transform.localPosition.x, enemyModel.transform.localPosition.y, enemyModel.transform.localPosition.z - zAdjustVelocity * Time.deltaTime);
			}
		}
		
		// Only the local x gap picks a direction, and a gap of 1 unit or less in either sign
		// counts as none; e.g. 1.5 gives right and -0.8 gives none.
		if (xMoveDelta > MIN_MOVE_DISTANCE) {
			moveDirection = MoveDirection.right;
		} else if (xMoveDelta < -1f * MIN_MOVE_DISTANCE) {
			moveDirection = MoveDirection.left;
		} else {
			moveDirection = MoveDirection.none;
		}
		
		// Decisions are skipped during the opening walk, a stop or a turn, so those phases run to
		// completion first. From STANDING_STILL the matching Start method is called; from any
		// other movement the boss is stopped, and after STOPPING returns it to STANDING_STILL, a
		// later frame's decision starts the new movement.
		if (enemyState != INIT_MOVING_FORWARD && enemyState != STOPPING && enemyState != TURN_TO_QUADRANT && enemyState != TURNING) {
			if (moveDirection == MoveDirection.right) {
				switch (aimQuadrant) {
					case AimQuadrant.front:
						if (enemyState != STRAFING_RIGHT) {
							if (enemyState == STANDING_STILL) {
								StartStrafingRight(aimQuadrant, facingQuadrant);
							}
							else {
								StopMovement();
							}
						}
						break;
					case AimQuadrant.right:
						if (enemyState != MOVE_FORWARD && enemyState != MOVING_FORWARD) {
							if (enemyState == STANDING_STILL) {
								StartMovingForward(aimQuadrant, facingQuadrant);
							}
							else {
								StopMovement();
							}
						}
						break;
					case AimQuadrant.back:
						if (enemyState != STRAFING_RIGHT) {
							if (enemyState == STANDING_STILL) {
								StartStrafingRight(aimQuadrant, facingQuadrant);
							}
							else {
								StopMovement();
							}
						}
						break;
					case AimQuadrant.left:
						// move back is session based, so we do not have to get our facing here
						if (enemyState != MOVE_BACK && enemyState != MOVING_BACK) {
							if (enemyState == STANDING_STILL) {
								StartMovingBack(aimQuadrant, facingQuadrant);
							}
							else if (enemyState == STRAFING_RIGHT) {
								StrafeToMoveBack(aimQuadrant);
							}
							else {
								StopMovement();
							}
						}
						break;
				}
			}
			else if (moveDirection == MoveDirection.left) {
				switch (aimQuadrant) {
					case AimQuadrant.front:
						if (enemyState != STRAFING_LEFT) {
							if (enemyState == STANDING_STILL) {
								StartStrafingLeft(aimQuadrant, facingQuadrant);
							}
							else {
								StopMovement();
							}
						}
						break;
					case AimQuadrant.right:
						// move back is session based, so we do not have to get our facing here
						if (enemyState != MOVE_BACK && enemyState != MOVING_BACK) {
							if (enemyState == STANDING_STILL) {
								StartMovingBack(aimQuadrant, facingQuadrant);
							}
							else if (enemyState == STRAFING_LEFT) {
								StrafeToMoveBack(aimQuadrant);
							}
							else {
								StopMovement();
							}
						}
						break;
					case AimQuadrant.back:
						if (enemyState != STRAFING_LEFT) {
							if (enemyState == STANDING_STILL) {
								StartStrafingLeft(aimQuadrant, facingQuadrant);
							}
							else {
								StopMovement();
							}
						}
						break;
					case AimQuadrant.left:
						if (enemyState != MOVE_FORWARD && enemyState != MOVING_FORWARD) {
							if (enemyState == STANDING_STILL) {
								StartMovingForward(aimQuadrant, facingQuadrant);
							}
							else {
								StopMovement();
							}
						}
						break;
				}
			}
			else {
				// With no direction, any walking or strafing state is stopped; the other states
				// are left alone.
				if (enemyState == STRAFING_LEFT ||
				    enemyState == STRAFING_RIGHT ||
				    enemyState == STRAFING_LEFT_BACKWARDS ||
				    enemyState == STRAFING_RIGHT_BACKWARDS ||
				    enemyState == MOVE_FORWARD ||
				    enemyState == MOVING_FORWARD ||
				    enemyState == MOVE_BACK ||
				    enemyState == MOVING_BACK) {
					StopMovement();
				}
			}
		}
		
		playerObject = GetPlayerObject();
		
		timeSinceMovementChange += Time.deltaTime;
		// The timer keeps counting during the opening walk and nextMovementChangeTime starts at 0,
		// so the first re-roll happens on the first frame after that walk ends.
		if (enemyState != INIT_MOVING_FORWARD) {
			if (timeSinceMovementChange > nextMovementChangeTime) {
				timeSinceMovementChange = 0f;
				nextMovementChangeTime = UnityEngine.Random.Range(minDirectionChangeTime, maxDirectionChangeTime);
				
				// Integer Random.Range excludes its upper bound, so this yields 0, 1 or 2.
				int nextMovement = UnityEngine.Random.Range(0, 3);
				
				Transform directionTarget = null;
				
				switch (nextMovement) {
					// Sets the state directly, even during a stop or turn, and points moveTarget
					// at the model so that the x gap becomes zero.
					case 0:
						// standing still
						enemyState = STANDING_STILL;
						directionTarget = enemyModel.transform;
						break;
						
					case 1:
						// move left
						float currentToLeftDistance = Vector3.Distance(enemyModel.transform.position, leftTarget.position);
						// If the boss is already within 2 units of leftTarget it heads for
						// rightTarget instead, so that it does not pick the spot it is standing
						// on.
						if (currentToLeftDistance >= MIN_TURN_TO_TARGET_DISTANCE) {
							directionTarget = leftTarget;
						}
						else {
							directionTarget = rightTarget;
						}
						break;
						
					case 2:
						// move right
						float currentToRightDistance = Vector3.Distance(enemyModel.transform.position, rightTarget.position);
						if (currentToRightDistance >= MIN_TURN_TO_TARGET_DISTANCE) {
							directionTarget = rightTarget;
						}
						else {
							directionTarget = leftTarget;
						}
						break;
				}
				
				if (directionTarget != null) {
					// Copies the position into moveTarget instead of reassigning the reference, so
					// the leftTarget and rightTarget markers themselves stay put.
					moveTarget.position = new Vector3(directionTarget.transform.position.x, directionTarget.transform.position.y, directionTarget.transform.position.z);
				}
			}
		}
		
		
		switch (enemyState) {
			case INIT_MOVING_FORWARD:
				// wait for the init move to get to the target
				if (IsEnemyAtMovementTarget()) {
					EnemyStopMovement();
					enemyState = STANDING_STILL;
					shouldDraw = true;
					moveTarget.position = new Vector3( enemyModel.transform.position.x, enemyModel.transform.position.y, enemyModel.transform.position.z);
				}
				break;
			case STANDING_STILL:
				if (trackTarget != null) {
					EnemyTurnToTarget(trackTarget);
				}
				SetEnemyFastTurn(false);
				break;
			case STRAFING_LEFT:
				if (enemyModel != null && playerObject != null) {
					// When targetFacing is back the model faces the other way, so the strafe call
					// for the opposite side is used; the model is also held in its quadrant each
					// frame.
					if (targetFacing == AimQuadrant.back) {
						EnemyTrackStrafeRight(moveTarget);
						RotateToQuadrant(AimQuadrant.back);
					}
					else {
						EnemyTrackStrafeLeft(moveTarget);
						RotateToQuadrant(AimQuadrant.front);
					}
				}
				break;
			case STRAFING_RIGHT:
				if (enemyModel != null && playerObject != null) {
					if (targetFacing == AimQuadrant.back) {
						EnemyTrackStrafeLeft(moveTarget);
						RotateToQuadrant(AimQuadrant.back);
					}
					else {
						EnemyTrackStrafeRight(moveTarget);
						RotateToQuadrant(AimQuadrant.front);
					}
				}
				break;
			// MOVE_FORWARD and MOVE_BACK issue their track command once (0.25 forward, -1 back)
			// and switch to the MOVING state, which only keeps the facing. A front or back facing
			// stops the boss instead.
			case MOVE_FORWARD:
				if (targetFacing == AimQuadrant.left || targetFacing == AimQuadrant.right) {
					RotateToQuadrant(targetFacing);
					EnemyMoveTrack(.25f);
					enemyState = MOVING_FORWARD;
				}
				else {
					StopMovement();
				}
				break;
			case MOVING_FORWARD:
				if (targetFacing == AimQuadrant.left || targetFacing == AimQuadrant.right) {
					RotateToQuadrant(targetFacing);
				}
				else {
					StopMovement();
				}
				break;
			case MOVE_BACK:
				if (targetFacing == AimQuadrant.left || targetFacing == AimQuadrant.right) {
					RotateToQuadrant(targetFacing);
					EnemyMoveTrack(-1f);
					enemyState = MOVING_BACK;
				}
				else {
					StopMovement();
				}
				break;
			case MOVING_BACK:
				if (targetFacing == AimQuadrant.left || targetFacing == AimQuadrant.right) {
					RotateToQuadrant(targetFacing);
				}
				else {
					StopMovement();
				}
				break;
			// Leaves STOPPING only after the base reports the model stopped, then enters nextState
			// and drops fast turning.
			case STOPPING:
				if (IsEnemyStopped()) {
					SetEnemyFastTurn(false);
					enemyState = nextState;
				}
				break;
			// Issues one turn to the fixed angle for the quadrant (front 0, right 90, back 180,
			// left 270), then waits in TURNING until IsEnemyTurning is false.
			case TURN_TO_QUADRANT:
				switch (turnToQuadrant) {
					case AimQuadrant.front:
						EnemyTurnToAngle(0f);
						enemyState = TURNING;
						break;
					case AimQuadrant.right:
						EnemyTurnToAngle(90f);
						enemyState = TURNING;
						break;
					case AimQuadrant.back:
						EnemyTurnToAngle(180f);
						enemyState = TURNING;
						break;
					case AimQuadrant.left:
						EnemyTurnToAngle(270f);
						enemyState = TURNING;
						break;
				}
				break;
			case TURNING:
				if (!IsEnemyTurning()) {
					enemyState = nextState;
					SetEnemyFastTurn(false);
					turnToQuadrant = AimQuadrant.none;
				}
				break;
			// Waits for the strafe-to-walk-back change to end and goes straight to MOVING_BACK,
			// skipping MOVE_BACK so that EnemyMoveTrack is not issued again.
			case STRAFE_TO_MOVE_BACK:
				if (!IsEnemyStrafing()) {
					enemyState = MOVING_BACK;
					SetEnemyFastTurn(false);
					turnToQuadrant = AimQuadrant.none;
				}
				break;
		}
	}

	/// <summary>
	/// Sets the wanted facing to back when the target lies behind, else front; strafes at once if
	/// the model already faces aimQuadrant, otherwise turns first and strafes after the turn.
	/// </summary>
	void StartStrafingRight(AimQuadrant aimQuadrant, AimQuadrant facingQuadrant) {
		if (aimQuadrant == AimQuadrant.back) {
			targetFacing = AimQuadrant.back;
		}
		else {
			targetFacing = AimQuadrant.front;
		}
		
		if (aimQuadrant == facingQuadrant) {
			enemyState = STRAFING_RIGHT;
		}
		else {
			TurnTo(aimQuadrant, STRAFING_RIGHT);
		}
	}
	
	/// <summary>
	/// Mirror of StartStrafingRight for the left direction.
	/// </summary>
	void StartStrafingLeft(AimQuadrant aimQuadrant, AimQuadrant facingQuadrant) {
		if (aimQuadrant == AimQuadrant.back) {
			targetFacing = AimQuadrant.back;
		}
		else {
			targetFacing = AimQuadrant.front;
		}
		
		if (aimQuadrant == facingQuadrant) {
			enemyState = STRAFING_LEFT;
		}
		else {
			TurnTo(aimQuadrant, STRAFING_LEFT);
		}
	}
	
	/// <summary>
	/// Walking faces the target's quadrant itself; MOVE_FORWARD is entered directly or after a
	/// turn.
	/// </summary>
	void StartMovingForward(AimQuadrant aimQuadrant, AimQuadrant facingQuadrant) {
		targetFacing = aimQuadrant;
		if (aimQuadrant == facingQuadrant) {
			enemyState = MOVE_FORWARD;
		}
		else {
			TurnTo(aimQuadrant, MOVE_FORWARD);
		}
	}
	
	void StartMovingBack(AimQuadrant aimQuadrant, AimQuadrant facingQuadrant) {
		targetFacing = aimQuadrant;
		if (aimQuadrant == facingQuadrant) {
			enemyState = MOVE_BACK;
		}
		else {
			TurnTo(aimQuadrant, MOVE_BACK);
		}
	}
	
	/// <summary>
	/// targetFacing is set so the MOVING_BACK checks see left or right; EnemyStrafeToWalkBack
	/// starts the change while the state waits for strafing to end.
	/// </summary>
	void StrafeToMoveBack(AimQuadrant aimQuadrant) {
		targetFacing = aimQuadrant;
		enemyState = STRAFE_TO_MOVE_BACK;
		EnemyStrafeToWalkBack(-1f);
	}
	
	void TurnTo(AimQuadrant aimQuadrant) {
		TurnTo (aimQuadrant, STANDING_STILL);
	}

	/// <summary>
	/// Enters TURN_TO_QUADRANT with fast turning on; the OnActiveUpdate switch issues the turn and
	/// later moves to nextState, which the one-argument overload sets to STANDING_STILL.
	/// </summary>
	void TurnTo(AimQuadrant aimQuadrant, int nextState) {
		enemyState = TURN_TO_QUADRANT;
		this.nextState = nextState;
		turnToQuadrant = aimQuadrant;
		SetEnemyFastTurn(true);		
	}
	
	void StopMovement() {
		StopMovement(STANDING_STILL, 0f);
	}
	
	/// <summary>
	/// Stops base movement and enters STOPPING, which switches to nextState once IsEnemyStopped is
	/// true. It also clears turnToTarget, so TurnEnemyToTarget reports false from then on, and it
	/// clears walkingBackwards.
	/// </summary>
	void StopMovement(int nextState, float initialTurnAngle) {
		EnemyStopMovement();
		this.nextState = nextState;
		this.initialTurnAngle = initialTurnAngle;
		turnToTarget = false;
		enemyState = STOPPING;
		walkingBackwards = false;
	}

	/// <summary>
	/// Fast-turns toward rightTarget; a positive angleToPlayer passes true as the second argument
	/// and sets walkingBackwards.
	/// </summary>
	void TurnRight( float angleToPlayer ) {
		SetEnemyFastTurn( true );
		if (angleToPlayer > 0) {
			EnemyTurnToTarget( rightTarget, true );
			walkingBackwards = true;
		}
		else {
			EnemyTurnToTarget( rightTarget, false );
			walkingBackwards = false;
		}
		
		enemyState = TURNING_RIGHT;
	}
	
	void TurnLeft( float angleToPlayer ) {
		SetEnemyFastTurn( true );
		if (angleToPlayer < 0) {
			EnemyTurnToTarget( leftTarget, true );
			walkingBackwards = true;
		}
		else {
			EnemyTurnToTarget( leftTarget, false );
			walkingBackwards = false;
		}
		
		enemyState = TURNING_LEFT;
	}
	
	/// <summary>
	/// Snaps the model's local yaw to the quadrant angle in a single Rotate call instead of easing
	/// it; e.g. going from 350 to 90 rotates by DeltaAngle = 100 degrees. Errors of 2 degrees or
	/// less are left alone.
	/// </summary>
	void RotateToQuadrant(AimQuadrant facingQuadrant) {
		float currentAngle = enemyModel.transform.localRotation.eulerAngles.y;
		
		float targetAngle = 0f;
		if (facingQuadrant == AimQuadrant.right) {
			targetAngle = 90f;
		}
		else if (facingQuadrant == AimQuadrant.back) {
			targetAngle = 180f;
		}
		else if (facingQuadrant == AimQuadrant.left) {
			targetAngle = 270f;
		}
		
		float angleDelta = Mathf.DeltaAngle(currentAngle, targetAngle);
		
		if (angleDelta > 2f || angleDelta < -2f) {
			enemyModel.transform.Rotate( new Vector3( 0, angleDelta, 0f ) );
		}
	}
	
	/// <summary>
	/// When nearer leftTarget, rotates so that GetAngleFacingTarget for rightTarget becomes -90;
	/// otherwise rotates so that it becomes +90 for leftTarget, each within a 2 degree band.
	/// </summary>
	void StrafeRotate() {
		float distance1 = Vector3.Distance(enemyModel.transform.position, leftTarget.position);
		float distance2 = Vector3.Distance(enemyModel.transform.position, rightTarget.position);
		
		if (distance1 < distance2) {
			float angleToFront = GetAngleFacingTarget( enemyModel, rightTarget.position );
			if (angleToFront < -92 || angleToFront > -88) {
				enemyModel.transform.Rotate( new Vector3( 0, -90 - angleToFront, 0f ) );
			}
		} else {
			float angleToFront = GetAngleFacingTarget( enemyModel, leftTarget.position );
			if (angleToFront > 92 || angleToFront < 88) {
				enemyModel.transform.Rotate( new Vector3( 0, 90 - angleToFront, 0f ) );
			}
		}
	}
	
	/// <summary>
	/// Turns the model fully onto whichever of leftTarget and rightTarget needs the smaller turn,
	/// leaving errors within 2 degrees.
	/// </summary>
	void WalkRotate() {
		
		float leftAngleToFront = GetAngleFacingTarget( enemyModel, leftTarget.position );
		float rightAngleToFront = GetAngleFacingTarget( enemyModel, rightTarget.position );
		
		if ( Mathf.Abs(leftAngleToFront) < Mathf.Abs(rightAngleToFront) ) {
			if (leftAngleToFront < -2 || leftAngleToFront > 2) {
				enemyModel.transform.Rotate( new Vector3( 0, -1f * leftAngleToFront, 0f ) );
			}
			
		}
		else {
			if (rightAngleToFront < -2 || rightAngleToFront > 2) {
				enemyModel.transform.Rotate( new Vector3( 0, -1f * rightAngleToFront, 0f ) );
			}
		}
	}
	
	/// <summary>
	/// Returns the model's yaw minus the yaw toward target, wrapped to -180..180; e.g. a target at
	/// yaw 30 and a model at yaw 10 give -20, so rotating by the negated value faces the target.
	/// </summary>
	float GetAngleFacingTarget(GameObject enemyModel, Vector3 target) {
		
		Vector3 targetDirection = target - enemyModel.transform.position;
        float angleTo = Vector3.Angle (targetDirection, enemyModel.transform.forward);
        Quaternion finalTurnDirection = Quaternion.LookRotation(targetDirection);
		
        float targetAngle = finalTurnDirection.eulerAngles.y;
        float enemyAngle = Quaternion.LookRotation(enemyModel.transform.forward).eulerAngles.y;
		return Mathf.DeltaAngle( targetAngle, enemyAngle );
	}
	
	
	/// <summary>
	/// Same signed difference as GetAngleFacingTarget, minus how far the local yaw has drifted from
	/// initialEnemyAngle, wrapped to -180..180; e.g. a local yaw of 350 and an initial yaw of 10
	/// give a drift of -20, which adds 20 to the result.
	/// </summary>
	float GetAngleToTarget(GameObject enemyModel, Vector3 target) {
		
		Vector3 targetDirection = target - enemyModel.transform.position;
        float angleTo = Vector3.Angle (targetDirection, enemyModel.transform.forward);
        Quaternion finalTurnDirection = Quaternion.LookRotation(targetDirection);
		
        float targetAngle = finalTurnDirection.eulerAngles.y;
        float enemyAngle = Quaternion.LookRotation(enemyModel.transform.forward).eulerAngles.y;
		float angleDelta = Mathf.DeltaAngle( targetAngle, enemyAngle );
		
		
		float additionalAngle = enemyModel.transform.localRotation.eulerAngles.y - initialEnemyAngle;
		if (additionalAngle > 180) {
			additionalAngle = -1f * (360f - additionalAngle);
		} else if (additionalAngle < -180) {
			additionalAngle = 360f + additionalAngle;
		}
		
		// get angle relative to angle for current getting to 0
		
		angleDelta = angleDelta - additionalAngle;
		
		return angleDelta;
	}
	
	/// <summary>
	/// Left gives -strafeVelocity, right gives +strafeVelocity, and anything else gives 0.
	/// </summary>
	public void Strafe(PlayerMovement.StrafeDirection strafeDirection) {
	
		if (strafeDirection == PlayerMovement.StrafeDirection.left) {
			strafeTargetSpeed = -1 * strafeVelocity;
		}
		else if (strafeDirection == PlayerMovement.StrafeDirection.right) {
			strafeTargetSpeed = strafeVelocity;
		}
		else {
			strafeTargetSpeed = 0;
		}
	}
	
	
	/// <summary>
	/// Adds this object's yaw, removes enemyRotationOffset and wraps once into 0..360, then splits
	/// the result into sectors: (45,135) front, [135,225) right, [225,315) back, and the rest left.
	/// With the default offset of -90, a raw angle of 0 becomes 90 and reads as front.
	/// </summary>
	public AimQuadrant GetAimQuadrant(float targetAngle) {
		targetAngle = targetAngle + transform.localRotation.eulerAngles.y - enemyRotationOffset;
		
		
		if (targetAngle < 0) {
			targetAngle += 360;	
		} else if (targetAngle > 360) {
			targetAngle = targetAngle % 360;
		}
		
		if (targetAngle > 45) {
			if (targetAngle < 135) {
				return AimQuadrant.front;
			} else if (targetAngle < 225) {
				return AimQuadrant.right;
			} else if (targetAngle < 315) {
				return AimQuadrant.back;
			}
		}
		
		return AimQuadrant.left;
	}
	
	/// <summary>
	/// The result goes through GetAimQuadrant, so facing gets the same yaw and offset adjustment as
	/// the aim.
	/// </summary>
	public AimQuadrant GetFacingQuadrant(float facingAngle) {
		float modifiedAngle = facingAngle;
		
		if (modifiedAngle < 0) {
			modifiedAngle += 360;	
		} else if (modifiedAngle > 360) {
			modifiedAngle -= 360;
		}
		
		return GetAimQuadrant(modifiedAngle);
	}
}
