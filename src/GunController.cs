/*
 * Gives the gun a recoil kick as a small state machine. StartGunKick begins a kick only from Idle.
 * Update then tilts the parent about its local X axis at openSpeed until maxKickAngle is reached,
 * and tilts it back at closeSpeed until the running total reaches zero, which returns to Idle.
 */
using UnityEngine;

public class GunController : MonoBehaviour {
	public float openSpeed = 100f;
	/// <summary>
	/// Negative, so the kick-down frames reduce gunRotationTotal.
	/// </summary>
	public float closeSpeed = -50f;
	public float maxKickAngle = 10f;
	
	Vector3 gunRotation = Vector3.right;
	private float gunRotationTotal = 0;
	
	private enum GunState {
		Idle,
		KickUp,
		KickDown
	};
	private GunState gunState;
	
	// Use this for initialization
	void Start () {
		gunState = GunState.Idle;
	}
	
	// Update is called once per frame
	void Update () {
		switch (gunState) {
		case GunState.KickUp:
			UpdateKickUp();
			break;
		case GunState.KickDown:
			UpdateKickDown();
			break;
		}
	}
	
	public void StartGunKick() {
		if (gunState == GunState.Idle) {
			gunState = GunState.KickUp;
		}
	}
	
	private void UpdateKickUp() {
		float angleChange = openSpeed * Time.deltaTime;
		RotateGun(angleChange);
		gunRotationTotal += angleChange;
		if (gunRotationTotal >= maxKickAngle) {
			gunState = GunState.KickDown;
		}
	}
	
	private void UpdateKickDown() {
		float angleChange = closeSpeed * Time.deltaTime;
		RotateGun(angleChange);
		gunRotationTotal += angleChange;		
		if (gunRotationTotal <= 0) {
			gunState = GunState.Idle;
			
			// Undoes any overshoot past zero; for example, a total of -0.4 turns the gun by +0.4,
			// so repeated kicks don't drift the resting angle.
			RotateGun(-1 * gunRotationTotal);
			gunRotationTotal = 0;
		}
	}
	
	private void RotateGun(float rotationAmount) {
		transform.parent.Rotate(gunRotation, rotationAmount);
	}
}
