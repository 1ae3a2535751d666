/*
 * A controller version of the move-to-target behaviour, built on EnemyControllerScript. OnActivate
 * starts moving to moveTarget. OnActiveUpdate stops the enemy once it is within stopDistance, and
 * reports OnControllerComplete on the first arrival. Drawing to shoot halts movement unless
 * moveWhileShooting is set, and deactivation stops movement and holsters the gun.
 */
using System.Xml.Serialization;
using UnityEngine;

//-------------------------------------------------------------------------------------------------
// EnemyMoveToTargetController
//-------------------------------------------------------------------------------------------------
[AddComponentMenu("Tactical AI/Controller/EnemyMoveToTargetController")]
public class EnemyMoveToTargetController : EnemyControllerScript
{
	public float moveSpeed = 0.5f;
	private bool startMove = true;
	
	public Transform moveTarget;
	/// <summary>
	/// At the default of 0, movement stops here only at a distance of zero or less.
	/// </summary>
	public float stopDistance = 0.0f;
	
	public bool moveWhileShooting = false;
	
	private bool stopped = false;
	
	public override void OnInit()
	{					
		if(moveTarget != null && moveTarget.renderer != null)
		{
		    moveTarget.renderer.enabled = false;
		}
	}
		
	public override void OnStart()
	{}
		
	public override void OnActivate()
	{
		if(startMove)
		{
			MoveToTarget(moveTarget, moveSpeed);
		}
	}
	
	public override void OnDrawAndShoot()
	{
		if(!stopped && !moveWhileShooting)
		{
			StopMovement();
			stopped = true;
		}		
	}
	
	public override void OnDeactivate()
	{
		StopMovement();
		HolsterGun();
	}
	
	public override void OnActiveUpdate()
	{
		if(!stopped && GetDistanceToTarget() <= stopDistance)
		{
			StopMovement();
			stopped = true;
		}
		
		if(IsAtMovementTarget())
		{
			if(startMove)
			{
				OnControllerComplete(this);
			}
			
			// Cleared after the first arrival, so completion is reported once and later OnActivate
			// calls start no move.
			startMove = false;
		}
	}
}
