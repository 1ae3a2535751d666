/*
 * Drives a boss enemy through an integer state machine that is evaluated on every active update.
 * The boss first walks to moveTarget and then stands still. At random intervals it either keeps
 * standing or shifts toward leftTarget or rightTarget. A shift strafes sideways while the player
 * stays within MIN_WALK_ANGLE of the model's starting facing; otherwise the boss turns toward the
 * side marker, possibly facing away from it, and walks there. Every strafe or walk ends through
 * StopMovement, which stores a follow-up state, enters STOPPING, and applies that state once the
 * base reports the enemy has stopped.
 */
using UnityEngine;

public class EnemyOldBossBase : EnemyBase {

	/// <summary>
	/// The values must stay distinct. TURN_LEFT and TURN_RIGHT are only reached as nextState from
	/// STOPPING, and on their first tick they hand off to TurnLeft or TurnRight, which move on to
	/// TURNING_LEFT or TURNING_RIGHT.
	/// </summary>
	private const int MOVING_FORWARD = 0;
	private const int STANDING_STILL = 1;
	private const int MOVING_LEFT = 2;
	private const int STRAFING_LEFT = 3;
	private const int TURN_LEFT = 4;
	private const int TURNING_LEFT = 5;
	private const int WALKING_LEFT = 6;
	private const int MOVING_RIGHT = 7;
	private const int STRAFING_RIGHT = 8;
	private const int TURN_RIGHT = 9;
	private const int TURNING_RIGHT = 10;
	private const int WALKING_RIGHT = 11;
	private const int STOPPING = 12;


	/// <summary>
	/// Angles are in degrees. Strafing begins only when the player is within ±38 and ends beyond
	/// ±40, and walking ends once the player is back inside ±38. The 2 degree gap keeps a player
	/// near the edge from flipping the boss between modes every frame.
	/// </summary>
	private const float MAX_STRAFE_ANGLE = 40f;
	private const float MIN_WALK_ANGLE = 38f;
	/// <summary>
	/// Within 1 unit of a side marker, MOVING_LEFT or MOVING_RIGHT switches to the opposite side.
	/// Within 2 units, the boss will neither pick that marker nor turn toward it.
	/// </summary>
	private const float MIN_TARGET_MOVE_DISTANCE = 1f;
	private const float MIN_TURN_TO_TARGET_DISTANCE = 2f;


	public Transform moveTarget;
	public Transform leftTarget;
	public Transform rightTarget;
	public float moveForwardSpeed = 0.02f;
	/// <summary>
	/// Bounds for Random.Range, giving the length of each standing interval, which also caps how
	/// long the following strafe or walk can last.
	/// </summary>
	public float minDirectionChangeTime = 2f;
	public float maxDirectionChangeTime = 4f;

	/// <summary>
	/// Returned by TurnEnemyToTarget. It is set while standing and cleared for strafing and by
	/// StopMovement, so the base stops rotating the boss while this class orients it.
	/// </summary>
	private bool turnToTarget = true;

	/// <summary>
	/// Set when moveTarget is first reached and never cleared here, so from then on ShouldDraw
	/// stays true.
	/// </summary>
	private bool shouldDraw = false;
	private int enemyState = MOVING_FORWARD;
	
	/// <summary>
	/// Written only by StopMovement and read by STOPPING once the enemy has halted.
	/// </summary>
	private int nextState = STANDING_STILL;
	
	private GameObject enemyModel;
	private GameObject playerObject;
	
	/// <summary>
	/// Set when a strafe or walk reaches that side. The next random pick of the same side goes the
	/// other way instead and clears the flag.
	/// </summary>
	private bool movedLeft = false;
	private bool movedRight = false;
	
	/// <summary>
	/// True when TurnLeft or TurnRight turned the model to face away from the side marker. The walk
	/// toward it then uses speed -0.5 so the model backs up to it.
	/// </summary>
	private bool walkingBackwards = false;

	
	/// <summary>
	/// Reset at every random decision. Because nextMovementChangeTime starts at 0, the first
	/// STANDING_STILL frame with a positive deltaTime decides immediately.
	/// </summary>
	private float timeSinceMovementChange = 0.0f;
	private float nextMovementChangeTime = 0.0f;
	
	/// <summary>
	/// The model's local yaw at init. GetAngleToTarget subtracts any local rotation added since
	/// then.
	/// </summary>
	private float initialEnemyAngle;
	private float initialTurnAngle = 0.0f;

	void Start () {
		OnStart();
	}
	
	void Update () {
		OnUpdate();
	}

	public override bool ShouldDraw(){
		if ( shouldDraw ) {
						return true;
				}

		return base.ShouldDraw ();
	}

	/// <summary>
	/// Hides the marker objects' renderers. Each marker is null-checked, so unassigned markers are
	/// allowed here.
	/// </summary>
	public override void OnStart() {
		base.OnStart ();
		
		if ( moveTarget != null && moveTarget.renderer != null ) {
						moveTarget.renderer.enabled = false;
				}
		
		if ( leftTarget != null && leftTarget.renderer != null ) {
			leftTarget.renderer.enabled = false;
		}

		if ( rightTarget != null && rightTarget.renderer != null ) {
			rightTarget.renderer.enabled = false;
		}
	}
	
	public override void OnUpdate() {
		base.OnUpdate ();
	}

	public override void OnInit() {
		base.OnInit ();
	}

	public override void OnInitBase() {
		base.OnInitBase ();
		
		enemyModel = GetEnemyModel ();
		
		// With no model found, initialEnemyAngle stays 0.
		if ( enemyModel != null ) {
						initialEnemyAngle = enemyModel.transform.localRotation.eulerAngles.y;
				}			
	}
	public override void OnActivate() {
		base.OnActivate ();
		
		// Only the initial state starts the approach. A later reactivation leaves the state
		// machine where it was.
		if ( enemyState == MOVING_FORWARD )	{
						EnemyMoveToTarget (moveTarget, moveForwardSpeed);
				}
	}

	public override void OnDrawAndShoot(){
		base.OnDrawAndShoot ();
	}

	public override void OnDeactivate() {
		// Stops the movement before the base deactivates.
		EnemyStopMovement ();
		base.OnDeactivate ();
	}

	public override bool TurnEnemyToTarget() {
		return turnToTarget;
	}

	public override void OnActiveUpdate() {
		base.OnActiveUpdate ();
		
		//Increment state timer always
		playerObject = GetPlayerObject ();
		
		// The timer advances every active frame, whatever the state.
		timeSinceMovementChange += Time.deltaTime;
		
		switch ( enemyState ) {
		
		case MOVING_FORWARD:
			if ( IsEnemyAtMovementTarget() ) {
				EnemyStopMovement ();
				enemyState = STANDING_STILL;

				shouldDraw = true;
			}
			break;
			
		case STANDING_STILL:
			// Reapplied on every standing frame, which undoes the fast turn and disabled facing
			// left over from turning, strafing and stopping.
			turnToTarget = true;

			SetEnemyFastTurn(false);

			if ( timeSinceMovementChange > nextMovementChangeTime ) {
				
				timeSinceMovementChange = 0.0f;
				
				nextMovementChangeTime = Random.Range (minDirectionChangeTime, maxDirectionChangeTime);
				
				// The int overload excludes the upper bound, so r is 0, 1 or 2 with equal chance.
				// A 0 just waits another freshly drawn interval.
				int r = Random.Range(0,3);

				switch ( r ) {
					case 0:
						enemyState = STANDING_STILL;
						break;
					case 1:
						// Example: leftTarget 1.5 units away and movedLeft false gives
						// MOVING_RIGHT, because 1.5 is below MIN_TURN_TO_TARGET_DISTANCE.
						if ( movedLeft ) {
														enemyState = MOVING_RIGHT;
														movedLeft = false;
												} else {
														float distanceToLeftTarget = Vector3.Distance ( enemyModel.transform.position, leftTarget.position );
														
														if ( distanceToLeftTarget >= MIN_TURN_TO_TARGET_DISTANCE ) {
																		enemyState = MOVING_LEFT;
												} else {
																		enemyState = MOVING_RIGHT;
												}
												}
						break;
					case 2:
						if ( movedRight ) {
														enemyState = MOVING_LEFT;
														movedRight = false;
												} else {
														float distanceToRightTarget = Vector3.Distance ( enemyModel.transform.position, rightTarget.position );
														
														if ( distanceToRightTarget >= MIN_TURN_TO_TARGET_DISTANCE ) {
																		enemyState = MOVING_RIGHT;
												} else {
																		enemyState = MOVING_LEFT;
												}
												}
						break;
				}
			}
						
			break;
		
		case MOVING_LEFT:
			// This state lasts one frame. It either flips sides, starts a strafe, or starts a
			// turn.
			if ( enemyModel != null && playerObject != null ) {
								float distanceToLeftTarget = Vector3.Distance ( enemyModel.transform.position, leftTarget.position );
								if ( distanceToLeftTarget < MIN_TARGET_MOVE_DISTANCE ) {
												enemyState = MOVING_RIGHT;
										} else {

										float angleToPlayer = GetAngleToTarget ( enemyModel, playerObject.transform.position );

										// Example: a player angle of 20 starts a strafe; an angle
										// of 50 calls TurnLeft(50), which turns toward leftTarget
										// facing forward.
										if ( angleToPlayer <= MIN_WALK_ANGLE && angleToPlayer >= -1f* MIN_WALK_ANGLE) {

												EnemyStrafeLeftToTarget(leftTarget);
											
												enemyState = STRAFING_LEFT;
												
												turnToTarget = false;
											
										} else {
												TurnLeft(angleToPlayer);
												
											}
									}
						}
			
			break;
		case STRAFING_LEFT:

			// The strafe has no timer reset of its own, so its length is bounded by the interval
			// drawn at the last standing decision.
			float angleToPlayerForStrafe = GetAngleToTarget ( enemyModel, playerObject.transform.position );

			if ( DidEnemyReachMovementTarget() || ( timeSinceMovementChange > nextMovementChangeTime ) || angleToPlayerForStrafe > MAX_STRAFE_ANGLE || angleToPlayerForStrafe < -1f*MAX_STRAFE_ANGLE) {
				
				if ( DidEnemyReachMovementTarget() ) {
					movedLeft = true;
				}

				// When the player has left the strafing arc, the boss stops and then turns toward
				// the left marker using the saved player angle, provided it is at least 2 units
				// away. Otherwise it just returns to standing.
				if ( angleToPlayerForStrafe > MAX_STRAFE_ANGLE || angleToPlayerForStrafe < -1f*MAX_STRAFE_ANGLE ) {
										float distanceToLeftTarget = Vector3.Distance ( enemyModel.transform.position, leftTarget.position );

										if ( distanceToLeftTarget >= MIN_TURN_TO_TARGET_DISTANCE ) {
														Debug.Log ( "Turn To Left Target Distance: " + distanceToLeftTarget );
														StopMovement(TURN_LEFT, angleToPlayerForStrafe);
												} else {
														StopMovement();
										}
								} else {
											StopMovement ();
								}
			} else {
				// Keeps the body side-on to the marker line during the strafe.
				StrafeRotate();
			}

			break;
		case TURN_LEFT:
			// Runs once after STOPPING, using the player angle that StopMovement saved.
			TurnLeft ( initialTurnAngle );
			break;
		case TURNING_LEFT:
			if (!IsEnemyTurning()) {
														
							// When the standing interval has already run out, a new one is drawn,
							// so the coming walk is not ended on its first frame.
							if ( timeSinceMovementChange > nextMovementChangeTime ) {
								
								timeSinceMovementChange = 0.0f;
								
								nextMovementChangeTime = Random.Range (minDirectionChangeTime, maxDirectionChangeTime);
						
							}

							float angleToTarget = GetEnemyAngleToTarget (leftTarget, walkingBackwards);
							
							// Walking starts only when facing (or back-facing, if
							// walkingBackwards) is within ±5 degrees of the marker. Otherwise the
							// turn is reissued each frame until it is.
							if ( angleToTarget > 5f || angleToTarget < -5f ) {
										Debug.Log ( "Keep Turning Left" );
										EnemyTurnToTarget ( leftTarget, walkingBackwards );
								} else {
										Debug.Log ( "Start Walking Left" );
										if ( walkingBackwards ) {
														EnemyMoveToTarget ( leftTarget, -0.5f );
												} else {
														EnemyMoveToTarget ( leftTarget, 0.25f );
												}
										
										enemyState = WALKING_LEFT;
								}
						}
			
			break;
		case WALKING_LEFT:
			float angleToPlayerWalking = GetAngleToTarget ( enemyModel, playerObject.transform.position );
			// The player-angle test is strict (below 38), while MOVING_LEFT strafes at 38 or less.
			// Each exit returns the boss to STANDING_STILL.
			if ( DidEnemyReachMovementTarget() || (timeSinceMovementChange > nextMovementChangeTime) || (angleToPlayerWalking < MIN_WALK_ANGLE && angleToPlayerWalking > -1f* MIN_WALK_ANGLE)) {

					if ( DidEnemyReachMovementTarget() ) {
																				Debug.Log ( "Reached Left Target" );
									movedLeft = true;
								}
				
					if ( angleToPlayerWalking < MIN_WALK_ANGLE && angleToPlayerWalking > -1f* MIN_WALK_ANGLE) {
																Debug.Log ( "Player Angle less than min walk angle: " + angleToPlayerWalking );
								}

								if( timeSinceMovementChange > nextMovementChangeTime ) {
														Debug.Log ( "Time expired: " + timeSinceMovementChange + "/" + nextMovementChangeTime );
								}					
					StopMovement();
					} else {
												WalkRotate();
							}
			break;

		case MOVING_RIGHT:
			// Mirror of MOVING_LEFT with the right marker. Note that TurnRight tests the opposite
			// sign of the player angle.
			if ( enemyModel != null && playerObject != null ) {
				float distanceToRightTarget = Vector3.Distance ( enemyModel.transform.position, rightTarget.position );
				if ( distanceToRightTarget < MIN_TARGET_MOVE_DISTANCE ) {
										enemyState = MOVING_LEFT;
								} else {
								
								float angleToPlayerRight = GetAngleToTarget ( enemyModel, playerObject.transform.position );
																	
								if ( angleToPlayerRight <= MIN_WALK_ANGLE && angleToPlayerRight >= -1f* MIN_WALK_ANGLE) {

										EnemyStrafeRightToTarget(rightTarget);
										
										enemyState = STRAFING_RIGHT;		

										turnToTarget = false;

									} else {
										TurnRight(angleToPlayerRight);
									}
							}
					}
			

			break;
		case STRAFING_RIGHT:
			
			float angleToPlayerForStrafeRight = GetAngleToTarget ( enemyModel, playerObject.transform.position );

			// Mirror of STRAFING_LEFT. Reaching the marker sets movedRight.
			if ( DidEnemyReachMovementTarget() || ( timeSinceMovementChange > nextMovementChangeTime ) || angleToPlayerForStrafeRight > MAX_STRAFE_ANGLE || angleToPlayerForStrafeRight < -1f*MAX_STRAFE_ANGLE) {
				
				if ( DidEnemyReachMovementTarget() ) {
					movedRight = true;
				}
				
				if ( angleToPlayerForStrafeRight > MAX_STRAFE_ANGLE || angleToPlayerForStrafeRight < -1f*MAX_STRAFE_ANGLE ) {
							float distanceToRightTarget = Vector3.Distance ( enemyModel.transform.position, rightTarget.position );

							if ( distanceToRightTarget >= MIN_TURN_TO_TARGET_DISTANCE ) {
															Debug.Log ( "Turn To Right Target Distance: " + distanceToRightTarget );
															StopMovement(TURN_RIGHT, angleToPlayerForStrafeRight);
													} else {
															StopMovement();
											}
								} else {
								StopMovement ();
							}
			} else {
				StrafeRotate();
			}
			
			break;
		case TURN_RIGHT:
			TurnRight ( initialTurnAngle );
			break;
		case TURNING_RIGHT:
			// Mirror of TURNING_LEFT for rightTarget.
			if (!IsEnemyTurning ()) {
								
				if ( timeSinceMovementChange > nextMovementChangeTime ) {
					
					timeSinceMovementChange = 0.0f;
					
					nextMovementChangeTime = Random.Range (minDirectionChangeTime, maxDirectionChangeTime);
				
				}

				float angleToTarget = GetEnemyAngleToTarget ( rightTarget, walkingBackwards);
									
				if ( angleToTarget > 5f || angleToTarget < -5f ) {
						Debug.Log ( "Keep Turning Right" );
						EnemyTurnToTarget(rightTarget, walkingBackwards);
											} else {
						Debug.Log ( "Start Walking Right" );
						if ( walkingBackwards ) {
							EnemyMoveToTarget ( rightTarget, -0.5f );
						} else {
							EnemyMoveToTarget ( rightTarget, 0.25f );
						}

						enemyState = WALKING_RIGHT;
				}
			}

			break;
		case WALKING_RIGHT:
			float angleToPlayerWalkingRight = GetAngleToTarget ( enemyModel, playerObject.transform.position );
			// Mirror of WALKING_LEFT. Reaching the marker sets movedRight.
			if ( DidEnemyReachMovementTarget() || (timeSinceMovementChange > nextMovementChangeTime) || (angleToPlayerWalkingRight < MIN_WALK_ANGLE && angleToPlayerWalkingRight > -1f* MIN_WALK_ANGLE)) {

				if ( DidEnemyReachMovementTarget() ) {
					Debug.Log ( "Reached Right Target" );
					movedRight = true;
				}

				if ( angleToPlayerWalkingRight < MIN_WALK_ANGLE && angleToPlayerWalkingRight > -1f* MIN_WALK_ANGLE) {
					Debug.Log ( "Player Angle less than min walk angle: " + angleToPlayerWalkingRight );
				}

				if( timeSinceMovementChange > nextMovementChangeTime ) {
					Debug.Log ( "Time expired: " + timeSinceMovementChange + "/" + nextMovementChangeTime );
				}
				StopMovement();
			} else {
				WalkRotate();
			}
			break;
		case STOPPING:
			// Holds here until the base reports the enemy stopped, then restores the normal turn
			// speed and enters the stored state.
			if ( IsEnemyStopped() ) {
				Debug.Log ( "Enemy Stopped" );
				SetEnemyFastTurn(false);
				enemyState = nextState;
			}
			break;
		}
	}

	private void StopMovement() {
		StopMovement ( STANDING_STILL, 0f );
	}

	/// <summary>
	/// The parameters shadow the fields, hence the this-qualified writes. Turning toward the target
	/// is disabled while the enemy stops.
	/// </summary>
	private void StopMovement(int nextState, float initialTurnAngle) {
		EnemyStopMovement ();

		this.nextState = nextState;
		this.initialTurnAngle = initialTurnAngle;

		turnToTarget = false;

		enemyState = STOPPING;
	}

	private void TurnRight(float angleToPlayer) {

		Debug.Log ( "Turn Right Angle To Player: " + angleToPlayer );

		SetEnemyFastTurn(true);
		
		// Example: TurnRight(50) turns the boss reversed and sets walkingBackwards, while
		// TurnRight(-50) turns it to face the marker. TurnLeft reverses on a negative angle
		// instead.
		if ( angleToPlayer > 0f ) {
			Debug.Log ( "Enemy Turn To Right Target Reversed" );
			EnemyTurnToTarget(rightTarget, true);
			
			walkingBackwards = true;
		} else {
			Debug.Log ( "Enemy Turn To Right Target" );
			EnemyTurnToTarget(rightTarget, false);
			
			walkingBackwards = false;
		}
		
		enemyState = TURNING_RIGHT;
	}

	private void TurnLeft(float angleToPlayer) {

		Debug.Log ( "Turn Left Angle To Player: " + angleToPlayer );

		SetEnemyFastTurn(true);

		if ( angleToPlayer < 0f ) {
			Debug.Log ( "Enemy Turn To Left Target Reversed" );
			EnemyTurnToTarget(leftTarget, true);
			
			walkingBackwards = true;
		} else {
			Debug.Log ( "Enemy Turn To Left Target" );
			EnemyTurnToTarget(leftTarget, false);
			
			walkingBackwards = false;
		}

		enemyState = TURNING_LEFT;
		
	}

	/// <summary>
	/// Keeps the farther marker exactly abeam. If leftTarget is nearer, rightTarget is held at -90,
	/// on the model's right; otherwise leftTarget is held at +90. A 2 degree tolerance applies.
	/// </summary>
	private void StrafeRotate() {

		float distanceLeft = Vector3.Distance (enemyModel.transform.position, leftTarget.position);
		float distanceRight = Vector3.Distance (enemyModel.transform.position, rightTarget.position);
		
		if ( distanceLeft < distanceRight ) {
						float angleToRightTargetZeroPos = GetAngleFacingTarget ( enemyModel, rightTarget.position );


						if ( angleToRightTargetZeroPos < -92 || angleToRightTargetZeroPos > -88 ) {
										// Rotating by (-90 - a) moves the signed angle from a to
										// -90. Example: a = -80 gives a rotation of -10.
										enemyModel.transform.Rotate (new Vector3 (0, -90 - angleToRightTargetZeroPos, 0));
								}
				} else {
						float angleToLeftTargetZeroPos = GetAngleFacingTarget ( enemyModel, leftTarget.position );

						if ( angleToLeftTargetZeroPos > 92 || angleToLeftTargetZeroPos < 88 ) {
										enemyModel.transform.Rotate (new Vector3 (0, 90 - angleToLeftTargetZeroPos, 0));
								}
				}
	}

	/// <summary>
	/// Snaps the facing onto whichever marker has the smaller absolute angle, meaning the one
	/// nearer straight ahead, once it is more than 2 degrees off.
	/// </summary>
	private void WalkRotate(){

		float angleToLeftTargetZeroPos = GetAngleFacingTarget ( enemyModel, leftTarget.position );
		float angleToRightTargetZeroPos = GetAngleFacingTarget ( enemyModel, rightTarget.position );
				
		
		if ( Mathf.Abs(angleToLeftTargetZeroPos) < Mathf.Abs(angleToRightTargetZeroPos) ) {
				if ( angleToLeftTargetZeroPos < - 2 || angleToLeftTargetZeroPos > 2 ) {
						Debug.Log ( "Rotate: " + (-1*angleToLeftTargetZeroPos));
						enemyModel.transform.Rotate (new Vector3 (0, -1*angleToLeftTargetZeroPos, 0));
				}
				
		} else {
				if ( angleToRightTargetZeroPos < - 2 || angleToRightTargetZeroPos > 2 ) {
						Debug.Log ( "Rotate: " + (-1*angleToRightTargetZeroPos));
						enemyModel.transform.Rotate (new Vector3 (0, -1*angleToRightTargetZeroPos, 0));
				}

		}


	}

	/// <summary>
	/// Returns Mathf.DeltaAngle(target yaw, facing yaw), which is facing minus target wrapped into
	/// -180..180. Example: facing yaw 0 and target at yaw 30 gives -30.
	/// </summary>
	float GetAngleFacingTarget( GameObject enemyModel, Vector3 target ) {

		Vector3 relPos = target - enemyModel.transform.position;
		float angle = Vector3.Angle(relPos, enemyModel.transform.forward);

		//Use quaternions to resolve the 180..-180 issue.
   		Quaternion lookRot = Quaternion.LookRotation(relPos);
 	  	Quaternion myRot = Quaternion.LookRotation(enemyModel.transform.forward);
		return Mathf.DeltaAngle(lookRot.eulerAngles.y, myRot.eulerAngles.y);
	}

	/// <summary>
	/// Uses the same signed angle as GetAngleFacingTarget, then removes the model's local yaw
	/// change since init, so the result is measured against the starting facing.
	/// </summary>
	private float GetAngleToTarget ( GameObject enemyModel, Vector3 target ) {

		Vector3 relPos = target - enemyModel.transform.position;
		float angle = Vector3.Angle(relPos, enemyModel.transform.forward);

		//Use quaternions to resolve the 180..-180 issue.
   		Quaternion lookRot = Quaternion.LookRotation(relPos);
 	  	Quaternion myRot = Quaternion.LookRotation(enemyModel.transform.forward);
	    float signedAngle  = Mathf.DeltaAngle(lookRot.eulerAngles.y, myRot.eulerAngles.y);


		//Now rotate it back towards the frame of reference
		float enemyChildAngle = enemyModel.transform.localRotation.eulerAngles.y - initialEnemyAngle;
		
		// eulerAngles lie in 0..360, so the difference can fall anywhere in (-360, 360). Example:
		// a yaw of 350 with initial 0 gives 350, wrapped to -10. A yaw of 10 with initial 350
		// gives -340, wrapped to 20.
		if ( enemyChildAngle > 180 ) {
			enemyChildAngle = -1*(360 - enemyChildAngle);
		} else if ( enemyChildAngle < -180 ) {
			enemyChildAngle = 360 + enemyChildAngle;
		}
		
		return signedAngle - enemyChildAngle;
	}
}
