/*
 * Drives an on-screen opponent from remote messages and, optionally, keyboard test controls.
 * Position messages move moveTarget, and aim messages ease a spawned rotation point whose child
 * "MultiplayerTarget" is the default thing the model faces. Each active frame, OnActiveUpdate
 * keeps that point on the model, compares moveTarget's local x offset with the model's position to
 * pick a move direction, and combines it with the quadrant of the tracked target to choose a
 * strafe, a forward walk or a backward walk. Changes of movement pass through STOPPING or
 * TURN_TO_QUADRANT/TURNING, with nextState holding the state to resume. OnActiveUpdate expects
 * enemyModel, targetRotationPoint, moveTarget and trackTarget to have been set, which OnInitBase
 * and the inspector provide.
 */
using System;
using UnityEngine;

public class EnemyMultiplayerBase : EnemyBase {
	/// <summary>
	/// Integer codes held in enemyState and nextState and dispatched by the switch in
	/// OnActiveUpdate. GUN_HOLSTERED (0) is the starting value and becomes STANDING_STILL on the
	/// first active frame.
	/// </summary>
	private const int GUN_HOLSTERED = 0;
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
	private const int MOVE_FORWARD = 12;
	private const int MOVING_FORWARD = 13;
	private const int MOVE_BACK = 14;
	private const int MOVING_BACK = 15;
	private const int STRAFING_LEFT_BACKWARDS = 16;
	private const int STRAFING_RIGHT_BACKWARDS = 17;
	private const int STOPPING = 18;
	private const int TURN_TO_QUADRANT = 19;
	private const int TURNING = 20;
	private const int STRAFE_TO_MOVE_BACK = 21;
	private const float MAX_STRAFE_ANGLE = 40f;
	/// <summary>
	/// While walking, if the player is within plus or minus 38 degrees of the model's adjusted
	/// heading, the walk stops.
	/// </summary>
	private const float MIN_WALK_ANGLE = 38f;
	private const float MIN_TARGET_MOVE_DISTANCE = 1f;
	private const float MIN_TURN_TO_TARGET_DISTANCE = 2f;
	private const float MIN_MOVE_DISTANCE = 1f;
	/// <summary>
	/// Dead band for the z-lock, so z drift within plus or minus 0.3 of moveTarget is left alone
	/// and the model does not jitter around it.
	/// </summary>
	private const float Z_RANGE = 0.3F;
	private const float AIM_TARGET_MOVE_SPEED = 100f;
	/// <summary>
	/// The aim lerp parameter grows by 5 per second, so a received aim rotation takes about 1/5 =
	/// 0.2 s to complete.
	/// </summary>
	private const float TARGET_ROTATION_SPEED = 5f;
	/// <summary>
	/// Both side targets are walk destinations and reference points for StrafeRotate and
	/// WalkRotate, and they are hidden on start.
	/// </summary>
	public	Transform leftTarget;
	public	Transform rightTarget;
	/// <summary>
	/// The position the enemy follows. Network position messages or keyboard strafing write it, and
	/// its local x and z offsets from the model decide the movement.
	/// </summary>
	public	Transform moveTarget;
	public	Transform aimTarget;
	public Transform multiplayerTargetRotationPointPrefab;

	/// <summary>
	/// Lets keys drive strafing and the aim target, and keeps aimTarget visible.
	/// </summary>
	public bool useKeyControls = false;
	/// <summary>
	/// When set, the model faces aimTarget instead of the spawned MultiplayerTarget child.
	/// </summary>
	public bool trackAimTarget = false;
	public	bool showMoveTarget = false;
	/// <summary>
	/// Range for the random timer restarted in the turning states. When the timer runs out, a walk
	/// ends.
	/// </summary>
	public float minDirectionChangeTime = 2f;
	public float maxDirectionChangeTime = 4f;
	/// <summary>
	/// strafeVelocity caps the key strafe speed, strafeVelocityDelta is the acceleration per
	/// second, and minStrafeVelocity is the band that snaps to zero when no key is held.
	/// </summary>
	public	float strafeVelocity = 4f;
	public	float strafeVelocityDelta = 10f;
	public	float minStrafeVelocity = 0.1f;
	public	bool zLock = true;

	/// <summary>
	/// Returned from TurnEnemyToTarget. StopMovement clears it, and nothing in this class sets it
	/// back to true.
	/// </summary>
	bool turnToTarget = true;
	/// <summary>
	/// The state entered once STOPPING or TURNING finishes.
	/// </summary>
	int nextState = STANDING_STILL;
	float zAdjustVelocity = 1f;
	float aimTargetSpeed = 4f;
	/// <summary>
	/// The quadrant the model holds while strafing or walking forward or back. The Start* helpers
	/// set it.
	/// </summary>
	AimQuadrant targetFacing = AimQuadrant.front;
	
	/// <summary>
	/// Subtracted in GetAimQuadrant. With parent yaw 0, a world yaw of 180 becomes 90 and lands in
	/// the front bucket.
	/// </summary>
	float ENEMY_ROTATION_OFFSET = 90;

	/// <summary>
	/// Set on the first active frame, which makes ShouldDraw return true from then on.
	/// </summary>
	bool shouldDraw;
	Vector3 newAimTargetPosition;
	Vector3 lastAimTargetPosition;
	float aimTargetLerpTime;
	int enemyState = 0;
	GameObject enemyModel;
	GameObject playerObject;
	bool movedLeft = false;
	bool movedRight = false;
	bool walkingBackwards = false;
	/// <summary>
	/// The walk timer: time since the last restart, compared against a random limit between the min
	/// and max direction-change times.
	/// </summary>
	float timeSinceMovementChange = 0;
	float nextMovementChangeTime = 0;
	/// <summary>
	/// The model's local yaw at init, used as the baseline in GetAngleToTarget.
	/// </summary>
	float initialEnemyAngle = 0;
	/// <summary>
	/// Stored by StopMovement and read by TURN_LEFT/TURN_RIGHT to decide whether to walk backwards.
	/// The no-argument StopMovement stores 0.
	/// </summary>
	float initialTurnAngle = 0;
	/// <summary>
	/// strafeSpeed ramps toward strafeTargetSpeed, and strafePosition accumulates the distance
	/// travelled by key strafing.
	/// </summary>
	float strafePosition = 0;
	float strafeSpeed = 0;
	float strafeTargetSpeed = 0;
	float angleToTarget = 0;
	GameObject gui;
	GUIController guiController;
	/// <summary>
	/// Copied from GUIController at Start. When true, position messages update only the z of
	/// moveTarget.
	/// </summary>
	bool loopMultiplayerMessages;
	MoveDirection moveDirection;
	AimQuadrant turnToQuadrant;
	Transform trackTarget;
	/// <summary>
	/// An instance spawned from the prefab at the model's pose. Rotating it swings its
	/// MultiplayerTarget child around the enemy.
	/// </summary>
	Transform targetRotationPoint;
	Transform multiplayerTarget;
	/// <summary>
	/// Eased aim rotation: the lerp goes from start to goal while targetRotationChanged is set.
	/// </summary>
	float targetRotationLerpTime;
	Quaternion targetRotationPointStart;
	Quaternion targetRotationPointGoal;
	bool targetRotationChanged;

	void Start()
	{
		// If there is no GUI-tagged object, or it has no GUIController, loopMultiplayerMessages
		// stays false.
		gui = GameObject.FindGameObjectWithTag("GUI");
		if (gui != null)
		{
			guiController = gui.GetComponent<GUIController>();
			if (guiController != null)
			{
				loopMultiplayerMessages = guiController.loopMultiplayerMessages;
			}
		}
		OnStart();
	}
	
	void Update()
	{
		OnUpdate();
	}

	public override bool ShouldDraw()
	{
		// Once drawn, stays drawn, whatever the base class would report.
		if (shouldDraw)
		{
			return true;
		}
		return base.ShouldDraw();
	}

	public override void OnStart ()
	{
		base.OnStart ();
		
		// Hides the helper markers. aimTarget stays visible under key controls, and moveTarget
		// stays visible when showMoveTarget is set.
		if (leftTarget != null && leftTarget.renderer != null)
		{
			leftTarget.renderer.enabled = false;
		}
		if (rightTarget != null && rightTarget.renderer != null)
		{
			rightTarget.renderer.enabled = false;
		}
		if(aimTarget != null && aimTarget.renderer != null && !useKeyControls)
		{
			aimTarget.renderer.enabled = false;
		}
		if (moveTarget != null && moveTarget.renderer != null && !showMoveTarget)
		{
			moveTarget.renderer.enabled = false;
		}
	}

	public override void OnUpdate ()
	{
		base.OnUpdate ();

	}

	public override void OnInit ()
	{
		base.OnInit ();
	}

	public override void OnInitBase ()
	{
		base.OnInitBase ();

		// Turns off the base class's idle turning and auto targeting, so this class controls
		// facing.
		SetEnemyTurnToTargetOnIdle(false);
		EnemySetAutoTarget(false);

		enemyModel = GetEnemyModel();
		if (enemyModel != null)
		{
			initialEnemyAngle = enemyModel.transform.localRotation.eulerAngles.y;

			// If the prefab is unset or instantiation fails, multiplayerTarget stays null, and
			// with trackAimTarget off no target is handed to EnemyTrackTarget.
			if (multiplayerTargetRotationPointPrefab != null)
			{
				targetRotationPoint = (Transform) Instantiate(multiplayerTargetRotationPointPrefab, enemyModel.transform.position, enemyModel.transform.rotation);
				if (targetRotationPoint != null)
				{
					multiplayerTarget = GetChildByName(targetRotationPoint.gameObject, "MultiplayerTarget");
				}
				else
				{
					Debug.Log("Failed to instantiate target rotation point");
				}
			}
		}

		if (trackAimTarget)
		{
			trackTarget = aimTarget;
		}
		else
		{
			trackTarget = multiplayerTarget;
		}
		if (trackAimTarget)
		{
			EnemyTrackTarget(trackTarget);
		}
		else if (multiplayerTarget != null)
		{
			EnemyTrackTarget(multiplayerTarget);
		}
	}

	public override void OnActivate ()
	{
		base.OnActivate ();

	}

	public override void OnDrawAndShoot ()
	{
		base.OnDrawAndShoot ();

	}

	public override void OnDeactivate ()
	{
		// Stops any movement before the base deactivation runs.
		EnemyStopMovement();
		
		base.OnDeactivate ();

	}

	public override bool TurnEnemyToTarget()
	{
		return turnToTarget;
	}
	
	public override void OnActiveUpdate()
	{
		base.OnActiveUpdate();

		// Keeps the rotation point on the model at whole-unit coordinates. For example, a model at
		// (3.4, 0.6, -2.5) gives (3, 1, -2), because Mathf.Round sends .5 to the even integer. The
		// point is moved only when a coordinate differs.
		float rotationPointPosX = Mathf.Round(enemyModel.transform.position.x);
		float rotationPointPosY = Mathf.Round(enemyModel.transform.position.y);
		float rotationPointPosZ = Mathf.Round(enemyModel.transform.position.z);
		if (targetRotationPoint.transform.position.x != rotationPointPosX
			|| targetRotationPoint.transform.position.y != rotationPointPosY
			|| targetRotationPoint.transform.position.z != rotationPointPosZ)
		{
			targetRotationPoint.transform.position = new Vector3(rotationPointPosX, rotationPointPosY, rotationPointPosZ);
		}
		
		// The lerp parameter grows by deltaTime*5, about 12 frames at 60 fps. Quaternion.Lerp
		// clamps t at 1, so the last step lands exactly on the goal, and the flag is cleared once
		// t reaches 1.
		if (targetRotationChanged)
		{
			targetRotationLerpTime = targetRotationLerpTime + Time.deltaTime * TARGET_ROTATION_SPEED;
			targetRotationPoint.rotation = Quaternion.Lerp(targetRotationPointStart, targetRotationPointGoal, targetRotationLerpTime);
			if (targetRotationLerpTime >= 1f)
			{
				targetRotationChanged = false;
			}
		}
		
		if (useKeyControls)
		{
			// ',' strafes left and '.' strafes right. With neither key held, the target speed is
			// set to zero so the strafe slows down.
			if (Input.GetKey(","))
			{
				Strafe(PlayerMovement.StrafeDirection.left);
			}
			else if (Input.GetKey("."))
			{
				Strafe(PlayerMovement.StrafeDirection.right);
			}
			else
			{
				Strafe(PlayerMovement.StrafeDirection.none);
			}
			
			if (trackAimTarget)
			{
				// H
				if (Input.GetKey("h"))
				{
					aimTarget.Translate(transform.right * -1f * (aimTargetSpeed * Time.deltaTime));
				}
				// J
				else if (Input.GetKey("j"))
				{
					aimTarget.Translate(transform.right * (aimTargetSpeed * Time.deltaTime));
				}
				// I
				else if (Input.GetKey("i"))
				{
					aimTarget.Translate(transform.up * (aimTargetSpeed * Time.deltaTime));
				}
				// M
				else if (Input.GetKey("m"))
				{
					aimTarget.Translate(transform.up * -1f * (aimTargetSpeed * Time.deltaTime));
				}
				// O
				else if (Input.GetKey("o"))
				{
					aimTarget.Translate(transform.forward * -1f * (aimTargetSpeed * Time.deltaTime));
				}
				// U
				else if (Input.GetKey("u"))
				{
					aimTarget.Translate(transform.forward * (aimTargetSpeed * Time.deltaTime));
				}
			}
			
			// Moves moveTarget sideways by this frame's strafe step, which then feeds the x-offset
			// check below.
			if (strafeSpeed != 0f)
			{
				float xMove = strafeSpeed * Time.deltaTime;
				strafePosition += xMove;
				if (moveTarget != null)
				{
					moveTarget.Translate(transform.right * xMove);
				}
			}
			
			// Ramps the speed toward the target speed, clamps it to plus or minus strafeVelocity,
			// and snaps it to zero near zero when no key is held. For example, with speed 0.05,
			// target 0 and dt 0.016, the speed goes to -0.11 and stays there, then goes back to
			// 0.05 and snaps to 0.
			if (strafeSpeed < strafeTargetSpeed)
			{
				strafeSpeed += strafeVelocityDelta * Time.deltaTime;
			}
			else if (strafeSpeed > strafeTargetSpeed)
			{
				strafeSpeed -= strafeVelocityDelta * Time.deltaTime;
			}
			
			if (strafeSpeed > strafeVelocity)
			{
				strafeSpeed = strafeVelocity;
			}
			else if (strafeSpeed < -1f * strafeVelocity)
			{
				strafeSpeed = -1f * strafeVelocity;
			}
			else if (strafeTargetSpeed == 0f
				&& strafeSpeed < minStrafeVelocity
				&& strafeSpeed > -1f * minStrafeVelocity)
			{
				strafeSpeed = 0f;
			}
		}
		
		// check distance to move target
		float moveTargetDistance = Vector3.Distance(enemyModel.transform.position, moveTarget.position);
		
		// get rotation to target
		Vector3 targetDirection = trackTarget.position - enemyModel.transform.position;
		float angle = Vector3.Angle(targetDirection, enemyModel.transform.forward);
		// The world yaw from the model toward trackTarget, which GetAimQuadrant sorts into a
		// quadrant.
		Quaternion targetRotation = Quaternion.LookRotation(targetDirection);
		float targetAngle = targetRotation.eulerAngles.y;
		
		// get enemy rotation
		float enemyAngle = enemyModel.transform.localRotation.eulerAngles.y + transform.localRotation.eulerAngles.y;
		
		// get aim quadrant
		AimQuadrant aimQuadrant = GetAimQuadrant(targetAngle);
		// The model's own yaw goes through the same bucketing. When it equals aimQuadrant, a move
		// can start without a turn.
		AimQuadrant facingQuadrant = GetFacingQuadrant(enemyModel.transform.localRotation.eulerAngles.y);
		
		// Offsets in the parent's local space: x picks left or right movement, and z feeds the
		// z-lock.
		float xAdjustment = moveTarget.localPosition.x - enemyModel.transform.localPosition.x;
		float zAdjustment = moveTarget.localPosition.z - enemyModel.transform.localPosition.z;
		
		// adjust z to match target
		if (zLock)
		{
			// Creeps the model's local z toward moveTarget at zAdjustVelocity (1 unit per second)
			// while it is outside the plus or minus 0.3 band.
			if (zAdjustment > Z_RANGE)
			{
				enemyModel.transform.localPosition = new Vector3(enemyModel.transform.localPosition.x, enemyModel.transform.localPosition.y, enemyModel.transform.localPosition.z + (zAdjustVelocity * Time.deltaTime));
			}
			else if (zAdjustment < -1f * Z_RANGE)
			{
				enemyModel.transform.localPosition = new Vector3(enemyModel.transform.localPosition.x, enemyModel.transform.localPosition.y, enemyModel.transform.localPosition.z - (zAdjustVelocity * Time.deltaTime));
			}
		}
		
		// determine move direction
		if (xAdjustment > MIN_MOVE_DISTANCE)
		{
			moveDirection = MoveDirection.right;
		}
		else if (xAdjustment < -1 * MIN_MOVE_DISTANCE)
		{
			moveDirection = MoveDirection.left;
		}
		else
		{
			moveDirection = MoveDirection.none;
		}
		
		// Movement choices wait while the model is holstered, stopping or turning. With the target
		// in front or behind, sideways motion is a strafe. With the target to the right, moving
		// right is forward and moving left is back, and with the target to the left it is the
		// reverse. Any other active movement is stopped first, and the matching start happens on a
		// later frame from STANDING_STILL.
		if (enemyState != GUN_HOLSTERED
			&& enemyState != STOPPING
			&& enemyState != TURN_TO_QUADRANT
			&& enemyState != TURNING)
		{
			// move right
			if (moveDirection == MoveDirection.right)
			{
				switch (aimQuadrant)
				{
				case AimQuadrant.front:
					if (enemyState != STRAFING_RIGHT) // strafing right
					{
						if (enemyState == STANDING_STILL)
						{
							StartStrafingRight(aimQuadrant, facingQuadrant);
						}
						else
						{
							StopMovement();
						}
					}
					break;
				case AimQuadrant.right:
					if (enemyState != MOVE_FORWARD && enemyState != MOVING_FORWARD)
					{
						if (enemyState == STANDING_STILL)
						{
							StartMovingForward(aimQuadrant, facingQuadrant);
						}
						else
						{
							StopMovement();
						}
					}
					break;
				case AimQuadrant.back:
					if (enemyState != STRAFING_RIGHT)
					{
						if (enemyState == STANDING_STILL)
						{
							StartStrafingRight(aimQuadrant, facingQuadrant);
						}
						else
						{
							StopMovement();
						}
					}
					break;
				case AimQuadrant.left:
					if (enemyState != MOVE_BACK && enemyState != MOVING_BACK)
					{
						if (enemyState == STANDING_STILL)
						{
							StartMovingBack(aimQuadrant, facingQuadrant);
						}
						else if (enemyState == STRAFING_RIGHT)
						{
							// A strafe that is already running can blend straight into walking
							// back, without going through STOPPING.
							StrafeToMoveBack(aimQuadrant);
						}
						else
						{
							StopMovement();
						}
					}
					break;
				}
			}

			// move left
			else if (moveDirection == MoveDirection.left)
			{
				switch (aimQuadrant)
				{
				case AimQuadrant.front:
					if (enemyState != STRAFING_LEFT)
					{
						if (enemyState == STANDING_STILL)
						{
							StartStrafingLeft(aimQuadrant, facingQuadrant);
						}
						else
						{
							StopMovement();
						}
					}
					break;
				case AimQuadrant.right:
					if (enemyState != MOVE_BACK && enemyState != MOVING_BACK)
					{
						if (enemyState == STANDING_STILL)
						{
							StartMovingBack(aimQuadrant, facingQuadrant);
						}
						else if (enemyState == STRAFING_LEFT)
						{
							StrafeToMoveBack(aimQuadrant);
						}
						else
						{
							StopMovement();
						}
					}
					break;
				case AimQuadrant.back:
					if (enemyState != STRAFING_LEFT)
					{
						if (enemyState == STANDING_STILL)
						{
							StartStrafingLeft(aimQuadrant, facingQuadrant);
						}
						else
						{
							StopMovement();
						}
					}
					break;
				case AimQuadrant.left:
					if (enemyState != MOVE_FORWARD && enemyState != MOVING_FORWARD)
					{
						if (enemyState == STANDING_STILL)
						{
							StartMovingForward(aimQuadrant, facingQuadrant);
						}
						else
						{
							StopMovement();
						}
					}
					break;
				}
			}
			else if (enemyState == STRAFING_LEFT || enemyState == STRAFING_RIGHT
					|| enemyState == STRAFING_LEFT_BACKWARDS || enemyState == STRAFING_RIGHT_BACKWARDS
					|| enemyState == MOVE_FORWARD || enemyState == MOVING_FORWARD
					|| enemyState == MOVE_BACK || enemyState == MOVING_BACK)
			{
				StopMovement();
			}
		}
		
		// Refreshed every frame, because the strafe and walk states need the player's current
		// transform.
		playerObject = GetPlayerObject();
		timeSinceMovementChange += Time.deltaTime;
		
		switch (enemyState)
		{
		// The first active frame moves the enemy to idle and forces drawing.
		case GUN_HOLSTERED:
			enemyState = STANDING_STILL;
			shouldDraw = true;
			break;
		case STANDING_STILL:

			// While idle, the model keeps turning toward the tracked target with normal turn
			// speed.
			if (trackTarget != null)
			{
				EnemyTurnToTarget(trackTarget);
			}
			SetEnemyFastTurn(false);
			break;
		case MOVING_LEFT:

			if (enemyModel != null && playerObject != null)
			{
				EnemyTrackStrafeLeft(moveTarget);
				StrafeRotate();
			}
			break;
		case STRAFING_LEFT:
				
			if (enemyModel != null && playerObject != null)
			{
				// When the model holds the back quadrant, the base strafe call is the opposite of
				// the state name, because the model faces the other way.
				if (targetFacing == AimQuadrant.back)
				{
					EnemyTrackStrafeRight(moveTarget);
					RotateToQuadrant(AimQuadrant.back);
				}
				else
				{
					EnemyTrackStrafeLeft(moveTarget);
					RotateToQuadrant(AimQuadrant.front);
				}
			}
			break;
		case STRAFING_LEFT_BACKWARDS:

			if (enemyModel != null && playerObject != null)
			{
				EnemyTrackStrafeRight(moveTarget);
				RotateToQuadrant(AimQuadrant.back);
			}
			break;
		case TURN_LEFT:

			// A one-frame state. TurnLeft starts the turn and moves the enemy to TURNING_LEFT.
			TurnLeft(initialTurnAngle);
			break;
		case TURNING_LEFT:

			// After the turn, the random timer is restarted if it has expired. The model then
			// re-aims unless it is within plus or minus 5 degrees of leftTarget, and once aligned
			// it walks there, with a negative speed when walking backwards.
			if (!IsEnemyTurning())
			{
				if (timeSinceMovementChange > nextMovementChangeTime)
				{
					timeSinceMovementChange = 0;
					nextMovementChangeTime = UnityEngine.Random.Range(minDirectionChangeTime, maxDirectionChangeTime);
				}
						
				angleToTarget = GetEnemyAngleToTarget(leftTarget, walkingBackwards);
				if(angleToTarget > 5f || angleToTarget < -5f)
				{
					EnemyTurnToTarget(leftTarget, walkingBackwards);
				}
				else
				{
					if (walkingBackwards)
					{
						EnemyMoveToTarget(leftTarget, -0.5f);
					}
					else
					{
						EnemyMoveToTarget(leftTarget, 0.25f);
					}
					enemyState = WALKING_LEFT;
				}
			}
			break;
		case WALKING_LEFT:

			// A walk ends when leftTarget is reached, the timer runs out or the player comes into
			// view. movedLeft records only the first of these.
			float viewAngle = GetAngleToTarget(enemyModel, playerObject.transform.position);
			if (DidEnemyReachMovementTarget()
				|| timeSinceMovementChange > nextMovementChangeTime
				|| (viewAngle < MIN_WALK_ANGLE && viewAngle > -1f * MIN_WALK_ANGLE))
			{
				if (DidEnemyReachMovementTarget())
				{
					movedLeft = true;
				}
				if (viewAngle < MIN_WALK_ANGLE && viewAngle > -1f * MIN_WALK_ANGLE)
				{
				}
				if (timeSinceMovementChange > nextMovementChangeTime)
				{
				}
				StopMovement();
			}
			else
			{
				WalkRotate();
			}
			break;

		case MOVING_RIGHT:

			if (enemyModel != null && playerObject != null)
			{
				EnemyTrackStrafeRight(moveTarget);
				StrafeRotate();
			}
			break;
		case STRAFING_RIGHT:
				
			if (enemyModel != null && playerObject != null)
			{
				if (targetFacing == AimQuadrant.back)
				{
					EnemyTrackStrafeLeft(moveTarget);
					RotateToQuadrant(AimQuadrant.back);
				}
				else
				{
					EnemyTrackStrafeRight(moveTarget);
					RotateToQuadrant(AimQuadrant.front);
				}
			}
			break;
		case STRAFING_RIGHT_BACKWARDS:

			if (enemyModel != null && playerObject != null)
			{
				EnemyTrackStrafeLeft(moveTarget);
				RotateToQuadrant(AimQuadrant.back);
			}
			break;
		case TURN_RIGHT:

			// A one-frame state. TurnRight starts the turn and moves the enemy to TURNING_RIGHT.
			TurnRight(initialTurnAngle);
			break;
		case TURNING_RIGHT:

			if (!IsEnemyTurning())
			{
				if (timeSinceMovementChange > nextMovementChangeTime)
				{
					timeSinceMovementChange = 0;
					nextMovementChangeTime = UnityEngine.Random.Range(minDirectionChangeTime, maxDirectionChangeTime);
				}
					
				angleToTarget = GetEnemyAngleToTarget(rightTarget, walkingBackwards);
				if (angleToTarget > 5f || angleToTarget < -5f)
				{
					EnemyTurnToTarget(rightTarget, walkingBackwards);
				}
				else
				{
					if (walkingBackwards)
					{
						EnemyMoveToTarget(rightTarget, -1f);
					}
					else
					{
						EnemyMoveToTarget(rightTarget, 0.25f);
					}
					enemyState = WALKING_RIGHT;
				}
			}
			break;
		case WALKING_RIGHT:

			// Mirrors WALKING_LEFT for rightTarget, setting movedRight on arrival.
			float viewAngle2 = GetAngleToTarget(enemyModel, playerObject.transform.position);
			if (DidEnemyReachMovementTarget()
				|| timeSinceMovementChange > nextMovementChangeTime
				|| (viewAngle2 < MIN_WALK_ANGLE && viewAngle2 > -1f * MIN_WALK_ANGLE))
			{
				if (DidEnemyReachMovementTarget())
				{
					movedRight = true;
				}
				if (viewAngle2 < MIN_WALK_ANGLE && viewAngle2 > -1f * MIN_WALK_ANGLE)
				{
				}
				if (timeSinceMovementChange > nextMovementChangeTime)
				{
				}
				StopMovement();
			}
			else
			{
				WalkRotate();
			}
			break;
		case MOVE_FORWARD:
				
			// Each frame the yaw is held on the side quadrant and the base walk is driven with
			// speed 0.25. MOVING_FORWARD only holds the rotation.
			if (targetFacing == AimQuadrant.left || targetFacing == AimQuadrant.right)
			{
				RotateToQuadrant(targetFacing);
				EnemyMoveTrack(0.25f);
			}
			break;
		case MOVING_FORWARD:
				
			if (targetFacing == AimQuadrant.left || targetFacing == AimQuadrant.right)
			{
				RotateToQuadrant(targetFacing);
			}
			break;
		case MOVE_BACK:
				
			// Same as MOVE_FORWARD, but with speed -1 for walking backwards.
			if (targetFacing == AimQuadrant.left || targetFacing == AimQuadrant.right)
			{
				RotateToQuadrant(targetFacing);
				EnemyMoveTrack(-1f);
			}
			break;
		case MOVING_BACK:
				
			if (targetFacing == AimQuadrant.left || targetFacing == AimQuadrant.right)
			{
				RotateToQuadrant(targetFacing);
			}
			break;
		case STOPPING:
				
			// Waits for the base class to report a stop, then resumes nextState, which is
			// STANDING_STILL for the no-argument StopMovement.
			if (IsEnemyStopped())
			{
				SetEnemyFastTurn(false);
				enemyState = nextState;
			}
			break;
		case TURN_TO_QUADRANT:
				
			// Maps the quadrant to a local yaw of 0, 90, 180 or 270 and hands the turn to the base
			// class. A none value matches no case, and the state stays put.
			switch(turnToQuadrant)
			{
			case AimQuadrant.front:
				EnemyTurnToAngle(0);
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
				
			// When the turn ends, the queued state resumes and fast turning is switched off.
			if (!IsEnemyTurning())
			{
				enemyState = nextState;
				SetEnemyFastTurn(false);
				turnToQuadrant = AimQuadrant.none;
			}
			break;
		case STRAFE_TO_MOVE_BACK:

			// Goes straight to MOVING_BACK once the base strafe has blended out, skipping
			// MOVE_BACK.
			if (!IsEnemyStrafing())
			{
				enemyState = MOVING_BACK;
				SetEnemyFastTurn(false);
				turnToQuadrant = AimQuadrant.none;
			}
			break;
		}
	}
	
	void StartStrafingRight(AimQuadrant aimQuadrant, AimQuadrant facingQuadrant)
	{
		// Only a back aim keeps the model facing back, and every other quadrant faces front. If
		// the model already sits in the aim quadrant, strafing starts at once; otherwise a turn is
		// queued with the strafe as the next state.
		if (aimQuadrant == AimQuadrant.back)
		{
			targetFacing = AimQuadrant.back;
		}
		else
		{
			targetFacing = AimQuadrant.front;
		}
		
		if (aimQuadrant == facingQuadrant)
		{
			enemyState = STRAFING_RIGHT;
		}
		else
		{
			TurnTo(aimQuadrant, STRAFING_RIGHT);
		}
	}
	
	void StartStrafingLeft(AimQuadrant aimQuadrant, AimQuadrant facingQuadrant)
	{
		// Mirror of StartStrafingRight for the left strafe.
		if (aimQuadrant == AimQuadrant.back)
		{
			targetFacing = AimQuadrant.back;
		}
		else
		{
			targetFacing = AimQuadrant.front;
		}
		
		if (aimQuadrant == facingQuadrant)
		{
			enemyState = STRAFING_LEFT;
		}
		else
		{
			TurnTo(aimQuadrant, STRAFING_LEFT);
		}
	}
	
	void StartMovingForward(AimQuadrant aimQuadrant, AimQuadrant facingQuadrant)
	{
		// Forward and back moves hold the side quadrant the target is in, turning to it first if
		// needed.
		targetFacing = aimQuadrant;
		
		if (aimQuadrant == facingQuadrant)
		{
			enemyState = MOVE_FORWARD;
		}
		else
		{
			TurnTo(aimQuadrant, MOVE_FORWARD);
		}
	}
	
	void StartMovingBack(AimQuadrant aimQuadrant, AimQuadrant facingQuadrant)
	{
		targetFacing = aimQuadrant;
		
		if (aimQuadrant == facingQuadrant)
		{
			enemyState = MOVE_BACK;
		}
		else
		{
			TurnTo(aimQuadrant, MOVE_BACK);
		}
	}
	
	void StrafeToMoveBack(AimQuadrant aimQuadrant)
	{
		// Asks the base class to blend the strafe into a backward walk at speed -1.
		// STRAFE_TO_MOVE_BACK then waits for it.
		targetFacing = aimQuadrant;
		enemyState = STRAFE_TO_MOVE_BACK;
		EnemyStrafeToWalkBack(-1f);
	}
	
	void TurnTo(AimQuadrant aimQuadrant)
	{
		TurnTo(aimQuadrant, STANDING_STILL);
	}
	
	void TurnTo(AimQuadrant aimQuadrant, int nextState)
	{
		// Fast turning stays on until the TURNING or STOPPING state switches it off.
		enemyState = TURN_TO_QUADRANT;
		this.nextState = nextState;
		this.turnToQuadrant = aimQuadrant;
		
		SetEnemyFastTurn(true);
	}
	
	void StopMovement()
	{
		StopMovement(STANDING_STILL, 0);
	}
	
	void StopMovement(int nextState, float initialTurnAngle)
	{
		// Every stop goes through STOPPING. It resets backward walking and stops facing the target
		// through TurnEnemyToTarget.
		EnemyStopMovement();
		this.nextState = nextState;
		this.initialTurnAngle = initialTurnAngle;
		turnToTarget = false;
		enemyState = STOPPING;
		walkingBackwards = false;
	}
	
	void TurnRight(float angleToPlayer)
	{
		SetEnemyFastTurn(true);
		// The sign of the angle picks backward walking, and TurnLeft uses the opposite sign. For
		// example, an angle of 30 walks backwards to the right but forwards to the left, and the
		// default 0 walks forwards both ways.
		if (angleToPlayer > 0)
		{
			EnemyTurnToTarget(rightTarget, true);
			walkingBackwards = true;
		}
		else
		{
			EnemyTurnToTarget(rightTarget, false);
			walkingBackwards = false;
		}
		enemyState = TURNING_RIGHT;
	}
	
	void TurnLeft(float angleToPlayer)
	{
		SetEnemyFastTurn(true);
		if (angleToPlayer < 0)
		{
			EnemyTurnToTarget(leftTarget, true);
			walkingBackwards = true;
		}
		else
		{
			EnemyTurnToTarget(leftTarget, false);
			walkingBackwards = false;
		}
		enemyState = TURNING_LEFT;
	}
	
	void RotateToQuadrant(AimQuadrant facingQuadrant)
	{
		// Snaps the yaw onto the quadrant in one step, using the shortest signed difference. For
		// example, a yaw of 350 toward 90 gives +100. Differences within plus or minus 2 degrees
		// are left alone.
		float enemyModelY = enemyModel.transform.localRotation.eulerAngles.y;
		
		float quadrantAngle = 0;
		if (facingQuadrant == AimQuadrant.right)
		{
			quadrantAngle = 90f;
		}
		else if (facingQuadrant == AimQuadrant.back)
		{
			quadrantAngle = 180f;
		}
		else if (facingQuadrant == AimQuadrant.left)
		{
			quadrantAngle = 270f;
		}
		
		float angle = Mathf.DeltaAngle(enemyModelY, quadrantAngle);
		if (angle > 2f || angle < -2f)
		{
			enemyModel.transform.Rotate(new Vector3(0, angle, 0));
		}
	}
	
	void StrafeRotate ()
	{
		float distFromLeft = Vector3.Distance(enemyModel.transform.position, leftTarget.position);
		float distFromRight = Vector3.Distance(enemyModel.transform.position, rightTarget.position);
		
		// When closer to the left target, the model turns so the right target sits at -90, and
		// otherwise so the left target sits at +90. For example, a reading of -80 rotates by -10,
		// reaching -90.
		if (distFromLeft < distFromRight)
		{
			float strafeRotAngle = GetAngleFacingTarget(enemyModel, rightTarget.position);
			if (strafeRotAngle < -92f || strafeRotAngle > -88f)
			{
				enemyModel.transform.Rotate(new Vector3(0, -90f - strafeRotAngle, 0));
			}
		}
		else
		{
			float strafeRotAngle = GetAngleFacingTarget(enemyModel, leftTarget.position);
			if (strafeRotAngle > 92f || strafeRotAngle < 88f)
			{
				enemyModel.transform.Rotate(new Vector3(0, 90f - strafeRotAngle, 0));
			}
		}
	}
	
	void WalkRotate ()
	{
		float leftTargetViewAngle = GetAngleFacingTarget(enemyModel, leftTarget.position);
		float rightTargetViewAngle = GetAngleFacingTarget(enemyModel, rightTarget.position);
		
		// Turns to face whichever side target needs the smaller turn. Rotating by minus the
		// reading zeroes it: a reading of 15 rotates by -15.
		if (Mathf.Abs(leftTargetViewAngle) < Mathf.Abs(rightTargetViewAngle))
		{
			if (leftTargetViewAngle < -2f || leftTargetViewAngle > 2f)
				enemyModel.transform.Rotate(new Vector3(0, leftTargetViewAngle * -1, 0));
		}
		else
		{
			if (rightTargetViewAngle < -2f || rightTargetViewAngle > 2f)
				enemyModel.transform.Rotate(new Vector3(0, rightTargetViewAngle * -1, 0));
		}
	}
	
	float GetAngleFacingTarget(GameObject enemyModel, Vector3 target)
	{
		// Returns the model's yaw minus the yaw toward the target, wrapped to plus or minus 180.
		// The value is positive when the target lies to the model's left.
		Vector3 targetDirection = target - enemyModel.transform.position;
		float angle = Vector3.Angle(targetDirection, enemyModel.transform.forward);
		Quaternion targetRotation = Quaternion.LookRotation(targetDirection);
		
		Quaternion enemyRotation = Quaternion.LookRotation(enemyModel.transform.forward);
		return Mathf.DeltaAngle(targetRotation.eulerAngles.y, enemyRotation.eulerAngles.y);
	}
	
	float GetAngleToTarget(GameObject enemyModel, Vector3 target)
	{
		Vector3 targetDirection = target - enemyModel.transform.position;
		float angle = Vector3.Angle(targetDirection, enemyModel.transform.forward);
		Quaternion targetRotation = Quaternion.LookRotation(targetDirection);
		
		Quaternion enemyRotation = Quaternion.LookRotation(enemyModel.transform.forward);
		float deltaAngle = Mathf.DeltaAngle(targetRotation.eulerAngles.y, enemyRotation.eulerAngles.y);
		
		// Subtracts how far the model has turned from its initial local yaw, wrapped to plus or
		// minus 180. For example, a local yaw of 350 from 0 counts as -10, so a gap of 50 becomes
		// 60.
		float angleDiff = enemyModel.transform.localRotation.eulerAngles.y - initialEnemyAngle;
		if (angleDiff > 180f)
		{
			angleDiff = -1f * (360f - angleDiff);
		}
		else if (angleDiff < -180f)
		{
			angleDiff = (360f + angleDiff);
		}
		
		return deltaAngle - angleDiff;
	}
	
	public void Strafe(PlayerMovement.StrafeDirection strafeDirection)
	{
		// Sets only the goal speed. The key-control branch of OnActiveUpdate ramps strafeSpeed
		// toward it.
		if (strafeDirection == PlayerMovement.StrafeDirection.left)
		{
			strafeTargetSpeed = -1f * strafeVelocity;
		}
		else if (strafeDirection == PlayerMovement.StrafeDirection.right)
		{
			strafeTargetSpeed = strafeVelocity;
		}
		else
		{
			strafeTargetSpeed = 0f;
		}
	}
	
	public AimQuadrant GetAimQuadrant(float targetAngle)
	{
		// Adds the parent's yaw, subtracts 90 and wraps once. Because euler angles fall in [0,
		// 360), the sum stays within [-90, 630) and one wrap is enough. The result is then sorted
		// into 90-degree buckets: (45, 135) is front, [135, 225) is right, [225, 315) is back, and
		// everything else is left.
		targetAngle += transform.localRotation.eulerAngles.y - ENEMY_ROTATION_OFFSET;
		if (targetAngle < 0)
		{
			targetAngle += 360f;
		}
		else if (targetAngle > 360f)
		{
			targetAngle -= 360f;
		}
		
		if (targetAngle > 45f)
		{
			if (targetAngle < 135f)
			{
				return AimQuadrant.front;
			}
			else if (targetAngle < 225f)
			{
				return AimQuadrant.right;
			}
			else if (targetAngle < 315f)
			{
				return AimQuadrant.back;
			}
		}
		
		return AimQuadrant.left;
	}
	
	public AimQuadrant GetFacingQuadrant(float facingAngle)
	{
		// Wraps once, then reuses GetAimQuadrant so facing and aim are bucketed the same way.
		float targetAngle = facingAngle;
		if (targetAngle < 0)
		{
			targetAngle += 360f;
		}
		else if (targetAngle > 360f)
		{
			targetAngle -= 360f;
		}
		
		return GetAimQuadrant(targetAngle);
	}
	
	public void onMultiplayerShotFired()
	{
		// The network callbacks below forward remote events to the base class's shooting, hit and
		// death actions.
		EnemyShoot();
	}
	
	public void onNewMultiplayerTarget(Vector3 targetPosition)
	{
	}
	
	public void onMultiplayerShowEnemyDamageReceived(float damage)
	{
		EnemyHit(damage);
	}
	
	public void onMultiplayerReceiveEnemyDied()
	{
		EnemyDead();
	}
	
	void onMultiplayerShowEnemyDeadReceived()
	{
		// A private counterpart that routes a dead notification into the same death handling.
		onMultiplayerReceiveEnemyDied();
	}
	
	public void onMultiplayerReceiveAimAngle(Quaternion aimAngle)
	{
		// Starts a new ease from the current rotation, so a message that arrives mid-ease
		// continues from the partial pose. It is ignored when no rotation point was spawned.
		if (targetRotationPoint != null)
		{
			targetRotationPointStart = targetRotationPoint.rotation;
			targetRotationPointGoal = aimAngle;
			targetRotationLerpTime = 0f;
			targetRotationChanged = true;
		}
	}
	
	public void onMultiplayerReceiveEnemyPosition(Vector3 enemyPosition)
	{
		// Normally moveTarget jumps to the received position. In loop mode only z is taken, and x
		// and y are kept.
		if (!loopMultiplayerMessages)
		{
			moveTarget.position = enemyPosition;
		}
		else
		{
			moveTarget.position = new Vector3(moveTarget.position.x, moveTarget.position.y, enemyPosition.z);
		}
	}
	
	public void onMultiplayerReceiveEnemyShoot()
	{
		EnemyShoot();
	}
	
	public void onMultiplayerReceiveEnemyThrowCard(string card)
	{
		EnemyThrowCard();
	}
}
