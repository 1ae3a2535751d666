/*
 * Holds per-gun tuning values set in the Inspector; it has no logic of its own.
 */
using UnityEngine;

public class GunInfo : MonoBehaviour {
	public enum GunType {
		pistol,
		shotgun,
		rifle,
		Holster
	};	
	
	public GunType gunType;
	public int shots = 6;
	public float damage = 1f;
	public int projectiles = 1;
	public float aimModifier = 1f;
	public float range = 100f;
	public float shootIntervalModifier = 1f;
	public float reloadTimeModifier = 1f;
	public bool twoHanded = false;
}
