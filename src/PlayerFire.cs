/*
 * Turns a touch position into either a GUI button action or a gunshot, and runs each shot as a
 * coroutine. HandleTouch ignores touches inside the button regions, which are checked against
 * fractional thresholds. Any other touch starts fireShot with a raycast result from GetHitInfo.
 * The coroutine checks the cylinder for a closed state and remaining bullets, uses up special
 * bullets, sends hit messages according to the struck collider's tag, and times the flash, kick
 * and smoke. SetBullets loads a bullet item, and the clearBullets flag delays the return to
 * standard damage until the shot that used the last special bullet has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An AudioSource is required because gunshot and empty-gun sounds are played through
/// audio.PlayOneShot.
/// </summary>
[RequireComponent (typeof (AudioSource))]

public class PlayerFire : MonoBehaviour
{
	/// <summary>
	/// Reload message threshold: the first dry fire only shows the hint, and the second and later
	/// ones also flash the reload message. The count resets on any attempt that finds bullets left.
	/// </summary>
	private const int RELOAD_MESSAGE_EMPTY_FIRE_COUNT = 2;

	/// <summary>
	/// Touches with yPos &lt;= maxCardY and xPos &lt;= maxCardX press the item button instead of
	/// firing.
	/// </summary>
	public float maxCardY = 0.15f;
	public float maxCardX = 0.3f;
	public float shotRange = 100f; // distance of a shot
	public float minKick = 6.0f;  // minimum kick from one shot
	/// <summary>
	/// The pitch kick is drawn from Random.Range(-minKick, -maxKick), so with both at 6 every shot
	/// kicks by exactly -6.
	/// </summary>
	public float maxKick = 6.0f;  // maximum kick from one shot
	/// <summary>
	/// When false, the bullet count used is the gun's maximum (or 6 without a GUI controller), not
	/// the cylinder's remaining count.
	/// </summary>
	public bool  reloadRequired = true;  // if player must manually reload their gun
	public float minY = 0f; // empty bullet y origin
	public float maxY = 150f; // empty bullet y dest
	public AudioClip gunshotSound;
	public AudioClip emptyGunSound;
	public GUIText testText;
	public Rigidbody bullet;
	public bool isMultiplayer = false;
	public GameObject gunModel;
	public GameObject gunCylinderModel;
	public GameObject guiObject;
	public Transform cardThrowPoint;
	public Transform itemThrowPoint;
	public GameObject woodHitEffect;
	public GameObject stoneHitEffect;
	public GameObject dirtHitEffect;
	/// <summary>
	/// Distance along the surface normal that hit effects are pushed off the surface; 0 leaves them
	/// on the hit point.
	/// </summary>
	public float hitOffset = 0;
		
	private bool shotFired = false;
	/// <summary>
	/// Touches with xPos &gt;= 0.85 and yPos &lt;= 0.1 fall in a button region and do nothing here.
	/// </summary>
	private float minButtonTouchX = 0.85f;
	private float maxButtonTouchY = 0.1f;
	/// <summary>
	/// While the inventory is open, touches with xPos &gt;= 0.77 are swallowed so they don't fire.
	/// </summary>
	private float minInventoryTouchX = 0.77f;
	/// <summary>
	/// Raycast result shared between methods: GetHitInfo writes it, and fireShot overwrites it from
	/// the HitInfo it is given.
	/// </summary>
	private RaycastHit hit;
	
	private Transform gunSmoke;
	private ParticleEmitter gunSmokeEmitter;
	private Transform muzzleFlash;
	private GunController gunController;
	private GunCylinder gunCylinder;
	private CardController cardController;
	private GUIController guiController;

	private int currentCard = 0;

	private int emptyFireCount = 0;
	
	/// <summary>
	/// Starts as the shared static standard damage. SetBullets swaps in a bullet item's damage, and
	/// passing null to SetBullets swaps the standard damage back.
	/// </summary>
	private DamageInfo bulletDamage = standardBulletDamage;
	private static DamageInfo standardBulletDamage = new DamageInfo(1);

	private int specialBulletCount = 0;
	private bool clearBullets = false;
	/// <summary>
	/// True only from a SetBullets load until the next shot attempt resets it.
	/// </summary>
	private bool maxSpecialBullets = false;

	// Use this for initialization
	void Start ()
	{
		// Missing child objects are only logged. Later null checks then skip smoke, flash,
		// cylinder or kick.
		gunSmoke = transform.FindChild("GunRotatePoint/peacmaker/GunSmoke");
		if (gunSmoke != null) {
			gunSmokeEmitter = gunSmoke.GetComponent<ParticleEmitter> ();
		} else {
			Debug.Log ("Player Gunsmoke not found");
		}
		muzzleFlash = transform.FindChild("GunRotatePoint/peacmaker/MuzzleFlash");
		if (muzzleFlash != null) {
			muzzleFlash.gameObject.SetActive(false);
		} else {
			Debug.Log ("Muzzle Flash not found");
		}
		if( gunCylinderModel != null ) {
			gunCylinder = gunCylinderModel.GetComponent<GunCylinder>();
		} else {
			Debug.Log ("Gun Cylinder not found");
		}
		if( gunModel != null ) {
			gunController = gunModel.GetComponent<GunController>();
		} else {
			Debug.Log ("Gun Controller not found");
		}
		// Without guiObject, both controllers stay null, and every GUI, multiplayer and analytics
		// call below is skipped.
		if (guiObject != null) {
			cardController = guiObject.GetComponent<CardController>();
			guiController = guiObject.GetComponent<GUIController>();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Sends the rotation every frame while in multiplayer.
		if ( isMultiplayer ) { // transmit player's aim angle position to opponent
			Quaternion playerAngle = transform.rotation;
			if( guiController != null){
				guiController.MultiplayerSendAimAngle(playerAngle);
			}
		}
	}
	
    /// <summary>
    /// Regions are tested in order and the first match wins. For example, (0.1, 0.05) presses the
    /// item button, and (0.9, 0.05) does nothing. Only a touch that matches no region fires a shot.
    /// </summary>
    public void HandleTouch(float xPos, float yPos, HitInfo hitInfo) {
		int cardNumToThrow = -1; // -1 if not throwing a card
	    bool checkMiss = false;

		// The item button needs guiController. Without it, such a touch falls through to the later
		// checks and can fire.
		if (yPos <= maxCardY && xPos <= maxCardX && guiController != null) { // button to change cards
			checkMiss = false;
			guiController.OnItemButttonClicked();
		} else if (yPos <= maxButtonTouchY && xPos >= minButtonTouchX) {
			checkMiss = false;
		} else if ( guiController != null && guiController.IsInventoryOpen() && xPos >= minInventoryTouchX) {
			checkMiss = false;
		} else {
		    checkMiss = true;
		}
	
		if (cardNumToThrow >= 0) {
			if (hit.collider != null && hit.collider.gameObject != null && hit.collider.gameObject.tag != null && hit.collider.gameObject.tag != "missile") {
				cardController.ThrowPlayerCard(cardNumToThrow, cardThrowPoint, hit.point );
			} else {
				cardController.ThrowPlayerCard(cardNumToThrow, cardThrowPoint);
			}
			if( isMultiplayer && guiController != null ){
				guiController.MultiplayerSendThrowCard(string.Empty);
			}
		} else if (checkMiss) {
			FireShot(hitInfo);
		}
	}
	
	
	
	/// <summary>
	/// Runs the shot as a coroutine so its flash and smoke delays don't block the frame.
	/// </summary>
	private void FireShot(HitInfo hitInfo) {
		
		StartCoroutine(fireShot(hitInfo));
	}
	
	IEnumerator fireShot(HitInfo hitInfo) {
		
	    bool readyToFire = true;   // assume gun will fire
	    bool isSpecialBullet = false;
		// Cleared at every attempt, so IsMaxSpecialBullets reports a fresh load only until the
		// next trigger pull.
		maxSpecialBullets = false;
		int bulletsLeft = 0;
		
		// A clear left pending by an earlier shot is applied before anything else.
		if( clearBullets ) {
			SetBullets(null);
			clearBullets = false;
		}
	
		if( gunCylinder != null) {
			
			// A special bullet is used only if the shot can fire. Example: with a count of 1, it
			// drops to 0 and sets clearBullets, so this shot still deals special damage and
			// standard damage returns afterwards.
			if (specialBulletCount > 0 && gunCylinder.isClosed() && (!reloadRequired || gunCylinder.getBulletsLeft() > 0)) { // only a shot that fires uses one
				isSpecialBullet = true;
				specialBulletCount--;
				if( specialBulletCount <= 0 ) {
					clearBullets = true;
				}
				if( guiController != null ){
					guiController.UpdateSpecialBulletCount(specialBulletCount, bulletDamage);
				}
			}
			
			// bulletsLeft is read before Rotate is called.
			if( reloadRequired ) {
				bulletsLeft = gunCylinder.getBulletsLeft ();
			} else if( guiController != null ) {
				bulletsLeft = guiController.GetCurrentGunMaxBullets();
			} else {
				bulletsLeft = 6;			
			}
			
			if( bulletsLeft > 0 ) {
				emptyFireCount = 0;
			}
			
			// Without a gunCylinder, readyToFire stays true and bulletsLeft stays 0, so the
			// attempt takes the empty-gun branch.
			readyToFire = gunCylinder.isClosed ();
			
			if (readyToFire) { // rotate cylinder
				gunCylinder.Rotate ();
			}
		}
		
		
		if ( readyToFire && bulletsLeft > 0) {    // fire bullet
			if( gunSmokeEmitter != null ) {
				gunSmokeEmitter.emit = true;
			}
			if (gunshotSound != null) {
				audio.PlayOneShot(gunshotSound, AudioListener.volume);
			}
			Vector3 forwardVector = transform.TransformDirection(Vector3.forward);
			if (bullet != null) {
				// The spawned bullet is only a visual. Hits are resolved from the raycast below,
				// not from its collisions.
				Rigidbody rigidBullet = Instantiate(bullet, transform.position, transform.rotation) as Rigidbody;
				rigidBullet.AddForce(forwardVector * 200);
			}

			// A null hitInfo means the raycast found nothing within shotRange.
			if( hitInfo != null ) {
				hit = hitInfo.hit;

				if (hit.collider != null && hit.collider.gameObject != null) {
					// The bullet's own damage effect appears on every non-cowboyPart hit, in
					// addition to any surface effect below.
					if ( hit.collider.gameObject.tag != "cowboyPart" && bulletDamage != null && bulletDamage.damageEffect != null )  // show damage effect
					{
						ShowHitEffect(hit, bulletDamage.damageEffect);
					}
					
					if (hit.collider.gameObject.tag == "missile" || hit.collider.gameObject.tag == "Target") {
						hit.collider.gameObject.SendMessage("Hit");
						if( hit.collider.gameObject.tag == "Target") {
							// BulletHit passes the RaycastHit and may have no receiver. "Hit" is
							// sent with the default options.
							hit.collider.gameObject.SendMessage("BulletHit", hit, SendMessageOptions.DontRequireReceiver);
						}
					} else if (hit.collider.gameObject.tag == "cowboyPart") {
						
						if( bulletDamage != null ) {
							// A new DamageInfo is built from bulletDamage, and the hit point is
							// set only on that new object.
							DamageInfo damage = new DamageInfo(bulletDamage);
							damage.hitPoint = hit.point;
							hit.collider.gameObject.SendMessage("WasHit", damage);
						}
	
					} else if( hit.collider.gameObject.tag == "Terrain" && dirtHitEffect != null ) {  // ground hit
						ShowHitEffect(hit, dirtHitEffect);
					} else if( hit.collider.gameObject.tag == "Wood" && woodHitEffect != null ) {  // wood hit
						ShowHitEffect( hit, woodHitEffect );
					} else if( hit.collider.gameObject.tag == "Stone" && stoneHitEffect != null ) {  // stone hit
						ShowHitEffect( hit, stoneHitEffect );
					} else if(isMultiplayer && guiController != null ) {
						guiController.MultiplayerSendShotMissed();
					}
				}
			} else if( isMultiplayer && guiController != null ) {
				guiController.MultiplayerSendShotMissed();
			}
			
			if (muzzleFlash != null) {
				muzzleFlash.gameObject.SetActive(true);
				// The flash stays on for 0.1 s. Without a flash object there is no wait, and the
				// kick follows at once.
				yield return new WaitForSeconds(0.1f);
			}
			
			// Sent to the other components on this GameObject to move the camera pitch.
			SendMessage("AdjustPitchOffset", Random.Range(-1 * minKick, -1 * maxKick));
			if( gunController != null ) {
				gunController.StartGunKick(); // show the gun kick animation
			}
			
			if( muzzleFlash != null ) {
				muzzleFlash.gameObject.SetActive(false);
			}
			
			// Smoke keeps emitting for one second after the shot.
			yield return new WaitForSeconds(1);
			
			if( gunSmokeEmitter != null ) {
				gunSmokeEmitter.emit = false;
			}
		} else {	// can't fire because the cylinder isn't ready or is out of bullets
			// A dry fire is counted only when the cylinder is closed. An open cylinder just does
			// nothing.
			if (readyToFire) {
				if (emptyGunSound != null) {
					audio.PlayOneShot(emptyGunSound, AudioListener.volume);
				}
				emptyFireCount ++;
				if(guiController != null ) {
					if( !guiController.DialogShown("HINT_RELOAD")) {
						guiController.ShowHintDialog ("HINT_RELOAD");
					}
					if( emptyFireCount >= RELOAD_MESSAGE_EMPTY_FIRE_COUNT ){
						// Analytics are recorded only when FlashReloadMessage reports true.
						if(guiController.FlashReloadMessage()) {
							Analytics analytics = guiController.getAnalytics();
							if( analytics != null ) {
								analytics.recordEvent("Reload", "ReloadMessage");
								analytics.recordOneTimeUserMetric("ReloadMessage");
							}
						}
					}
				}
			}
		}
		
		// Applied here, after the shot, so the last special bullet still used its special damage.
		if( clearBullets ) {
			SetBullets(null);
			clearBullets = false;
		}
	}
	
	private void ShowHitEffect(RaycastHit hit, GameObject hitEffectPrefab) {
		// The effect is aligned to the surface normal, optionally lifted by hitOffset, then tilted
		// -90 degrees about X so its texture stands in the surface plane.
		GameObject hitEffect = (GameObject) Instantiate(hitEffectPrefab, hit.point, transform.rotation);
		hitEffect.transform.up = hit.normal; // rotate parallel to surface
		if( hitOffset != 0 ) { // move up from surface from collision normal
			hitEffect.transform.position += hit.normal * hitOffset;
		}
		hitEffect.transform.Rotate(new Vector3(-90,0,0)); // rotate texture to vertical in plane
	}
	
	/// <summary>
	/// Returns null on a miss. On a hit it also leaves the result in the shared hit field.
	/// </summary>
	public HitInfo GetHitInfo() {
		Vector3 forward = transform.TransformDirection(Vector3.forward);
		
		if (Physics.Raycast (transform.position, forward, out hit, shotRange)) {
			return new HitInfo(hit);
		}
		
		return null;
	}
	
	/// <summary>
	/// Example: a multiplier of 0.5 with a maximum of 6 gives 3 special bullets, and the cylinder
	/// is set to 6 + 3 = 9. The int cast truncates, so 0.4 × 6 = 2.4 gives 2. A null argument only
	/// restores standard damage and leaves specialBulletCount unchanged.
	/// </summary>
	public void SetBullets (BulletItem bulletItem ) {
		if( bulletItem != null )
		{
			bulletDamage = bulletItem.getDamageInfo();
			int maxBullets = 6;
			if( guiController != null ) {
				maxBullets = guiController.GetCurrentGunMaxBullets();
			}
			specialBulletCount = (int) (bulletItem.bulletCountMultiplier * maxBullets);
			if( guiController != null ) {
				guiController.UpdateSpecialBulletCount(specialBulletCount, bulletDamage);
			}
			if( gunCylinder != null ) {
				gunCylinder.setBulletsLeft( maxBullets + specialBulletCount);
			}
			maxSpecialBullets = true;
		} else {
			bulletDamage = standardBulletDamage;
		}
	}
	
	public bool IsMaxSpecialBullets() {
		return maxSpecialBullets;
	}
	
	// handle communication to Android
	void SendMultiplayerMessage(string method) {
		if ( Application.platform == RuntimePlatform.Android ) {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if( jc != null ) {
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				if( jo != null ) {
					jo.Call( method );
				}
			}
		}
	}
	
	void SendMultiplayerMessage( string method, float damageData ) {
		if ( Application.platform == RuntimePlatform.Android ) {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if( jc != null ) {
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				if( jo != null ) {
					// The damage is truncated to an int, so 2.7 is sent as 2.
					int data = (int) damageData;
					jo.Call( method, data);
				}
			}
		}
	}
}
