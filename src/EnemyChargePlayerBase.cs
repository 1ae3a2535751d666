/*
 * Charges the target at moveSpeed on activation, starts a melee attack once within stopDistance
 * and resumes the charge if the target moves out of range again; stopped keeps each switch from
 * repeating every frame.
 */
using Rewired;
using UnityEngine;

public class EnemyChargePlayerBase : EnemyBase {
	
	public Transform interimTarget;
	public bool moveWhileShooting = false;
	
	public float moveSpeed = 1;
	public float stopDistance = 10;
		
	private bool startMove = true;
			
	private bool stopped = false;
	
	void Start () {
		OnStart();
	}

	void Update () {
		OnUpdate();
	}
	
	override public void OnStart () {
		base.OnStart();
		
	}
	
	override public void OnUpdate () {
		base.OnUpdate();
	}
	
	override public void OnInit() {
		base.OnInit();
	}
	
	override public void OnInitBase() {
		base.OnInitBase();

		if (interimTarget != null && interimTarget.renderer != null) {
			interimTarget.renderer.enabled = false;
		}
	}

	override public bool ShouldDraw() {
		return false;
	}

	override public void OnActivate() {
		base.OnActivate();
		if (startMove) {
			EnemyChargeToTarget( target, moveSpeed );
		}
	}

	/// <summary>
	/// Empty override, so the base draw-and-shoot behaviour does not run for this enemy.
	/// </summary>
	override public void OnDrawAndShoot() {
	}
	
	/// <summary>
	/// Clearing stopped lets a later activation start again in the charging state.
	/// </summary>
	override public void OnDeactivate() {
		EnemyStopMovement();
		stopped = false;
		
		base.OnDeactivate();
	}



	override public void OnActiveUpdate() {
		base.OnActiveUpdate();
		
		if ( !stopped && GetEnemyDistanceToTarget() <= stopDistance) {
			EnemyStartMeleeAttack();
			stopped = true;
		}
		else if ( stopped && GetEnemyDistanceToTarget() > stopDistance) {
			stopped = false;
			EnemyStopMeleeAttack();
			EnemyChargeToTarget( target, moveSpeed );
		}
		
	}
}
