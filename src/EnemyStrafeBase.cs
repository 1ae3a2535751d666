/*
 * Moves an enemy sideways between two stop points using EnemyBase's strafe calls. On activation it
 * strafes toward the side in strafeDirection. Without repeat, it calls OnBaseComplete on the first
 * arrival and then lets the base turn toward its target. With repeat, each arrival sets pausing
 * and starts a coroutine that waits repeatDelay and strafes back. Respawn restores the direction
 * captured in Awake and clears the counters.
 */
using UnityEngine;
using System.Collections;

public class EnemyStrafeBase : EnemyBase {

	public Transform leftStopPoint;
	public Transform rightStopPoint;
	public StrafeDirection strafeDirection;
	public bool repeat;
	/// <summary>
	/// A value of 0 or less means no limit.
	/// </summary>
	public int repeatCountLimit;
	public float repeatDelay = 1f;

	/// <summary>
	/// Stays true until the first arrival with repeat off. It gates both the opening strafe and the
	/// completion callback.
	/// </summary>
	private bool startStrafe = true;
	
	private bool turnToTarget = false;
	private int repeatCount = 0;
	
	/// <summary>
	/// Suppresses the arrival checks while a coroutine waits, so one arrival starts only one
	/// reverse strafe.
	/// </summary>
	private bool pausing = false;
	
	private StrafeDirection initialStrafeDirection;

	void Awake () {
		initialStrafeDirection = strafeDirection;
	}
	// Use this for initialization
	void Start () {
		OnStart();
	}
	
	// Update is called once per frame
	void Update () {
		OnUpdate();
	}

	public override void OnStart() {
		
		base.OnStart ();
		if ( leftStopPoint != null && leftStopPoint.renderer != null ) {
						leftStopPoint.renderer.enabled = false;
				}
		
		if ( rightStopPoint != null && rightStopPoint.renderer != null ) {
			rightStopPoint.renderer.enabled = false;
		}
	}
	
	public override void OnUpdate() {
		base.OnUpdate ();
	}

	public override void OnInit(){
		base.OnInit();
	}

	public override void OnEnemyStart(){
		base.OnEnemyStart ();
	}

	public override void OnActivate(){
		base.OnActivate ();

		if ( repeat ) {
				EnemySetTurnToTargetOnIdle ( false );
		}
		
		if ( startStrafe ) {
			// The opening strafe counts. Example: with a limit of 3, activation makes the count 1
			// and two coroutines make it 3, which turns repeat off. The third arrival then takes
			// the non-repeat path and fires OnBaseComplete.
			repeatCount++;
			
			if ( strafeDirection == StrafeDirection.left ) {
				EnemyStrafeLeftToTarget ( leftStopPoint );
			} else {
				EnemyStrafeRightToTarget ( rightStopPoint );
			}
		}
	}

	public override void OnDeactivate(){
		EnemyStopMovement ();
		base.OnDeactivate ();
	}

	public override void OnActiveUpdate(){
		base.OnActiveUpdate ();
		
		if ( !pausing ) {
						if ( repeat ) {
								if ( strafeDirection == StrafeDirection.right && DidEnemyReachMovementTarget() ) {

										pausing = true;
										StartCoroutine ( StrafeLeftToTarget(repeatDelay) );
								} else if ( strafeDirection == StrafeDirection.left && DidEnemyReachMovementTarget() ) {
										pausing = true;
										StartCoroutine ( StrafeRightToTarget(repeatDelay) );
								}
						} else {
								if ( DidEnemyReachMovementTarget() ) {
										if ( startStrafe ) {
												OnBaseComplete ( this );

												turnToTarget = true;
												SetEnemyTurnToTarget ( true );
										}
										
										startStrafe = false;
								}
						}
				}
	}

	IEnumerator StrafeLeftToTarget ( float delay ) {
		
		// With a delay of 0 or less nothing is yielded, so the strafe starts during the
		// StartCoroutine call itself.
		if ( delay > 0 ) {
			yield return new WaitForSeconds ( delay );
		}
		
		strafeDirection = StrafeDirection.left;
		EnemyStrafeLeftToTarget ( leftStopPoint );
		
		repeatCount++;
		
		if ( repeatCountLimit > 0 && repeatCount >= repeatCountLimit ) {
			repeat = false;
			EnemySetTurnToTargetOnIdle ( true );
		}
		
		pausing = false;
	}

	IEnumerator StrafeRightToTarget ( float delay ) {

		if ( delay > 0 ) {
						yield return new WaitForSeconds ( delay );
				}
		
		strafeDirection = StrafeDirection.right;
		EnemyStrafeRightToTarget ( rightStopPoint );
		
		repeatCount++;

		if ( repeatCountLimit > 0 && repeatCount >= repeatCountLimit ) {
			repeat = false;
			EnemySetTurnToTargetOnIdle ( true );
		}

		pausing = false;
	}

	public override bool TurnEnemyToTarget(){
		return turnToTarget;
	}

	public override bool Respawn() {
		strafeDirection = initialStrafeDirection;
		turnToTarget = false;
		repeatCount = 0;
		pausing = false;
		
		bool res = base.Respawn ();
		// Set only after base.Respawn returns.
		startStrafe = true;
		
		return res;
	}
	
	public enum StrafeDirection {
		left,
		right
	}
}
