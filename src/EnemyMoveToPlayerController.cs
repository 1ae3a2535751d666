/*
 * Moves the character toward its target when activated. On first arrival it completes once,
 * handing off to the next controller, and when deactivated it stops and holsters.
 */
using UnityEngine;

public class EnemyMoveToPlayerController : EnemyControllerScript {
	public float moveSpeed = 0.5f;
	
	private bool startMove = true;
	
	public override void OnActivate(){
		if(startMove){
			MoveToTarget(moveSpeed);
		}
	}
	
	public override void OnDeactivate(){
		this.StopMovement();
		this.HolsterGun();
	}
	
	public override void OnActiveUpdate(){
		if(this.IsAtMovementTarget()){
			if(startMove){
				OnControllerComplete(this);
			}
			startMove = false;
		}
	}
}
