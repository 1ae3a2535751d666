/*
 * Animates a revolver cylinder and tracks its ammunition. Rotate is called per shot: it hides the
 * fired bullet and spins the cylinder one chamber. Open swings the parent out and slides the
 * grandparent back, then schedules LoadBullets, which refills one bullet every 0.1 s; Close swings
 * it back and hides the bullet models. Update advances whichever motion is current, and each
 * motion snaps to its exact end value when done so errors don't build up.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))] 
public class GunCylinder : MonoBehaviour {
	public AudioClip openGunSound;
	public AudioClip closeGunSound;
	public AudioClip loadBulletSound;
	
	public float rotateXOffset = 0.08f;
	public float rotateZOffset = 0.2f;
	public float openSpeed = 50f;
	public float closeSpeed = 50f;
	public float maxOpenRotation = -31f;
	public float gunTranslationSpeed = 2f;
	/// <summary>
	/// Also sets the per-chamber step in Start: 360 / 6 gives 60 degrees.
	/// </summary>
	public int capacity = 6;
	public int startingBullets = 6;
	public GameObject[] bullets;
	public GameObject allBullets;
	
	public float rotateSpeed = 250f;
	public float rotateAmount = 60f;
	
	private Vector3 cylinderRotation = Vector3.forward;
	private Vector3 openRotation = Vector3.right;
	
	/// <summary>
	/// One-based chamber index whose cumulative target angle the next spin stops at.
	/// </summary>
	private int bulletNumber = 1;
	private float openRotationTotal = 0;
	private float rotationTotal = 0;
	private float gunTranslationTotal = 0;
	private int bulletsLeft;
	/// <summary>
	/// Guards against starting a second refill coroutine; StopLoadingBullets clears it to end the
	/// current one early.
	/// </summary>
	private bool loadingBullets;
	private bool canClose = true;
	private GameObject gui;
	private GUIController guiController;
	
	private enum CylinderState {
		Closed,
		Rotating,
		Opening,
		Open,
		Closing
	};
	/// <summary>
	/// Starts as Closed, the enum's first value, without being assigned.
	/// </summary>
	private CylinderState cylinderState;
	
	// Use this for initialization
	void Start () {
		gui = GameObject.FindGameObjectWithTag("GUI");
		if (gui != null) {
			guiController = gui.GetComponent<GUIController>();
		}
		
		rotateAmount = 360f / capacity;
		
		if (guiController != null) {
			bulletsLeft = guiController.GetCurrentGunMaxBullets();
		} else {
			bulletsLeft = startingBullets;
		}
		
		// fill empty cylinders with no bullets
		if (bulletsLeft < capacity && bulletsLeft > 0) {
			for (int ctr = bulletsLeft; ctr < bullets.Length; ctr++) {
				GameObject bulletObject = bullets[ctr];
				if (bulletObject != null) {
					bulletObject.SetActive(false);
				}			
			}
		}
	}
	
	void Update() {
		switch (cylinderState) {
		case CylinderState.Rotating:
			UpdateRotate();
			break;
		case CylinderState.Opening:
			UpdateOpenClose();
			break;
		case CylinderState.Closing:
			UpdateOpenClose();
			break;
		}
	}
	
	private void UpdateRotate() {
		float updatedRotateAmount = rotateSpeed * Time.deltaTime;
		transform.Rotate(cylinderRotation, updatedRotateAmount);
		rotationTotal += updatedRotateAmount;
		// The target is cumulative over shots: with 60-degree steps, the third shot stops at 180.
		float finalRotationAmount = rotateAmount * bulletNumber;
		if (rotationTotal > finalRotationAmount) {
			cylinderState = CylinderState.Closed;
			
			if (rotationTotal > finalRotationAmount || 
				(bulletNumber == capacity && rotationTotal < (capacity - 1) * rotateAmount)) {
				if (rotationTotal > 360) {
					rotationTotal = 360 - rotationTotal;
					transform.Rotate(cylinderRotation, rotationTotal);
				} else {
					transform.Rotate(cylinderRotation, finalRotationAmount - rotationTotal);
					rotationTotal = finalRotationAmount;
				}
				bulletNumber += 1;
				// After the last chamber the count wraps to 1 and the total to 0; with six
				// chambers, the sixth shot ends at 360 and restarts the cycle.
				if (bulletNumber > capacity) {
					bulletNumber = 1;
					rotationTotal = 0;
				}
			}
		}
	}
	
	void UpdateOpenClose() {
		float modifier = closeSpeed;
		if (cylinderState == CylinderState.Opening) {
			// Opening turns toward negative angles, so maxOpenRotation (-31) is the fully open
			// stop.
			modifier = -1 * openSpeed;
		}
		
		Vector3 startingRotation = transform.parent.position;
		
		float rotationChange = modifier * Time.deltaTime;
		transform.parent.Rotate(openRotation, rotationChange);
		openRotationTotal += rotationChange;
		
		// The slide runs for exactly as long as the swing. At 50 deg/s and -31 degrees that is
		// about 0.62 s, which at speed 2 slides about 1.24 units.
		float translationChange = Time.deltaTime * gunTranslationSpeed;
		
		if (cylinderState == CylinderState.Opening) {
			Vector3 gunTranslation = new Vector3(0, 0, -1 * translationChange);
			transform.parent.parent.Translate(gunTranslation);
			gunTranslationTotal += translationChange;
			
			if (openRotationTotal <= maxOpenRotation) {
				cylinderState = CylinderState.Open;
				
				// Clamps an overshoot past the stop so the closing swing starts from exactly
				// maxOpenRotation.
				if (openRotationTotal != maxOpenRotation) {
					transform.parent.Rotate(openRotation, maxOpenRotation - openRotationTotal);
					openRotationTotal = maxOpenRotation;
				}
			}
		} else {
			Vector3 gunTranslation = new Vector3(0, 0, translationChange);
			transform.parent.parent.Translate(gunTranslation);
			gunTranslationTotal -= translationChange;
			
			// if the gun is done closing...
			if (openRotationTotal >= 0) {
				// disable all bullets
				if (allBullets != null && allBullets.activeSelf == true) {
					allBullets.SetActive(false);
				}
				
				// change the cylinder state
				cylinderState = CylinderState.Closed;
				
				// check for inaccuracies
				if (openRotationTotal != 0) {
					transform.parent.Rotate(openRotation, -1 * openRotationTotal);
					openRotationTotal = 0;
				}
				
				// Translates by whatever slide is left over, since opening and closing can take a
				// different number of frames, which brings the net slide back to zero.
				if (gunTranslationTotal != 0) {
					gunTranslation = new Vector3(0, 0, gunTranslationTotal);
					transform.parent.parent.Translate(gunTranslation);
					gunTranslationTotal = 0;
				}
			}
		}
	}
	
	public void Rotate() {
		cylinderState = CylinderState.Rotating;
		
		// Guards the one-based index against an array shorter than capacity.
		if (bullets.Length >= bulletNumber) {
			// disable the bullet selected
			GameObject bulletObject = bullets[bulletNumber - 1];
			if (bulletsLeft <= capacity && bulletObject != null && bulletObject.activeSelf == true) {
				bulletObject.SetActive(false);
			}
			
			if (bulletsLeft > 0) { // accounting for bullets added by button presses
				bulletsLeft -= 1;
			}
		}
	}
	
	public void Open() {
		if (cylinderState != CylinderState.Opening) {
			canClose = false;
			
			// enable all bullets
			if (allBullets != null && allBullets.activeSelf == false) {
				allBullets.SetActive(true);
			}
			
			cylinderState = CylinderState.Opening;
			
			if (openGunSound != null) {
				audio.PlayOneShot(openGunSound, AudioListener.volume);
			}			
		}
		
		// Scheduled on every call, even when already opening, so repeated calls queue extra
		// refills.
		StartCoroutine(CloseDelay());
	}
	
	IEnumerator CloseDelay() {
		yield return new WaitForSeconds(0.2f);
		
		LoadBullets();
		
		yield return new WaitForSeconds(0.3f);
		
		canClose = true;
	}
	
	public void Close() {
		// canClose stays false from Open until the scheduled refill starts, which keeps an
		// immediate close from cutting off reloading.
		if (cylinderState != CylinderState.Closing && canClose) {
			cylinderState = CylinderState.Closing;
			
			if (closeGunSound != null) {
				audio.PlayOneShot(closeGunSound, AudioListener.volume);
			}			
		}
	}
	
	public void LoadBullets() {
		canClose = true;
		if (guiController != null) {
			guiController.HideReloadMessage();
		}
		
		if (loadingBullets == false) {
			loadingBullets = true;
			StartCoroutine(LoadBulletsCoroutine());
		}		
		
		// Analytics are recorded on every call, even when a refill is already running.
		if (guiController != null) {
			Analytics analytics = guiController.getAnalytics();
			if (analytics != null) {
				analytics.recordEvent("Reload", "Reloaded");	
				analytics.recordOneTimeUserMetric("Reloaded");
			}
		}
	}	
	
	public void StopLoadingBullets() {
		loadingBullets = false;
	}
	
	IEnumerator LoadBulletsCoroutine() {
		// Loads one bullet every 0.1 s; for example, 2 of 6 left means four loads over about 0.3
		// s.
		while (bulletsLeft < capacity && loadingBullets == true) {
			LoadBullet();
			yield return new WaitForSeconds(0.1f);	
		}
		
		loadingBullets = false;
	}
	
	IEnumerator LoadBulletDelayed(float delay) {
		yield return new WaitForSeconds(delay);
		
		LoadBullet();
	}
	
	public void LoadBullet() {
		if (bulletsLeft < capacity) {
			// Shows the first hidden bullet object in array order. The count rises even if no
			// hidden object is found.
			for (int ctr = 0; ctr < bullets.Length; ctr++) {
				GameObject bulletObject = bullets[ctr];
				if (bulletObject != null && bulletObject.activeSelf == false) {
					bulletObject.SetActive(true);
					break;
				}			
			}
			
			bulletsLeft += 1;
			
			if (loadBulletSound != null) {
				audio.PlayOneShot(loadBulletSound, AudioListener.volume);
			}			
		}
	}
	
	public bool isOpen() {
		return (cylinderState == CylinderState.Open);
	}
	
	/// <summary>
	/// False while Rotating, so callers that wait for Closed also wait out the spin.
	/// </summary>
	public bool isClosed() {
		return (cylinderState == CylinderState.Closed);
	}
	
	public int getCapacity() {
		return capacity;
	}
	
	public int getBulletsLeft() {
		return bulletsLeft;
	}
	
	public void setBulletsLeft(int bulletsLeft) {
		// Negative values are ignored. Larger values are not capped at capacity: the first n
		// objects are shown and the rest hidden.
		if (bulletsLeft >= 0) {
			this.bulletsLeft = bulletsLeft;

			
			for (int ctr = 0; ctr < bullets.Length; ctr++) {
				GameObject bulletObject = bullets[ctr];
				if (bulletObject != null) {
					if (ctr < bulletsLeft) {
						bulletObject.SetActive(true);
					} else {
						bulletObject.SetActive(false);
					}
				}			
			}
		}
	}
}
