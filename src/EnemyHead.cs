/*
 * Relays hits on a head collider to its enemy object. The hit spawns the damage effect, plus a
 * blood splatter unless the enemy is innocent, at the hit point. HeadWasHit is then sent with the
 * DamageInfo.
 */
using UnityEngine;

public class EnemyHead : MonoBehaviour {
	public GameObject enemyObject;
	public EnemyController enemyController;
	
	/// <summary>
	/// The controller is resolved once, so enemyObject must be set before Start.
	/// </summary>
	private void Start () {
		if(enemyObject != null){
			enemyController = enemyObject.GetComponent<EnemyController>();
		}
	}
	
	private void Update () {
	}
	
	private void WasHit(DamageInfo damageInfo){
		if(enemyController != null && damageInfo.damageEffect != null && enemyController.enemyModel != null){
			Instantiate(damageInfo.damageEffect, damageInfo.hitPoint, enemyController.enemyModel.transform.rotation);
		}
		if(enemyController != null && !enemyController.IsInnocent() && enemyController.bloodSplatterEffect != null && enemyController.enemyModel != null){
			Instantiate(enemyController.bloodSplatterEffect, damageInfo.hitPoint, enemyController.enemyModel.transform.rotation);
		}
		if(enemyObject != null){
			enemyObject.SendMessage("HeadWasHit",damageInfo);
		}else{
			Debug.Log ("enemyObject not set");
		}
	}
}
