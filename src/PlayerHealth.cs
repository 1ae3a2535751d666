/*
 * Keeps the player's health relative to initialHealth and shows it as a fraction on a HealthMeter.
 * Every damage entry point (body, head, DamageInfo, melee, multiplayer) ends in WasHit or
 * MeleeHit. These subtract health and start the Hit coroutine, which plays the flash, sound,
 * vibration and camera shake, then calls Die half a second later if health is at or below zero.
 * SetDifficulty and SetInitialHealth rescale the maximum while keeping the current percentage. In
 * multiplayer, damage and death are also forwarded through GUIController. A death or win there
 * fades text and the screen, then calls Restart and loads the main menu scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An AudioSource is required for the hit, miss, heal and death sounds played with
/// audio.PlayOneShot.
/// </summary>
[RequireComponent (typeof (AudioSource))]

// Attach this script as a parent of the player game object to give us a health control

public class PlayerHealth : MonoBehaviour
{
	public AudioClip[] missedSounds;
	public AudioClip[] hitSounds;
	public AudioClip bulletHitSound;
	public AudioClip dieSound;
	public AudioClip healSound;
	public bool isMultiplayer = false;

	public string mainMenuLevel;
	public GUIText gameOverText;
	public GUIText winText;
	public GUIText levelEndText;
	public GUIText levelEndRewardText;
	public GUITexture hitScreenFlash;
	public GUITexture screenFader;
	public Texture healthBarFullTexture;
	public Color healthBarFullColor;
	public Texture healthBarEmptyTexture;
	public Color healthBarEmptyColor;
	public HealthMeter healthMeter;

	public float healthBarX = 0.025f;
	public float healthBarY = 0.025f;
	public float healthBarWidth = 0.95f;
	public float healthBarHeight = 0.025f;
	public float enemyHealthBarY = 0.95f;

	/// <summary>
	/// The maximum health and the divisor for every health fraction. SetDifficulty recomputes it
	/// from defaultHealth.
	/// </summary>
	public float initialHealth = 40f;
	/// <summary>
	/// Example: with baseDamage 1, a plain head hit deals 1 × 2 = 2.
	/// </summary>
	public float headDamageMultiplier = 2f;  // damage multiplier when the player is hit in the head
	
	public float baseDamage = 1.0f;  // amount of damage for weapon that has not defined damage amount
	
	/// <summary>
	/// Camera shake on a hit draws pitch from [-6, 6] and orientation from [-3, 3] by default.
	/// </summary>
	public float pitchDamageOffset = 6.0f;  // camera pitch offset when hit
	public float orientationDamageOffset = 3.0f;  // camera orientation offset when hit
	
	public bool vibrateWhenHit = true;

	private bool isDead = false;
	/// <summary>
	/// Damage never clamps this, so it can go below zero. Heal caps it at initialHealth.
	/// </summary>
	private float health;
	private float enemyHealth;
	private GameObject gui;
	private GUIController guiController;
	private bool nativeCodeAvailable = false;
	
	/// <summary>
	/// Captures the inspector's initialHealth in Awake. Repeated SetDifficulty calls therefore
	/// scale from the same base instead of compounding.
	/// </summary>
	private float defaultHealth = 40;

	/// <summary>
	/// Runs before Start, so health is set before Start's SetDifficulty rescales it.
	/// </summary>
	void Awake ()
	{
		healthMeter = GetComponent<HealthMeter>();
		health = initialHealth;
		defaultHealth = initialHealth;
		CheckNativeCodeAvailable();
	}

	void Start()
	{
		gui = GameObject.FindGameObjectWithTag("GUI");
		
		if( gui != null ) {
			guiController = gui.GetComponent<GUIController>();
			SetDifficulty(guiController.GetDifficulty());
		}
		
		// Each text is hidden with alpha 0, so the later fade from 0 to 1 starts from invisible.
		if (gameOverText != null) {
			Color textColor = gameOverText.material.color;
			gameOverText.gameObject.SetActive(false);
			gameOverText.material.color = new Color(textColor.r, textColor.g, textColor.b, 0.0f);
		}
	
		if (winText != null) {
			Color textColor = winText.material.color;
			winText.gameObject.SetActive(false);
			winText.material.color = new Color(textColor.r, textColor.g, textColor.b, 0.0f);
		}
		
		if (levelEndText != null) {
			Color textColor = levelEndText.material.color;
			levelEndText.gameObject.SetActive(false);
			levelEndText.material.color = new Color(textColor.r, textColor.g, textColor.b, 0.0f);
		}
		
		if (levelEndRewardText != null) {
			Color textColor = levelEndRewardText.material.color;
			levelEndRewardText.gameObject.SetActive(false);
			levelEndRewardText.material.color = new Color(textColor.r, textColor.g, textColor.b, 0.0f);
		}

		if( healthMeter != null ) {
			healthMeter.SetHealth( health / initialHealth );
		} else {
		    Debug.Log ("healthMeter not found");
		}
		
		// The opponent's health starts at the player's maximum after difficulty has been applied.
		enemyHealth = initialHealth;
		
		updateHealth();
	}

	void Update ()
	{
	}

	public bool IsDead() {
		return isDead;
	}
	
	public void ShowHealthMeter( bool show, bool fade ) {
		if( healthMeter != null ) {
			healthMeter.Show(show, fade);
		}
	}
	
	public float GetInitialHealth() {
		return initialHealth;
	}
	
	/// <summary>
	/// Example: with 20 of 40 health (50%), a new maximum of 60 sets health to 30.
	/// </summary>
	public void SetInitialHealth( float newHealth ) {
		float healthPercentage = health / initialHealth; // save current health percentage
		initialHealth = newHealth;
		health = healthPercentage * initialHealth;  // keep same health percentage
	}
	
	public void SetDifficulty( float difficulty ) {
		Debug.Log ("Set Difficulty: " + difficulty);
		
		if( gui == null ) {
			gui = GameObject.FindGameObjectWithTag("GUI");
		}
		
		if( guiController == null && gui != null ) {
			guiController = gui.GetComponent<GUIController>();
		}

		float healthPercentage = health / initialHealth; // save current health percentage
		// Example with defaultHealth 40: difficulty 0 gives 40, difficulty 0.5 gives 40 − 13.33 =
		// 26.67, and difficulty 1 gives 13.33. Health keeps its old percentage.
		initialHealth = defaultHealth - ((2*defaultHealth/3) * difficulty); // adjust initial health
		health = healthPercentage * initialHealth;  // keep same health percentage
		Debug.Log ("Difficulty: " + difficulty + "Initial Health: " + initialHealth);
	}
	
	void onMultiplayerStartReceived() {
		Debug.Log ("onMultiplayerStartReceived");
	}
	
	/// <summary>
	/// A 6-second countdown (2 + 1 + 1 + 1 + 1 s). It then hides the text and puts back "Game Over"
	/// for later use.
	/// </summary>
	IEnumerator showMultiplayerStart() {
		if (gameOverText != null) {
			Color textColor = gameOverText.material.color;
			gameOverText.material.color = new Color(textColor.r, textColor.g, textColor.b, 1.0f);
			gameOverText.text = "Ready...";
			yield return new WaitForSeconds(2);
			gameOverText.text = "3";
			yield return new WaitForSeconds(1);
			gameOverText.text = "2";
			yield return new WaitForSeconds(1);
			gameOverText.text = "1";
			yield return new WaitForSeconds(1);
			gameOverText.text = "Draw!";
			yield return new WaitForSeconds(1);
			gameOverText.material.color = new Color(textColor.r, textColor.g, textColor.b, 0.0f);
			gameOverText.text = "Game Over";
		}
	}

	public void onMultiplayerHitReceived(float damage) {
		Debug.Log ("onMultiplayerHitReceived: " + damage );
		// When isMultiplayer is set, WasHit in turn forwards the amount through
		// MultiplayerSendEnemyDamage.
		WasHit(damage);
	}
	
	public void onMultiplayerMissReceived() {
		Debug.Log ("onMultiplayerMissReceived");
		Missed();
	}
	
	public void onMultiplayerShowEnemyDamageReceived(float damage) {
		Debug.Log ("onShowEnemyDamageReceived: " + damage);
		enemyHealth -= damage;
		// Clamped at zero. The enemy bar is refreshed only in multiplayer.
		if( enemyHealth < 0 ) {
			enemyHealth = 0;
		}
		if( isMultiplayer ) {
			updateEnemyHealthBar();
		}
	}
	
	void onMultiplayerShowEnemyDeadReceived() {
		Debug.Log ("onShowEnemyDeadReceived");
	}

	void updateHealth() {
		if( healthMeter != null ) {
			healthMeter.SetHealth (health / initialHealth);
		}
	}
	
	void updateEnemyHealthBar() {
	}

	private void Missed() {
		if (missedSounds.Length > 0) {
			// The int Random.Range excludes its maximum, so the index falls in [0, Length).
			int soundNumber = Random.Range (0, missedSounds.Length);
			if (soundNumber < missedSounds.Length && soundNumber >= 0) {
				// Started by name with a 0.5 s delay before the sound plays.
				StartCoroutine ("PlayMissedSound", soundNumber);
			}
		}
	}

	private IEnumerator PlayMissedSound(int soundNumber) {
		yield return new WaitForSeconds (0.5f);
		audio.PlayOneShot (missedSounds [soundNumber], AudioListener.volume);
	}

	/// <summary>
	/// The immediate feedback happens first, and the hit sound and death check follow 0.5 s later.
	/// isDead is set only in Die, so hits inside that half second still subtract health and start
	/// their own Hit coroutine.
	/// </summary>
	private IEnumerator Hit (bool playBulletHitSound)
	{
		ShowHitFlash();
		
		if (playBulletHitSound && bulletHitSound != null) {
			audio.PlayOneShot (bulletHitSound, AudioListener.volume);
		}

		updateHealth();
		
		HitVibration();

		SendMessage("AdjustPitchOffset", Random.Range(-1 * pitchDamageOffset, pitchDamageOffset));
		SendMessage("AdjustOrientationOffset", Random.Range(-1 * orientationDamageOffset, orientationDamageOffset));
		
		yield return new WaitForSeconds (0.5f);

		if (hitSounds.Length > 0) {
			int soundNumber = Random.Range (0, hitSounds.Length);
			if (soundNumber < hitSounds.Length) {
				audio.PlayOneShot (hitSounds [soundNumber], AudioListener.volume);
			}
		}

		// Several pending Hit coroutines can reach this, but Die's isDead guard makes the death
		// run only once.
		if ( health <= 0f)
			Die ();
	}
	
	private void HitVibration() {
		// Vibration needs the setting, native code, an enabled GUI option and Android. The using
		// block disposes the Java class handle afterwards.
		if( vibrateWhenHit && nativeCodeAvailable && guiController != null && guiController.IsVibrationsEnabled() && Application.platform == RuntimePlatform.Android) {   // show vibration
			using (AndroidJavaClass jc = new AndroidJavaClass("com.midenor.device.Vibrate")) {
				if( jc != null ) {
					jc.CallStatic("vibrateHit");
				}
			}
		}
	}

	private void Die ()
	{
		// Runs once until Restart clears isDead.
		if( !isDead ) {
			isDead = true;
			// In multiplayer, the opponent is told of the death before the local fade starts.
			if ( isMultiplayer && guiController != null ) {
				guiController.MultiplayerSendEnemyDied();
			}
			updateHealth();
			Debug.Log ("Player Died");
			
			// Multiplayer shows a 2 s fade-in followed by the timed fade-out sequence. Single
			// player instead asks the GUI for its game-over screen.
			if( isMultiplayer && gameOverText != null )
			{
				gameOverText.gameObject.SetActive(true);
				StartCoroutine(Fade.use.Alpha(gameOverText.material, 0, 1, 2));  // fade in game over message over 2 seconds
				ShowFadeOut();
			}			
			
			if ( dieSound != null) { // play die sound
				audio.PlayOneShot(dieSound, AudioListener.volume );
			}

			if( !isMultiplayer && guiController != null ) {
				guiController.ShowGameOverScreen();
			}
		}
	}
	
	public void MultiplayerWin () {
		if( winText != null ) {
			winText.gameObject.SetActive(true);
			StartCoroutine(Fade.use.Alpha(winText.material, 0, 1, 2)); // 2 second fade in
			ShowFadeOut();
		}
	}
	
	public void LevelComplete( int score ) {
		if( guiController != null ) {
			guiController.ShowRewardScreen(score);
		}
	}
	

	public void Restart()
	{
		isDead = false;
		// Restores both the player and the enemy tracker to the current maximum.
		health = initialHealth;
		enemyHealth = initialHealth;
		updateHealth();
		
		if( isMultiplayer ) {
			updateEnemyHealthBar();
		}
	}
	
	public void MeleeHit() {
		MeleeHit(baseDamage);
	}
	
	/// <summary>
	/// Same as WasHit but starts Hit with false, so no bullet impact sound plays.
	/// </summary>
	public void MeleeHit(float damage) {
		if (!isDead) {
			if ( isMultiplayer && guiController != null ) {
				guiController.MultiplayerSendEnemyDamage(damage);
			}
			health -= damage;
			StartCoroutine ("Hit", false);
		}
	}

	public void BodyWasHit ()
	{
		WasHit(baseDamage);
	}
	
	public void HeadWasHit () {
		WasHit(baseDamage * headDamageMultiplier);
	}
	
	public void BodyWasHit (DamageInfo damageInfo)
	{
		WasHit(damageInfo.damageAmount);
	}
	
	public void HeadWasHit (DamageInfo damageInfo) {
		// Example: a DamageInfo carrying 3 deals 3 × 2 = 6 when it hits the head.
		WasHit(damageInfo.damageAmount * headDamageMultiplier);
	}
	
	public void WasHit (DamageInfo damageInfo) {
		if( !isDead ) {
			WasHit(damageInfo.damageAmount);
		}
	}

	public void WasHit (float damage)
	{
		if (!isDead) {
			if ( isMultiplayer && guiController != null ) {
				guiController.MultiplayerSendEnemyDamage(damage);
			}
			health -= damage;
			StartCoroutine ("Hit", true);
		}
	}

	public void Heal (float bonusHealth)
	{
		if (!isDead) {
			health += bonusHealth;
			// Example: 35 + 10 with a maximum of 40 is capped at 40.
			if (health > initialHealth) {
				health = initialHealth;
			}
			updateHealth();

			if( healSound != null )
				audio.PlayOneShot(healSound, AudioListener.volume );
	
			if (healthMeter != null) {
				healthMeter.FlashHealth();
			}
		}
	}

	private void ShowHitFlash()
	{
		// Instantiates a copy of the flash texture each time the player is hit.
		Object.Instantiate (hitScreenFlash);
	}

	private IEnumerator displayFlash ()
	{
		if (hitScreenFlash != null) {
			Object hitFlash = Object.Instantiate (hitScreenFlash);
			yield return new WaitForSeconds (2f);
			Object.Destroy (hitFlash);
		}
	}

	void ShowFadeOut()
	{
		StartCoroutine("fadeOut");
	}

	/// <summary>
	/// Falls below 0 after an overkill, because damage doesn't clamp health.
	/// </summary>
	public float GetHealthPercentage() {
		return health / initialHealth;
	}

	/// <summary>
	/// Timeline: wait 2 s, show the fader, wait 4 s, hide all texts, Restart, then load the menu.
	/// With no screenFader nothing happens, including no return to the menu.
	/// </summary>
	private IEnumerator fadeOut ()
	{
		if (screenFader != null) {
			yield return new WaitForSeconds (2f);
			Object fader = Object.Instantiate (screenFader);
			yield return new WaitForSeconds (4f);
	
			if (gameOverText != null) {
				Color textColor = gameOverText.material.color;
				gameOverText.material.color = new Color (textColor.r, textColor.g, textColor.b, 0.0f);
				gameOverText.gameObject.SetActive(false);
			}
			if (winText != null) {
				Color textColor = winText.material.color;
				winText.material.color = new Color (textColor.r, textColor.g, textColor.b, 0.0f);
				winText.gameObject.SetActive(false);
			}
			if (levelEndText != null) {
				Color textColor = levelEndText.material.color;
				levelEndText.material.color = new Color (textColor.r, textColor.g, textColor.b, 0.0f);
				levelEndText.gameObject.SetActive(false);
			}
			if (levelEndRewardText != null) {
				Color textColor = levelEndRewardText.material.color;
				levelEndRewardText.material.color = new Color (textColor.r, textColor.g, textColor.b, 0.0f);
				levelEndRewardText.gameObject.SetActive(false);
			}
			Restart();
			ReturnToMainMenu();
		}
	}
	
	/// <summary>
	/// A string-argument overload that ignores its argument and delegates to the parameterless
	/// version.
	/// </summary>
	void ReturnToMainMenu(string param1) {
		Debug.Log ("Return to Main Menu");
		ReturnToMainMenu();
	}

	private void ReturnToMainMenu()
	{
		// An empty or null scene name only logs an error. On Android the activity gets onExitGame
		// before the scene loads.
		if (!string.IsNullOrEmpty(mainMenuLevel)) {
			if ( Application.platform == RuntimePlatform.Android ) {
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				if( jc != null ) {
					AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
					if( jo != null ) {
						jo.Call( "onExitGame" );
					}
				}
			}
			Application.LoadLevel (mainMenuLevel);
		} else {
			Debug.LogError ("No Main Menu Level Specified");
		}
	}
	
	/// <summary>
	/// Only on Android does this invoke the named method on the current Unity player activity.
	/// </summary>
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
					// The damage is truncated to an int before sending, so 1.9 becomes 1.
					int data = (int) damageData;
					jo.Call( method, data);
				}
			}
		}
	}
	
	/// <summary>
	/// Always sets the flag to true, so HitVibration depends only on its other conditions.
	/// </summary>
	private void CheckNativeCodeAvailable() {
		nativeCodeAvailable = true;
	}
}
