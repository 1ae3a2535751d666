/*
 * Moves an enemy toward a move target through the EnemyBase lifecycle hooks. Activation starts the
 * move. Each active update then either stops the enemy once its distance to the target is within
 * stopDistance, or turns the model toward the target if rotateToMovementTarget is set. Drawing to
 * shoot halts movement unless moveWhileShooting is set. Stopping within range and reaching the
 * target can each raise OnBaseComplete, but the baseComplete flag limits it to once per life.
 * Respawn clears stopped, startMove and baseComplete, so the next activation moves again.
 */
using UnityEngine;

[AddComponentMenu("Tactical AI/Base/EnemyMoveToTargetBase")]
public class EnemyMoveToTargetBase : EnemyBase
{
	public float moveSpeed = 0.02f;
	public float stopDistance = 10.0f;
	
	public Transform moveTarget;

	public bool moveWhileShooting;

	private bool stopped;
	private bool startMove = true;

	public bool rotateToMovementTarget;
	private GameObject enemyModel;
	private float initialEnemyAngle;
	
	private bool baseComplete;
	
	void Start()
	{
		OnStart();
	}
	
	void Update()
	{
		OnUpdate();
	}
	
	public override void OnStart()
	{
		base.OnStart();
		
		// Hides the target marker so it is not drawn in play; a target without a renderer is left
		// as is.
		if(moveTarget != null && moveTarget.renderer != null)
		{
		    moveTarget.renderer.enabled = false;
		}
	}
	
	public override void OnStartBase()
	{
		enemyModel = GetEnemyModel();
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
	}
	
	public override void OnInit()
	{
		base.OnInit();
	}
	
	public override void OnInitBase()
	{
		base.OnInitBase();
		
		enemyModel = GetEnemyModel();
		
		if(enemyModel != null)
		{
		    // Kept so GetAngleToTarget can measure how far the model has turned since init.
		    initialEnemyAngle = enemyModel.transform.localRotation.eulerAngles.y;
		}
		else
		{
		    Debug.Log("enemyModel is null: " + gameObject.name);
		}
	}
	
	public override void OnActivate()
	{
		base.OnActivate();
		
		if(startMove)
		{
			if(moveTarget==null)
			{
			   Debug.Log("moveTarget is null");
			}
			// Still called when moveTarget is null; the log only reports it.
			EnemyMoveToTarget(moveTarget, moveSpeed);
		}
	}
	
	public override void OnDrawAndShoot()
	{
		// The stopped flag makes this stop happen once, and it also keeps OnActiveUpdate from
		// running its distance check later.
		if(!stopped && !moveWhileShooting)
		{
			EnemyStopMovement();
			stopped = true;
		}
		
		base.OnDrawAndShoot();
	}
	
	public override void OnDeactivate()
	{
		EnemyStopMovement();
		
		base.OnDeactivate();
	}
	
	public override void OnActiveUpdate()
	{
		base.OnActiveUpdate();
		
		if(!stopped)
		{
    		// With stopDistance 10 and a distance of 9.5, the enemy stops and raises completion
    		// unless arrival already did.
    		if(GetEnemyDistanceToTarget() <= stopDistance)
    		{
    			EnemyStopMovement();
    			stopped = true;
				
				if(!baseComplete)
				{
					baseComplete = true;
				    OnBaseComplete(this);
				}
    		}
			else if(rotateToMovementTarget)
			{
				RotateToMoveTarget();
			}
		}
		
		// After the first arrival startMove is false, so later arrivals raise nothing and
		// OnActivate will not restart the move until Respawn.
		if(DidEnemyReachMovementTarget())
		{
			if(startMove && !baseComplete)
			{
				baseComplete = true;
			    OnBaseComplete(this);
			}
			
			startMove = false;
		}
	}
	
	void RotateToMoveTarget()
	{
		if(moveTarget != null && enemyModel != null)
		{
    		float targetAngle = GetAngleFacingTarget(enemyModel, moveTarget.position);
    					
    		// A dead zone of 2 degrees either side avoids turning back and forth; outside it the
    		// model turns by the whole signed difference about y.
    		if(targetAngle < -2 || targetAngle > 2)
    		{
    		    enemyModel.transform.Rotate(new Vector3(0, -targetAngle, 0));
    		}
		}
		else if(enemyModel == null)
		{
		    Debug.Log("EnemyModel is null");
		}
	}
	
	float GetAngleFacingTarget(GameObject enemyModel, Vector3 target)
 	{
		Vector3 vectorToTarget = target - enemyModel.transform.position;
			
 	    float angleFacingEnemy = Vector3.Angle(vectorToTarget, enemyModel.transform.forward);
	 	
	 	Quaternion a = Quaternion.LookRotation(vectorToTarget);
 		Quaternion b = Quaternion.LookRotation(enemyModel.transform.forward);
 		// Signed shortest yaw difference: a target yaw of 90 and a forward yaw of 0 give -90, so
 		// Rotate(-(-90)) turns the model to face the target.
 		return Mathf.DeltaAngle(a.eulerAngles.y, b.eulerAngles.y);
 	}
 	
 	float GetAngleToTarget(GameObject enemyModel, Vector3 target)
	{
		Vector3 vectorToTarget = target - enemyModel.transform.position;
			
 	    float angleFacingEnemy = Vector3.Angle(vectorToTarget, enemyModel.transform.forward);
			
		Quaternion a = Quaternion.LookRotation(vectorToTarget);
        Quaternion b = Quaternion.LookRotation(enemyModel.transform.forward);
	    float delta = Mathf.DeltaAngle(a.eulerAngles.y, b.eulerAngles.y);
		
		float enemyBaseStartingAngle = enemyModel.transform.localRotation.eulerAngles.y - initialEnemyAngle;
	
		if(enemyBaseStartingAngle > 180)
		{
		    // Wraps the yaw offset into -180..180, for example 270 becomes -90 and -300 becomes
		    // 60.
		    enemyBaseStartingAngle = -1 * (360 - enemyBaseStartingAngle);
		}
		else if(enemyBaseStartingAngle < -180)
		{
		    enemyBaseStartingAngle = 360 + enemyBaseStartingAngle;
		}
		
        // Removes the turn since init, so the result is relative to the model's starting yaw.
        delta = delta - enemyBaseStartingAngle;
			
        return delta;
 	}
	
	public override bool Respawn()
	{
		bool wasKilled = base.Respawn();
		
		// Resets the per-life flags so stopping, moving and completion work again after respawn.
		stopped = false;
		startMove = true;			
		
		baseComplete = false;
		
		return wasKilled;
	}
}
