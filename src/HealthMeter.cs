/*
 * Drives an NGUI health display. Show starts a fade of the bar textures in or out, SetHealth sets
 * the target health, and FlashHealth starts a damage flash. Each frame, Update advances the fade,
 * eases the shown health toward its target to rescale the red anchor, and runs the flash's
 * rise-then-fall sequence.
 */
using UnityEngine;

public class HealthMeter : MonoBehaviour {
	/// <summary>
	/// The red anchor's Y scale at zero health. The scale is (1 - health) × this value, so health
	/// 0.75 gives 0.25 × 0.187.
	/// </summary>
	private const float MAX_HEALTH_BAR_SCALE = 0.187f;
	private const float HEALTH_LERP_TIME = 0.5f;
	private const int FLASH_STATE_OFF = 0;
	private const int FLASH_STATE_START = 1;
	private const int FLASH_STATE_END = 2;
	private const float MAX_FLASH_ALPHA = 0.5f;
	
	public bool showHealthBar = true;
	public Rect healthBarPosition;
	public Rect borderPosition;
	public GameObject healthBarRedBackgroundAnchor;
	public UITexture redBackgroundTexture;
	public UITexture backgroundTexture;
	public UITexture flashTexture;
	
	private float intermediateHeight = 0.0025f;
	private float timeToFadeIn = 2f;
	private float timeToFadeOut = 1f;
	
	private float FLASH_START_LENGTH = 0.1f;
	private float FLASH_END_LENGTH = 0.3f;

	private float health = 0;
	private float displayHealth = 0;
	private Rect healthBarRect;
	private Rect borderRect;
	private Rect damageRect;
	private Rect intermediateRect;
	private float healthBarHeight;
	private float damageHeight;
	private bool showIntermediateRect = false;
	/// <summary>
	/// Current fade level of the bar textures, from 0 to 1.
	/// </summary>
	private float textureAlpha = 0f;
	
	private GUIStyle healthyStyle;
	private GUIStyle damagedStyle;
	private GUIStyle intermediateStyle;
	
	private bool isVisible = false;
	/// <summary>
	/// Fade progress as a fraction. Show presets it, and Update adds frame time divided by the fade
	/// duration.
	/// </summary>
	private float fadeTime = 0f;
	
	private int flashState = FLASH_STATE_OFF;
	private float flashStartTime = 0f;
	
	// Use this for initialization
	void Start () {
		if (backgroundTexture != null) {
			backgroundTexture.alpha = 0f;			
		}
		
		if (redBackgroundTexture != null) {
			redBackgroundTexture.alpha = 0f;	
		}
		
		if (flashTexture != null) {
			flashTexture.alpha = 0f;			
			flashTexture.gameObject.SetActive(true);	
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (showHealthBar == true) {
			if (isVisible == true && textureAlpha < 1f) {
				// With a fade, progress starts at 0 and takes timeToFadeIn (2 s) to reach 1.
				// Without one, it is preset to 2, so Lerp clamps and the bar appears on the first
				// frame.
				fadeTime += Time.deltaTime / timeToFadeIn;
				textureAlpha = Mathf.Lerp(0, 1, fadeTime);
				
				backgroundTexture.alpha = textureAlpha;
				redBackgroundTexture.alpha = textureAlpha;
			} else if (isVisible == false && textureAlpha > 0f) {
				fadeTime += Time.deltaTime / timeToFadeOut;
				textureAlpha = Mathf.Lerp(1, 0, fadeTime);

				backgroundTexture.alpha = textureAlpha;
				redBackgroundTexture.alpha = textureAlpha;
			}
		}
		
		if (displayHealth != health) {
			// Moves half the remaining gap each frame, so the bar eases toward the target and gets
			// very close within a few frames.
			displayHealth = Mathf.Lerp(displayHealth, health, HEALTH_LERP_TIME);
			if (healthBarRedBackgroundAnchor != null) {
				healthBarRedBackgroundAnchor.transform.localScale = new Vector3(healthBarRedBackgroundAnchor.transform.localScale.x, 
																				(1f - displayHealth) * MAX_HEALTH_BAR_SCALE,
																				healthBarRedBackgroundAnchor.transform.localScale.z);
			}
		}
		
		if (flashState == FLASH_STATE_START) {
			// Rises from 0 to 0.5 alpha over 0.1 s. Lerp clamps at 0.5, which triggers the 0.3 s
			// fall back to zero.
			flashTexture.alpha = Mathf.Lerp(0, MAX_FLASH_ALPHA, (Time.time - flashStartTime) / FLASH_START_LENGTH);
			if (flashTexture.alpha >= MAX_FLASH_ALPHA) {
				flashState = FLASH_STATE_END;
				flashStartTime = Time.time;
			}			
		} else if (flashState == FLASH_STATE_END) {
			flashTexture.alpha = Mathf.Lerp(MAX_FLASH_ALPHA, 0, (Time.time - flashStartTime) / FLASH_END_LENGTH);	
			if (flashTexture.alpha <= 0) {
				flashState = FLASH_STATE_OFF;
			}
		}
	}
	
	public void SetHealth(float health) {
		// Negative values are ignored, so the bar keeps its last valid level.
		if (health >= 0) {
			this.health = health;
		}
	}
	
	public void FlashHealth() {
		flashStartTime = Time.time;

		flashState = FLASH_STATE_START;
	}
	
	public void Show(bool show, bool fade) {
		if (fade == true) {
			fadeTime = 0f;
		} else if (show == true) {
			fadeTime = timeToFadeIn;
		} else {
			fadeTime = timeToFadeOut;
		}
		
		isVisible = show;
	}
}
