/*
 * Runs scene transitions by scheduling fader panel animations, coffin open and close animations,
 * two text labels with shadows, a loading label, a background music fade and a wanted poster
 * reveal. Most public calls that take a delay start a coroutine that waits and then calls the
 * matching immediate method. TransitionOut and TransitionToWantedPoster therefore set off several
 * timers at once, and these run side by side. Update fades the text after StartTextFade raises
 * fadeText; textAlpha and textFadeTime carry the fade state between frames. Every scene reference
 * is optional and is null-checked before use.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class ScreenTransitionController : MonoBehaviour
{
	private const float FADE_IN_OUT_DELAY = 2f;
	private const float TEXT_FADE_DELAY = 2f;
	public GameObject faderPanel;
	public UILabel label1;
	public UILabel label1Shadow;
	public UILabel label2;
	public UILabel label2Shadow;
	public UILabel loadingLabel;
	public GameObject coffin;
	public AudioClip coffinCloseSound;
	public GameObject backgroundMusic;
	public GameObject wantedPosterObject;
	
	private WantedPoster wantedPoster;
	private FadeAudio backgroundMusicFader;

	private bool fadeText = false;
	
	private float textAlpha;
	private float textFadeTime;
	private float textTimeToFade = TEXT_FADE_DELAY;
	
	void Awake()
	{
		if (wantedPosterObject != null)
		{
			wantedPoster = wantedPosterObject.GetComponent<WantedPoster>();
		}
	}

	// Use this for initialization
	void Start ()
	{
		if (backgroundMusic != null)
		{
			backgroundMusicFader = backgroundMusic.GetComponent<FadeAudio>();
		}
		ShowLoadingText(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The fade runs only while the text is still visible; SetText resets alpha to 1 first, so
		// a new fade always has something to fade.
		if (fadeText && textAlpha > 0f)
		{
			// With textTimeToFade at 2, t grows by deltaTime/2 each frame, so alpha goes from 1 to
			// 0 in about 2 seconds (at 60 fps about 0.0083 per frame); Lerp clamps t at 1, so
			// alpha lands on exactly 0 and the equality check below can end the fade.
			textFadeTime += Time.deltaTime / textTimeToFade;
			textAlpha = Mathf.Lerp(1f, 0f, textFadeTime);
			SetTextAlpha(textAlpha);
			
			if (textAlpha == 0f)
			{
				fadeText = false;
			}
		}
	}
	
	private void SetTextAlpha(float newTextAlpha)
	{
		textAlpha = newTextAlpha;
		if (label1 != null)
		{
			label1.alpha = newTextAlpha;
		}
		if (label1Shadow != null)
		{
			label1Shadow.alpha = newTextAlpha;
		}
		if (label2 != null)
		{
			label2.alpha = newTextAlpha;
		}
		if (label2Shadow != null)
		{
			label2Shadow.alpha = newTextAlpha;
		}
	}
	
	private void SetText(string text1, string text2)
	{
		// Hides the loading label so it never shows on top of new text.
		ShowLoadingText(false);
		if (label1 != null)
		{
			label1.text = text1;
		}
		if (label1Shadow != null)
		{
			label1Shadow.text = text1;
		}
		if (label2 != null)
		{
			label2.text = text2;
		}
		if (label2Shadow != null)
		{
			label2Shadow.text = text2;
		}
		SetTextAlpha(1f);
	}
	
	public void TransitionOut()
	{
		// Timeline: the fader fades out after 0.5 s and the loading label appears 2 s after that
		// (about 2.5 s); the coffin starts closing at once at 0.3 speed; the music fades over 2 s.
		FadeOutLoading(0.5f);
		CloseCoffin(0.3f);
		FadeOutMusic(FADE_IN_OUT_DELAY);
	}
	
	public void TransitionToWantedPoster()
	{
		// Timeline: the screen fades out at 0.5 s and back in at 2.5 s (0.5 + TEXT_FADE_DELAY);
		// the poster replaces the coffin at 2.5 s; the music fades over 3 s.
		FadeOutAndIn(0.5f);
		CloseCoffin(0.3f);
		ShowWantedPoster(2.5f);
		FadeOutMusic(3f);
	}
	
	public void FadeOutMusic(float fadeTime)
	{
		if (backgroundMusicFader != null)
		{
			backgroundMusicFader.FadeOut(fadeTime);
		}
	}
	
	public void FadeOut(float delay)
	{
		StartCoroutine(fadeOutDelayed(delay));
	}
	
	private IEnumerator fadeOutDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		FadeOut();
	}
	
	public void FadeOutLoading(float delay)
	{
		StartCoroutine(fadeOutLoadingDelayed(delay));
	}
	
	private IEnumerator fadeOutLoadingDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		FadeOutLoading();
	}
	
	public void FadeOutLoading()
	{
		// The loading label shows FADE_IN_OUT_DELAY seconds after the fade-out starts, once the
		// panel has covered the screen.
		ShowLoadingText(true, FADE_IN_OUT_DELAY);
		FadeOut();
	}
	
	public void ShowLoadingText(bool show, float delay)
	{
		StartCoroutine(ShowLoadingTextDelayed(show, delay));
	}
	
	private IEnumerator ShowLoadingTextDelayed(bool show, float delay)
	{
		yield return new WaitForSeconds(delay);
		ShowLoadingText(show);
	}
	
	public void ShowLoadingText(bool show)
	{
		if (loadingLabel != null)
		{
			loadingLabel.gameObject.SetActive(show);
		}
	}
	
	public void TransitionIn()
	{	
		OpenCoffin(1f);
		// Empty strings still overwrite the labels and reset their alpha, which clears any earlier
		// text.
		FadeIn(string.Empty, string.Empty);
	}
	
	public void FadeOut()
	{
		if (faderPanel != null)
		{
			// Uses the legacy Animation component, so the panel needs clips named "fadeOut" and
			// "fadeIn".
			faderPanel.animation.Play("fadeOut");
		}
	}
	
	public void FadeIn(float delay)
	{
		FadeIn(string.Empty, string.Empty, delay);
	}
	
	public void FadeIn(string text1, string text2, float delay)
	{
		StartCoroutine(fadeInDelayed(text1, text2, delay));
	}
	
	public void FadeIn(string text1, string text2)
	{
		SetText(text1, text2);
		StartTextFade();
		FadeIn();
	}
	
	public void FadeIn()
	{
		if (faderPanel != null)
		{
			faderPanel.animation.Play("fadeIn");
		}
	}
	
	private void StartTextFade()
	{
		fadeText = true;
		textFadeTime = 0f;
	}

	private IEnumerator fadeInDelayed(string text1, string text2, float delay)
	{
		// The text appears at full alpha at once; the text fade and the panel fade-in wait for the
		// delay.
		SetText(text1, text2);
		yield return new WaitForSeconds(delay);
		StartTextFade();
		FadeIn();
	}
	
	public void FadeOutAndIn(float fadeOutDelay)
	{
		FadeOutAndIn(string.Empty, string.Empty, fadeOutDelay);
	}
	
	public void FadeOutAndIn(string text1, string text2, float fadeOutDelay)
	{
		StartCoroutine(FadeOutAndInWithDelay(text1, text2, fadeOutDelay)); 
	}
	
	private IEnumerator FadeOutAndInWithDelay(string text1, string text2, float fadeOutDelay)
	{
		FadeOut(fadeOutDelay);
		// FadeOut starts its own timer, so both waits count from the same moment and the fade-in
		// begins TEXT_FADE_DELAY after the fade-out. Non-empty text1 adds half that again: a 0.5 s
		// delay with text gives a fade-in at 3.5 s.
		yield return new WaitForSeconds(fadeOutDelay + TEXT_FADE_DELAY);
		if (text1 != null && text1.Length > 0)
		{
			yield return new WaitForSeconds(TEXT_FADE_DELAY / 2);
		}
		FadeIn(text1, text2);
	}
	
	public void OpenCoffin(float speed)
	{
		if (coffin != null)
		{
			// Speed scales clip playback: 0.3 plays at under a third of normal speed, and 1 plays
			// at normal speed.
			coffin.animation["open"].speed = speed;
			coffin.animation.Play("open");
		}
	}
	
	public void CloseCoffin(float speed)
	{
		if (coffin != null)
		{
			coffin.animation["close"].speed = speed;
			coffin.animation.Play("close");
			// The close sound is scheduled only when a coffin exists.
			StartCoroutine(playCoffinCloseSound());
		}
	}
		
	private IEnumerator playCoffinCloseSound()
	{
		if (coffinCloseSound != null)
		{
			yield return new WaitForSeconds(0.5f); // Delay 0.5 seconds to let the coffin lid fall on the skeleton
			// Plays through the AudioSource that RequireComponent guarantees, scaled by the global
			// listener volume.
			audio.PlayOneShot(coffinCloseSound, AudioListener.volume);
		}
	}
	
	public void ShowWantedPoster(float delay)
	{
		StartCoroutine(ShowWantedPosterDelayed(delay));
	}
	
	private IEnumerator ShowWantedPosterDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		// The coffin is hidden only when a poster is there to replace it.
		if (wantedPoster != null)
		{
			if (coffin != null)
			{
				coffin.SetActive(false);
			}
			wantedPoster.Show();
		}
	}
	
	private IEnumerator stopMusicDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		if (backgroundMusic != null)
		{
			audio.Stop();
		}
	}
}
