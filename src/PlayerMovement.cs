/*
 * Moves a CharacterController along a chain of PlayerMovementTarget waypoints, allows sideways
 * strafing within per-target limits, and drives the navigation arrow and the enemy-pointing
 * arrows. StartMovement calls OnNewTarget, which records the segment from the previous end point
 * to the new target, resets that target's enemies and objects, and polls CheckEnemies until all of
 * them are dead. StartNewTarget then promotes newTarget to movementTarget and sets the speed.
 * Update steers and moves toward movementTarget each frame. When ReachedMovementTarget reports
 * arrival, Update hands nextTarget back to OnNewTarget, and a null next target completes the
 * level.
 */
using UnityEngine;
using System.Collections;

public class PlayerMovement : MonoBehaviour {

	/// <summary>
	/// Strafe acts only on left and right; any other value sets the target strafe speed to zero.
	/// </summary>
	public enum StrafeDirection { none=0, left=1, right=2 };

	/// <summary>
	/// Seconds between CheckEnemies polls while enemies at the pending target are still alive.
	/// </summary>
	private const float CHECK_ENEMIES_FREQUENCY = 1.0f;
	/// <summary>
	/// Degrees within which the camera counts as facing the turn indicator target, which hides the
	/// indicator.
	/// </summary>
	private const float MAX_CAMERA_ANGLE_DIFF = 25;
	/// <summary>
	/// Left/right and up/down thresholds, in degrees, beyond which the enemy-pointing arrows start
	/// blinking.
	/// </summary>
	private const float MAX_ENEMY_LR_CAMERA_ANGLE_DIFF = 15;
	private const float MAX_ENEMY_UD_CAMERA_ANGLE_DIFF = 25;
	private const float NAVIGATION_ARROW_OFFSET = 270;
	/// <summary>
	/// SetCameraAngle shows the tin can hint only for camera angles in the range (0, 90].
	/// </summary>
	private const float TIN_CAN_HINT_ANGLE = 90;
	public PlayerMovementTarget movementTarget;
	/// <summary>
	/// ReachedMovementTarget uses this in two ways: closer than this distance counts as arrived,
	/// and moving away by more than it from the closest distance seen counts as passed.
	/// </summary>
	public float movementTargetTriggerDistance = 0.3f;
	/// <summary>
	/// Within this distance of the target the heading is left unchanged and only forward movement
	/// continues.
	/// </summary>
	public float minTurnToTargetDistance = 2.0f;
	/// <summary>
	/// When set, arrival distance is measured from this transform instead of the controller.
	/// </summary>
	public Transform footPosition;
	public GameObject guiObject;
	public bool disableAutoMovement;
	public GameObject navigationArrowObject;
	public float initialNavigationArrowAngle;
	public float strafeVelocity = 4;
	/// <summary>
	/// Acceleration in units per second squared toward strafeTargetSpeed; strafeVelocity caps the
	/// speed in either direction.
	/// </summary>
	public float strafeVelocityDelta = 40;
	/// <summary>
	/// Once the target speed is zero, any speed inside plus or minus this value is snapped to zero.
	/// </summary>
	public float minStrafeVelocity = 0.01f;
	public float navigationWarningAngle = 55;
	public float enemyNavigationWarningAngle = 20;
	public bool showTinCanHint = false;
	private CharacterController controller;
	private ArrowController arrowController;
	private GUIController guiController;
	private NavigationArrow navigationArrow;
	/// <summary>
	/// Forward speed; it is zero from OnNewTarget until StartNewTarget sets it from the target.
	/// </summary>
	private float currentSpeed;
	private float targetSpeed;
	/// <summary>
	/// Turn angles in degrees: the turn lerps from startTurnAngle toward targetTurnAngle over
	/// turnTime.
	/// </summary>
	private float startTurnAngle;
	private float currentTurnAngle;
	private float targetTurnAngle;
	private float currentCameraAdjust;
	private float targetCameraAdjust;
	private float currentCameraAngle;
	private float turnTime;
	private float cameraTurnTime;
	/// <summary>
	/// Smallest distance to the current target seen so far; ReachedMovementTarget uses it to detect
	/// that the player has passed the target.
	/// </summary>
	private float minTargetDistance;
	private bool minTargetDistanceSet;
	private float cameraAdjustLerpTime;
	private float turnLerpTime;
	/// <summary>
	/// True while waiting at a target, that is, from OnNewTarget until StartNewTarget runs after
	/// the enemies are dead.
	/// </summary>
	private bool reachedMovementTarget;
	private float timeAtTarget;
	/// <summary>
	/// Signed distance from the startPoint–endPoint line: negative when the player is left of it,
	/// positive when right.
	/// </summary>
	private float strafePosition;
	private float strafeSpeed;
	private float strafeTargetSpeed;
	private float maxStrafeLeft;
	private float maxStrafeRight;
	private float navigationArrowAngle;
	/// <summary>
	/// The arrow eases toward navigationArrowTarget; the lerp restarts from navigationArrowLerpTime
	/// whenever the target jumps by more than 3 degrees.
	/// </summary>
	private float navigationArrowTarget;
	private float navigationArrowLerpTime;
	private float lastNavigationTarget;
	private float navigationArrowOvershoot;
	/// <summary>
	/// Target announced by OnNewTarget and waiting for its enemies to die; StartNewTarget promotes
	/// it to movementTarget.
	/// </summary>
	private PlayerMovementTarget newTarget;
	private GameObject nextEnemy;
	private EnemyController nextEnemyController;
	private float angleToEnemy;
	private bool showEnemyArrows;
	private GameObject playerObject;
	/// <summary>
	/// Toggled by ReverseStrafe; it flips the manual strafe direction and swaps the left/right
	/// limits each time a target is started.
	/// </summary>
	private bool reverseStrafe;
	private PlayerHealth playerHealth;
	private GameObject scoreText;
	private ScoreKeeper scoreKeeper;
	/// <summary>
	/// Ends of the current path segment; endPointSet lets each new segment start where the previous
	/// one ended.
	/// </summary>
	private Vector3 startPoint;
	private Vector3 endPoint;
	private bool endPointSet;
	private PlayerMovementTarget lastTarget;
	private bool useManualStrafeDirection;
	/// <summary>
	/// World heading in degrees on the XZ plane, where 0 is +z and 90 is +x.
	/// </summary>
	private float manualStrafeDirection;
	private bool isStrafeEnabled;
	private bool cameraAngleSet;
	private bool navigatingToEnemy;
	private bool tinCanHintShown;
	private bool navigationWarning;
	private bool recenterHelpShown;
	
	// Use this for initialization
	void Start () {
		// The arrow starts already at its initial angle, so there is nothing to lerp toward yet.
		navigationArrowLerpTime = Time.time;
		navigationArrowTarget = initialNavigationArrowAngle;
		navigationArrowAngle = initialNavigationArrowAngle;
		lastNavigationTarget = initialNavigationArrowAngle;

		if (navigationArrowObject != null) {
			navigationArrow = navigationArrowObject.GetComponent<NavigationArrow>();
		}

		if (guiObject != null) {
			arrowController = guiObject.GetComponent<ArrowController>();
			guiController = guiObject.GetComponent<GUIController>();
		}

		scoreText = GameObject.FindGameObjectWithTag("ScoreText");
		if (scoreText != null) {
			scoreKeeper = scoreText.GetComponent<ScoreKeeper>();
		}

		// Requires a CharacterController on this object, because the next statement dereferences
		// it.
		controller = (CharacterController)GetComponent("CharacterController");
		startPoint = controller.gameObject.transform.position;

		playerObject = GameObject.FindGameObjectWithTag("MainCamera");

		if (playerObject != null) {
			playerHealth = playerObject.GetComponent<PlayerHealth>();
		}
	}

	/// <summary>
	/// Falls back to newTarget when no movementTarget is assigned; the first OnNewTarget call
	/// starts the segment at the current position.
	/// </summary>
	public void StartMovement() {
		startPoint = controller.gameObject.transform.position;

		if (movementTarget == null) {
			movementTarget = newTarget;
		}
		
		if (movementTarget != null) {
			OnNewTarget(movementTarget);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Once the player is dead, nothing moves or updates.
		if (playerHealth != null && playerHealth.IsDead()) {
			return;
		}

		// The arrow is driven only after SetCameraAngle has supplied a camera angle.
		if (navigationArrowObject != null && cameraAngleSet) {
			float angle = CalcNavigationArrowAngle();
			float warningAngle = navigationWarningAngle;
			// While the arrow points at an enemy, a narrower warning angle applies.
			if (navigatingToEnemy) {
				warningAngle = enemyNavigationWarningAngle;
				navigationWarning = true;
			}

			if (navigationArrow != null && Mathf.Abs(angle) >= warningAngle) {
				navigationArrow.SetArrowColorBad();
				navigationWarning = true;
			}
			else {
				if (navigationArrow != null) {
					navigationArrow.SetArrowColorGood();
				}
				navigationWarning = false;
			}
			// Sets the arrow's z rotation to the offset minus the relative angle; for example, an
			// angle of 30 gives 240.
			navigationArrowObject.transform.localEulerAngles = new Vector3(navigationArrowObject.transform.localEulerAngles.x, navigationArrowObject.transform.localEulerAngles.y, -1 * angle + NAVIGATION_ARROW_OFFSET);
		}
		
		// Recenter help is shown at most once, only while moving with a warning active, and not
		// when the pending target's hint is "HandSwipeRight". The stored return value makes the
		// call repeat until it reports success.
		if (!recenterHelpShown && currentSpeed > 0 && navigationWarning && newTarget != null &&
		    !newTarget.hintDialogToShow.Equals ("HandSwipeRight")) {
			recenterHelpShown = guiController.ShowRecenterHelp ();
		}

		if (StrafeEnabled()) {
			if (strafeSpeed != 0) {
				float strafeDistance = strafeSpeed * Time.deltaTime;
				
				// The lateral position is recomputed from the geometry each frame rather than
				// summed from strafe steps.
				strafePosition = 0;
				Vector3 currentPoint = controller.gameObject.transform.position;
				Vector3 closestPoint = ClosestPointOnLine(startPoint, endPoint, currentPoint);
				strafePosition = -1 * LeftRight(closestPoint) * Vector3.Distance(currentPoint, closestPoint);
				// Shifts the targets sideways by the same offset, so the player keeps running
				// parallel to the line instead of steering back to the centre.
				Vector3 closestTargetPoint = endPoint + (currentPoint - closestPoint);
				if (movementTarget != null) {
					movementTarget.transform.position = new Vector3(closestTargetPoint.x, movementTarget.transform.position.y, closestTargetPoint.z);
				}
				
				if (newTarget != null && newTarget != movementTarget) {
					newTarget.transform.position = new Vector3(closestTargetPoint.x, newTarget.transform.position.y, closestTargetPoint.z);
				}
				
				// Reaching a limit only zeroes the target speed; the speed then ramps down at
				// strafeVelocityDelta, so the player drifts a little further before stopping.
				if (strafeDistance < 0 && strafePosition < -1 * maxStrafeLeft) {
					strafeTargetSpeed = 0;
				} else if (strafeDistance > 0 && strafePosition > maxStrafeRight) {
					strafeTargetSpeed = 0;
				}
				
				if (useManualStrafeDirection) {
					
					// Converts degrees to a direction vector; for example, 90 gives (1, 0, 0).
					Vector3 moveDirection = new Vector3(Mathf.Sin((Mathf.PI/180)*manualStrafeDirection), 0, Mathf.Cos((Mathf.PI/180)*manualStrafeDirection));
					controller.Move(moveDirection * strafeDistance);
					
				} else {
					// Without a manual direction, the strafe runs along the controller's own right
					// axis.
					controller.Move (controller.transform.right * strafeDistance);
				}
				
				if (guiController != null && guiController.isMultiplayer) {
					guiController.MultiplayerSendEnemyPosition(transform.position);
				}
			}
			
			// Ramps the speed toward the target; with a delta of 40 at 60 frames per second, each
			// step is about 0.67, so reaching a speed of 4 takes about 6 frames.
			if (strafeSpeed < strafeTargetSpeed) {
				strafeSpeed = strafeSpeed + (strafeVelocityDelta * Time.deltaTime);
			} else if (strafeSpeed > strafeTargetSpeed) {
				strafeSpeed = strafeSpeed - (strafeVelocityDelta * Time.deltaTime);
			} 
			
			if (strafeSpeed > strafeVelocity) {
				strafeSpeed = strafeVelocity;
			} else if (strafeSpeed < -1 * strafeVelocity) {
				strafeSpeed = -1 * strafeVelocity;
			} else if (strafeTargetSpeed == 0 && strafeSpeed < minStrafeVelocity && strafeSpeed > -1 * minStrafeVelocity) {
				strafeSpeed = 0;
			}
			
		}		
		
		if (!disableAutoMovement) {
			if (movementTarget == null || movementTarget.moveToTarget==true) {
				// This block runs only while waiting at a target for its enemies to be cleared.
				if (reachedMovementTarget && newTarget!=null) {
					timeAtTarget += Time.deltaTime;
				
					// A dead enemy is dropped so that the nearest remaining enemy is picked next.
					if (nextEnemy != null && nextEnemyController != null && nextEnemyController.IsDead()) {
						nextEnemy = null;
						nextEnemyController = null;
						showEnemyArrows = false;
					}

					// Picks the nearest enemy, shows its down arrow, and hides the up/down turn
					// arrows and the turn indicator.
					if (nextEnemy == null && newTarget.GetEnemyCount() > 0) {
						nextEnemy = newTarget.GetNearestEnemy(transform.position);
						if (nextEnemy != null)  {
							nextEnemyController = nextEnemy.GetComponent<EnemyController>();
							nextEnemy.SendMessage("ShowDownArrow");
							showEnemyArrows = true;

							arrowController.TurnArrowOff(ArrowController.POINT_DOWN);
							arrowController.TurnArrowOff(ArrowController.POINT_UP);
							if (movementTarget != null) {
								movementTarget.SetTurnIndicatorVisible(false);
							}
						}
						else {
							showEnemyArrows = false;
						}
					}
					
					if (showEnemyArrows && nextEnemyController != null && playerObject != null) {
						GameObject enemyModel = nextEnemyController.enemyModel;
						if (enemyModel != null) {
							// Aims one unit above the enemy model's origin.
							Vector3 enemyPosition = new Vector3(enemyModel.transform.position.x, enemyModel.transform.position.y + 1.0f, enemyModel.transform.position.z);
							Vector3 direction = enemyPosition - playerObject.transform.position;
							float enemyAngle = Vector3.Angle(direction, playerObject.transform.forward);
							Quaternion enemyDirection = Quaternion.LookRotation(direction);
							Quaternion playerDirection = Quaternion.LookRotation(playerObject.transform.forward);
							angleToEnemy = enemyDirection.eulerAngles.y;
							// DeltaAngle gives camera minus enemy in the range [-180, 180]. A
							// positive angleDiffLR means the enemy's yaw is smaller than the
							// camera's, and a positive angleDiffUD means its pitch is smaller.
							float angleDiffLR = Mathf.DeltaAngle(enemyDirection.eulerAngles.y, playerDirection.eulerAngles.y);
							float angleDiffUD = Mathf.DeltaAngle(enemyDirection.eulerAngles.x, playerDirection.eulerAngles.x);
							
							// Each arrow starts blinking only when it is off and the angle passes
							// the threshold, and turns off once back within it. For example, an
							// angleDiffLR of 20 starts up-left blinking, and 15 or less turns it
							// off.
							if (arrowController.IsArrowOff(ArrowController.POINT_UP_LEFT)) {
								if (angleDiffLR > MAX_ENEMY_LR_CAMERA_ANGLE_DIFF) {
									arrowController.StartArrowBlink(ArrowController.POINT_UP_LEFT);
								}
							} else {
								if (angleDiffLR <= MAX_ENEMY_LR_CAMERA_ANGLE_DIFF) {
									arrowController.TurnArrowOff(ArrowController.POINT_UP_LEFT);
								}
							}
							
							if (arrowController.IsArrowOff(ArrowController.POINT_UP_RIGHT)) {
								if (angleDiffLR < -MAX_ENEMY_LR_CAMERA_ANGLE_DIFF) {
									arrowController.StartArrowBlink(ArrowController.POINT_UP_RIGHT);
								}
							} else {
								if (angleDiffLR >= -MAX_ENEMY_LR_CAMERA_ANGLE_DIFF) {
									arrowController.TurnArrowOff(ArrowController.POINT_UP_RIGHT);
								}
							}
							
							if (arrowController.IsArrowOff(ArrowController.POINT_RIGHT)) {
								if (angleDiffUD > MAX_ENEMY_UD_CAMERA_ANGLE_DIFF) {
									arrowController.StartArrowBlink(ArrowController.POINT_RIGHT);
								}
							} else {
								if (angleDiffUD <= MAX_ENEMY_UD_CAMERA_ANGLE_DIFF) {
									arrowController.TurnArrowOff(ArrowController.POINT_RIGHT);
								}
							}
							
							if (arrowController.IsArrowOff(ArrowController.POINT_LEFT)) {
								if (angleDiffUD < -MAX_ENEMY_UD_CAMERA_ANGLE_DIFF) {
									arrowController.StartArrowBlink(ArrowController.POINT_LEFT);
								}
							} else {
								if (angleDiffUD >= -MAX_ENEMY_UD_CAMERA_ANGLE_DIFF) {
									arrowController.TurnArrowOff(ArrowController.POINT_LEFT);
								}
							}
							
						}
					} else {
						// With no enemy to point at, all four enemy arrows are cleared.
						arrowController.TurnArrowOff(ArrowController.POINT_UP_LEFT);
						arrowController.TurnArrowOff(ArrowController.POINT_UP_RIGHT);
						arrowController.TurnArrowOff(ArrowController.POINT_RIGHT);
						arrowController.TurnArrowOff(ArrowController.POINT_LEFT);
					}
					
				}

				if (movementTarget != null) {
					
					// Hides the turn indicator once the camera is within 25 degrees of its target,
					// or when the target says not to show it.
					if (movementTarget.IsTurnIndicatorVisible()) {
						float diff = GetTurnAngleDiff();
						if (!movementTarget.ShouldShowTurnIndicator() || (diff < MAX_CAMERA_ANGLE_DIFF && diff > -MAX_CAMERA_ANGLE_DIFF)) {
							movementTarget.SetTurnIndicatorVisible(false);

							if (!arrowController.IsArrowOff(ArrowController.POINT_UP)) {
								arrowController.TurnArrowOff(ArrowController.POINT_UP);
							}
							if (!arrowController.IsArrowOff(ArrowController.POINT_DOWN)) {
								arrowController.TurnArrowOff(ArrowController.POINT_DOWN);
							}
						} 
					}
				
					float distanceToMovementTarget = Vector3.Distance(controller.transform.position, movementTarget.transform.position);
					
					if (distanceToMovementTarget >= minTurnToTargetDistance) {
						TurnToTarget(movementTarget.transform);
					}
					
					// Moves forward every frame at currentSpeed, which stays zero until
					// StartNewTarget.
					controller.Move(transform.forward * Time.deltaTime * currentSpeed);
					
					// OnNewTarget clears movementTarget, so forward movement stops until the next
					// target's enemies are dead.
					if (ReachedMovementTarget(distanceToMovementTarget)) {
						lastTarget = movementTarget;
						OnNewTarget(movementTarget.nextTarget);
					}
				}
				
			}

		}

	}
	
	public bool IsShowingNavigationWarning() {
			return navigationWarning;
	}
	
	public bool ShouldShowNavigationWarning() {
			return navigationWarning;
	}
	
	public bool WillStrafe() {
		return !(strafeTargetSpeed==0);
	}
	
	/// <summary>
	/// Strafing needs both the flag from the current target and at least one non-zero limit.
	/// </summary>
	public bool StrafeEnabled() {
		return (isStrafeEnabled && (maxStrafeLeft > 0 || maxStrafeRight > 0));
	}
	
	/// <summary>
	/// Sets the target speed only when still inside the limit on that side. For example, a modifier
	/// of 0.5 with strafeVelocity 4 gives -2 for left.
	/// </summary>
	public void Strafe(StrafeDirection strafeDirection, float speedModifier) {
		if (strafeDirection == StrafeDirection.left && strafePosition >= -1 * maxStrafeLeft) {
			strafeTargetSpeed = -1 * speedModifier * strafeVelocity;
		} else if (strafeDirection == StrafeDirection.right && strafePosition <= maxStrafeRight) {
			strafeTargetSpeed = speedModifier * strafeVelocity;
		} else {
			strafeTargetSpeed = 0;
		}
	}

	/// <summary>
	/// Rescales an ongoing strafe without changing its direction; it does nothing while the target
	/// speed is zero.
	/// </summary>
	public void SetStrafeSpeedModifier (float speedModifier) {
		if (strafeTargetSpeed < 0 && strafePosition >= -1 * maxStrafeLeft) {
			strafeTargetSpeed = -1 * speedModifier * strafeVelocity;
		} else if (strafeTargetSpeed > 0 && strafePosition <= maxStrafeRight) {
			strafeTargetSpeed = speedModifier * strafeVelocity;
		}
	}
	
	public float GetCameraAdjust() {
		return currentCameraAdjust;
	}
	
	public void SetCameraAngle(float cameraAngle) {
		currentCameraAngle = cameraAngle;
		cameraAngleSet = true;
		
		if (showTinCanHint && cameraAngle <= TIN_CAN_HINT_ANGLE && cameraAngle > 0) {
			guiController.ShowTinCanHint();
		}
	}
	
	/// <summary>
	/// Stops the player and resets the per-target distance and lerp state. It then either prepares
	/// the next target or, for null, completes the level.
	/// </summary>
	private void OnNewTarget(PlayerMovementTarget target) {
		minTargetDistance = 0;		
		minTargetDistanceSet = false;
		cameraAdjustLerpTime = 0;
		turnLerpTime = 0;
		currentSpeed = 0;
		movementTarget = null;
		newTarget = target;
		timeAtTarget = 0;
		reachedMovementTarget = true;
		
		if (target != null) {
				// Later segments start at the previous end point, so the reference line follows
				// the chain of waypoints.
				if (endPointSet) {
					startPoint = endPoint;
				} else {
					startPoint = controller.gameObject.transform.position;
					endPointSet = true;
				}
				
				endPoint = target.gameObject.transform.position;
				Vector3 currentPoint = controller.gameObject.transform.position;
				Vector3 closestPointOnLine = ClosestPointOnLine(startPoint, endPoint, currentPoint);
				strafePosition = -1 * LeftRight(closestPointOnLine) * Vector3.Distance(currentPoint, closestPointOnLine);
				
				if (target.isStrafeEnabled) {
					Vector3 closestPointOnTarget;

					// Pulls the target's lateral offset back within its limits. For example, with
					// a strafePosition of -3 and maxStrafeLeft 1, the factor is -1/3, placing the
					// target 1 unit off the line on the player's side.
					if (strafePosition < -1 * target.maxStrafeLeft) {
						closestPointOnTarget = endPoint - (target.maxStrafeLeft / strafePosition) * (currentPoint - closestPointOnLine);
					} else if (strafePosition > target.maxStrafeRight) {
						closestPointOnTarget = endPoint + (target.maxStrafeRight / strafePosition) * (currentPoint - closestPointOnLine);
					} else {
						closestPointOnTarget = endPoint + (currentPoint - closestPointOnLine);
					}

					target.transform.position = new Vector3(closestPointOnTarget.x, target.transform.position.y, closestPointOnTarget.z);
				}
	
			maxStrafeLeft = newTarget.maxStrafeLeft;
			maxStrafeRight = newTarget.maxStrafeRight;
			useManualStrafeDirection = newTarget.useManualStrafeDirection;
			
			// The manual direction is taken from the target only when it differs from the current
			// one.
			if (useManualStrafeDirection && newTarget.manualStrafeDirection != manualStrafeDirection) {
				manualStrafeDirection = newTarget.manualStrafeDirection;
				maxStrafeLeft = newTarget.maxStrafeLeft;
				maxStrafeRight = newTarget.maxStrafeRight;
			}
			
			if (reverseStrafe) {
				if (manualStrafeDirection <= 0) {
					manualStrafeDirection += 180;
				} else {
					manualStrafeDirection -= 180;
				}
			}
			
			// Resets the target's enemies and objects before enabling and activating them again.
			target.DeactivateEnemies();
			target.DestroyEnemies();
			target.DisableObjects();
			
			target.EnableObjects();
			target.ActivateEnemies();
			target.ActivateObjects();
			
			target.StartEnemiesShooting();
			
			// Starts polling; StartNewTarget runs once every enemy at this target is dead.
			CheckEnemies();

		} else {
			// A null next target ends the chain. The score is passed to PlayerHealth and reset two
			// seconds later.
			Debug.Log("Level Complete");

			if (playerHealth != null) {

				int score = 0;

				if (scoreKeeper != null) {
					score = scoreKeeper.GetScore();
					StartCoroutine(ResetScoreDelayed(2));
				}

				playerHealth.LevelComplete(score);
			}

		}
	}

	/// <summary>
	/// Runs as a coroutine, so the reset happens after the delay without blocking the frame.
	/// </summary>
	private IEnumerator ResetScoreDelayed(float delay) {
		
		yield return new WaitForSeconds(delay);
		
		if (scoreKeeper != null) {
			scoreKeeper.ResetScore();
		}
	}

	/// <summary>
	/// Reschedules itself every CHECK_ENEMIES_FREQUENCY seconds until newTarget reports all enemies
	/// dead. Then it starts the target after startDelay, or at once when the delay is zero or
	/// showLevelEnd is set.
	/// </summary>
	private void CheckEnemies() {
		if (newTarget.AllEnemiesDead()) {
			reachedMovementTarget = false;
			
			if (newTarget.startDelay > 0 && !newTarget.showLevelEnd) {
				Invoke("StartNewTarget", newTarget.startDelay);
			} else {
				StartNewTarget();
			}
			
		} else {
			Invoke("CheckEnemies", CHECK_ENEMIES_FREQUENCY);
		}
	}

	private void StartNewTarget() {
		if (newTarget != null) {

			// showLevelEnd is cleared, so the level end is reported only once; movementTarget
			// stays null and the player does not move on.
			if (newTarget.showLevelEnd && playerHealth != null) {
				newTarget.showLevelEnd = false;

				Debug.Log("Level Complete");
				
				int score = 0;
				
				if (scoreKeeper != null) {
					score = scoreKeeper.GetScore();
					StartCoroutine(ResetScoreDelayed(2));
				}
				
				playerHealth.LevelComplete(score);
			} else {
				
				movementTarget = newTarget;

				reachedMovementTarget = false;
				isStrafeEnabled = movementTarget.isStrafeEnabled;
				maxStrafeLeft = movementTarget.maxStrafeLeft;
				maxStrafeRight = movementTarget.maxStrafeRight;

				if (guiController != null) {
					
					// The dodge buttons follow whether strafing is possible at this target.
					guiController.EnableDodgeRight(StrafeEnabled());
					guiController.EnableDodgeLeft(StrafeEnabled());
					
					if (movementTarget.fadeMusic) {
						guiController.FadeOutMusic(2);
					} else if (movementTarget.startMusic) {
						guiController.PlayLevelBackgroundMusic();
					}
				}
							
				useManualStrafeDirection = movementTarget.useManualStrafeDirection;
				manualStrafeDirection = movementTarget.manualStrafeDirection;
				
				// Reverse mode flips the direction by 180 degrees and swaps the limits, which
				// keeps left and right relative to the player.
				if (reverseStrafe) {
					if (manualStrafeDirection <= 0) {
						manualStrafeDirection += 180;
					} else {
						manualStrafeDirection -= 180;
					}
				}
				
				if (reverseStrafe) {
					float tmp = maxStrafeLeft;
					maxStrafeLeft = maxStrafeRight;
					maxStrafeRight = tmp;
				}
				
				// Speed, camera adjust and turn times are set only for targets the player actually
				// moves to.
				if (!disableAutoMovement && movementTarget.moveToTarget==true) {
					// The new turn lerps from wherever the previous turn ended.
					startTurnAngle = currentTurnAngle;
					currentSpeed = movementTarget.movementSpeed;
					targetCameraAdjust = movementTarget.cameraAdjust;


					turnTime = movementTarget.turnTime;
					cameraTurnTime = movementTarget.cameraTurnTime;
				}

				// Each hint dialog is shown only if the GUI reports it has not been shown before.
				if (newTarget.hintDialogToShow != null && newTarget.hintDialogToShow.Length > 0 &&
				    guiController != null	&& !guiController.DialogShown(newTarget.hintDialogToShow)) {
					guiController.ShowHintDialog(newTarget.hintDialogToShow);
				}

				// Targets that are not moved to are passed through at once; OnNewTarget clears
				// movementTarget, so the analytics below are skipped for them.
				if (movementTarget.moveToTarget==false) {
					OnNewTarget(movementTarget.nextTarget);
				}
				
				if (movementTarget != null && guiController != null) {
					Analytics analytics = guiController.getAnalytics();
					if(analytics != null) 
						analytics.recordOneTimeUserMetric("MT-" + movementTarget.name);
				}
			}
		}
	}
	
	/// <summary>
	/// Computes the target's yaw relative to the current heading and wraps it so the turn takes the
	/// short way. For example, 350 from a start of 0 becomes -10. Rotate applies a relative
	/// rotation, so currentTurnAngle is added to the heading on each call.
	/// </summary>
	private void TurnToTarget(Transform target) {
		if (target != null) {
			Vector3 playerTargetDirection = target.position - transform.position;
			
			Quaternion playerTargetDirectionQuaternion = Quaternion.LookRotation(playerTargetDirection);
			targetTurnAngle = playerTargetDirectionQuaternion.eulerAngles.y - transform.rotation.eulerAngles.y;
			
			float turnAngleDiff = targetTurnAngle - startTurnAngle; 
			
			if (turnAngleDiff > 180) {
				targetTurnAngle = -1 * (360 - targetTurnAngle + startTurnAngle);
			} else if (turnAngleDiff < -180) {
				targetTurnAngle = 360 - startTurnAngle + targetTurnAngle;
			}
			
			if (currentTurnAngle != targetTurnAngle) {
				
				if (turnTime > 0) {
					// The fraction exceeds 1 after turnTime has passed, but Mathf.Lerp clamps it,
					// so the angle holds at the target.
					float fractionComplete = turnLerpTime / turnTime;
					currentTurnAngle = Mathf.Lerp(startTurnAngle, targetTurnAngle, fractionComplete);
					turnLerpTime = turnLerpTime + Time.deltaTime;
				} else {
					currentTurnAngle = targetTurnAngle;
				}
			}

			controller.transform.Rotate(new Vector3(controller.transform.eulerAngles.x, currentTurnAngle, controller.transform.eulerAngles.z)); 
			currentCameraAdjust = currentCameraAdjust - currentTurnAngle;
		}
	}
	
	/// <summary>
	/// Returns the signed shortest difference, in the range [-180, 180], between the turn indicator
	/// target and the camera angle.
	/// </summary>
	private float GetTurnAngleDiff() {
		float turnAngle = 0;

		if (movementTarget != null) {
			turnAngle = movementTarget.GetTurnIndicatorTarget();
		} else if (newTarget != null) {
			turnAngle = newTarget.GetTurnIndicatorTarget();
		}
			
		return Mathf.DeltaAngle(turnAngle, currentCameraAngle);
	}

	/// <summary>
	/// The arrow points at a live enemy first, otherwise at the current target's indicator,
	/// otherwise at the pending target's. The fraction grows by 0.5 per second after a restart, and
	/// LerpAngle is applied to the already-moved angle, so the arrow eases in quickly. The result
	/// is relative to the camera.
	/// </summary>
	private float CalcNavigationArrowAngle() {
		if (nextEnemy != null && nextEnemyController != null && !nextEnemyController.IsDead() && showEnemyArrows) {
			navigationArrowTarget = angleToEnemy;
		} else if (movementTarget != null) {
			navigationArrowTarget = movementTarget.GetTurnIndicatorTarget();
		} else if (newTarget != null) {
			navigationArrowTarget = newTarget.GetTurnIndicatorTarget();
		}
		
		if (Mathf.Abs(navigationArrowTarget - lastNavigationTarget) > 3) {
			lastNavigationTarget = navigationArrowTarget;
			navigationArrowLerpTime = Time.time;
		}

		float fractionComplete = (Time.time - navigationArrowLerpTime)*0.5f;

		navigationArrowAngle = Mathf.LerpAngle(navigationArrowAngle, navigationArrowTarget, fractionComplete);
		
		if (nextEnemy != null && showEnemyArrows) {
			// navigatingToEnemy turns on only once the arrow has settled within 1 degree of the
			// enemy direction.
			if (Mathf.Abs(navigationArrowAngle - navigationArrowTarget) < 1 && nextEnemy != null) {
				navigatingToEnemy = true;
			}
		} else {
			navigatingToEnemy = false;
		}

		return Mathf.DeltaAngle(navigationArrowAngle, currentCameraAngle);
	}
	
	/// <summary>
	/// Arrival means being within the trigger distance, or having moved more than the trigger
	/// distance away from the closest point reached. For example, with a trigger of 0.3, a minimum
	/// of 0.8 and a current distance of 1.2, 0.4 exceeds 0.3, so the target is reached. The first
	/// call only records the minimum, and the passed-in distance is recomputed.
	/// </summary>
	private bool ReachedMovementTarget(float distanceToMovementTarget) {
		if (movementTarget != null) {

			if (movementTarget.moveToTarget==false) {
				return true;
			}

			if (footPosition != null) {
				distanceToMovementTarget = Vector3.Distance(footPosition.position, movementTarget.transform.position);
			} else {
				distanceToMovementTarget = Vector3.Distance(controller.transform.position, movementTarget.transform.position);
			}
			
			if (minTargetDistanceSet) {
				if ((distanceToMovementTarget - minTargetDistance) > movementTargetTriggerDistance ||
					distanceToMovementTarget < movementTargetTriggerDistance) {
						return true;
				}
			}
			
			if (!minTargetDistanceSet) {
				minTargetDistanceSet = true;
				minTargetDistance = distanceToMovementTarget;
			} else {
				if (distanceToMovementTarget < minTargetDistance) {
					minTargetDistance = distanceToMovementTarget;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Swaps the limits and turns the manual direction around by 180 degrees; for example, -90
	/// becomes 90 and 180 becomes 0.
	/// </summary>
	public void ReverseStrafe() {
		reverseStrafe = !reverseStrafe;
		float tmpMaxRight = maxStrafeLeft;
		maxStrafeLeft = maxStrafeRight;
		maxStrafeRight = tmpMaxRight;
		
		if (manualStrafeDirection <= 0) {
			manualStrafeDirection += 180;
		} else {
			manualStrafeDirection -= 180;
		}

	}

	/// <summary>
	/// Projects the point onto the segment and clamps the result to its ends. If the two ends
	/// coincide, the normalized direction is zero and lineStart is returned.
	/// </summary>
	public Vector3 ClosestPointOnLine(Vector3 lineStart, Vector3 lineEnd, Vector3 point) {
		Vector3 realLine = point - lineStart;
		Vector3 normal = (lineEnd - lineStart).normalized;
		float maxPos = Vector3.Distance(lineStart, lineEnd);
		float pVal = Vector3.Dot(normal, realLine);
		if(pVal <= 0){
			return lineStart;
		}
		if (pVal >= maxPos){
			return lineEnd;
		}
		
		return lineStart + normal * pVal;
	}
	
	/// <summary>
	/// Returns 1 when the position is to the right of the forward axis, -1 when left, and 0 when
	/// directly ahead or behind; Unity's left-handed cross product of forward and right points up.
	/// </summary>
	public float LeftRight(Vector3 targetPosition) {
		
		Vector3 dir = targetPosition - transform.position;
		var cross = Vector3.Cross(transform.forward, dir);
		var dot = Vector3.Dot(cross, transform.up);
		
		if (dot > 0) {
			return 1;
		} else if (dot < 0) {
			return -1;
		}
		return 0;
	} 
	
}
