/*
 * Strafes an enemy controller between two stop points without pauses or counting. With repeat, the
 * direction flips on the same frame IsAtMovementTarget reports arrival. Without repeat,
 * OnControllerComplete fires once, on the first arrival.
 */
using UnityEngine;

public class EnemyStrafeController : EnemyControllerScript {

	public Transform leftStopPoint;
	public Transform rightStopPoint;
	public StrafeDirection strafeDirection;
	public bool repeat;

	private bool startStrafe = true;
	
	public override void OnInit(){
		if ( leftStopPoint != null && leftStopPoint.renderer != null ) {
			leftStopPoint.renderer.enabled = false;
		}
		
		if ( rightStopPoint != null && rightStopPoint.renderer != null ) {
			rightStopPoint.renderer.enabled = false;
		}
	}

	public override void OnStart() {
		// The controller starts with turning toward the target switched off.
		setTurnToTarget ( false );
	}

	public override void OnActivate(){
		if ( startStrafe ) {
						if ( strafeDirection == StrafeDirection.left ) {
								StrafeLeftToTarget ( leftStopPoint );
						} else {
								StrafeRightToTarget ( rightStopPoint );
						}
				}
	}

	public override void OnDeactivate(){
		// Stops the movement and holsters the gun on deactivation.
		StopMovement ();
		HolsterGun ();
	}

	public override void OnActiveUpdate(){
		if ( repeat ) {
			if ( strafeDirection == StrafeDirection.right && IsAtMovementTarget() ) {
				strafeDirection = StrafeDirection.left;
				StrafeLeftToTarget ( leftStopPoint );
			} else if ( strafeDirection == StrafeDirection.left && IsAtMovementTarget() ) {
				strafeDirection = StrafeDirection.right;
				StrafeRightToTarget ( rightStopPoint );
			}
		} else {
			if ( IsAtMovementTarget() ) {
				if ( startStrafe ) {
					OnControllerComplete ( this );
				}
				
				startStrafe = false;
			}
		}
	}
	
	public enum StrafeDirection {
		left,
		right
	}
}
