/*
 * Holds one piece of damage: an amount, an integer type, an optional effect object and a hit
 * point. Each constructor sets more fields than the one before, and the copy constructor copies
 * all four.
 */
using UnityEngine;

public class DamageInfo {
	
	public enum DamageType {
		bullet,
		explosive
	};
	
	// set via initialization
	public float damageAmount;
	/// <summary>
	/// The constructors without a type store 0, the first entry of DamageType.
	/// </summary>
	public int damageType;
	public GameObject damageEffect;
	public Vector3 hitPoint;
	
	
	public DamageInfo(float damageAmount) {
		this.damageAmount = damageAmount;
		this.damageType = 0;
	}

	public DamageInfo(float damageAmount, int damageType) {
		this.damageAmount = damageAmount;
		this.damageType = damageType;
	}
		
	public DamageInfo(float damageAmount, int damageType, GameObject damageEffect) {
		this.damageAmount = damageAmount;
		this.damageType = damageType;
		this.damageEffect = damageEffect;
	}
	
	/// <summary>
	/// The effect is copied as a reference, so both instances point to the same GameObject.
	/// </summary>
	public DamageInfo(DamageInfo damageInfo) {
		this.damageAmount = damageInfo.damageAmount;
		this.damageType = damageInfo.damageType;
		this.damageEffect = damageInfo.damageEffect;
		this.hitPoint = damageInfo.hitPoint;
	}
}
