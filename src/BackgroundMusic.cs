/*
 * Plays one of two assigned clips on the required AudioSource, with the volume always set to
 * musicVolume times a per-clip cap. Each Play or Set method stores its cap before it hands the
 * clip to SetClip, so the volume is worked out with the right cap. A delayed play waits in a
 * coroutine and then calls the normal PlayClip. Fades also run as coroutines. The `playing` flag
 * is set by PlayClip and cleared by a fade-out, which lets a new play halt a fade-out that is
 * still running.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class BackgroundMusic : MonoBehaviour {
	private const float MAX_BACKGROUND_MUSIC_VOLUME = 0.45f;
	private const float MAX_REWARD_MUSIC_VOLUME = 0.56f;
	public AudioClip levelBackgroundMusic;
	public AudioClip rewardBackgroundMusic;

	AudioSource audioSource;
	bool playing;

	/// <summary>
	/// Cap for the current clip, either 0.45 or 0.56. With musicVolume 0.8 the level track plays at
	/// 0.8 * 0.45 = 0.36.
	/// </summary>
	float maxVolume = MAX_BACKGROUND_MUSIC_VOLUME;
	float musicVolume = 0.8f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void PlayLevelBackgroundMusic() {
		maxVolume = MAX_BACKGROUND_MUSIC_VOLUME;
		PlayClip(levelBackgroundMusic);
	}

	public void PlayRewardBackgroundMusic() {
		maxVolume = MAX_REWARD_MUSIC_VOLUME;
		PlayClip(rewardBackgroundMusic);
	}

	public void PlayLevelBackgroundMusic(float delay) {
		maxVolume = MAX_BACKGROUND_MUSIC_VOLUME;
		PlayClip(levelBackgroundMusic, delay);
	}

	public void PlayRewardBackgroundMusic(float delay) {
		maxVolume = MAX_REWARD_MUSIC_VOLUME;
		PlayClip(rewardBackgroundMusic, delay);
	}

	public void SetLevelBackgroundMusic() {
		maxVolume = MAX_BACKGROUND_MUSIC_VOLUME;
		SetClip(levelBackgroundMusic);
	}

	public void SetRewardBackgroundMusic() {
		maxVolume = MAX_REWARD_MUSIC_VOLUME;
		SetClip(rewardBackgroundMusic);
	}

	/// <summary>
	/// Only stores the value, so it takes effect at the next SetClip or SetVolume call; SetVolume
	/// applies it at once.
	/// </summary>
	public void SetMusicVolume(float volume) {
		musicVolume = volume;
	}

	public void SetVolume(float volume) {
		musicVolume = volume;
		audio.volume = musicVolume * maxVolume;
	}

	public void Stop() {
		audio.Stop();
	}

	public void SetClip (AudioClip audioClip) {
		audio.clip = audioClip;
		audio.volume = musicVolume * maxVolume;
	}

	public void PlayClip (AudioClip audioClip) {
		playing = true;
		SetClip(audioClip);
		audio.Play();
	}

	public void PlayClip (AudioClip audioClip, float delay) {
		StartCoroutine(PlayClipDelayed(audioClip, delay));
	}

	IEnumerator PlayClipDelayed(AudioClip audioClip, float delay) {
		float clipMaxVolume = maxVolume;
		yield return new WaitForSeconds(delay);
		maxVolume = clipMaxVolume;
		PlayClip(audioClip);
	}

	/// <summary>
	/// Starts the current clip from silence, so the fade-in always begins at zero.
	/// </summary>
	public void PlayFadeIn (float fadeTime) {
		audio.volume = 0;
		audio.Play();
		FadeIn(fadeTime);
	}

	public void FadeIn (float fadeTime) {
		StartCoroutine(FadeAudioIn(fadeTime));
	}

	/// <summary>
	/// A source that is already silent gets no fade coroutine.
	/// </summary>
	public void FadeOut (float fadeTime) {
		if(audio.volume > 0) {
			StartCoroutine(FadeAudioOut(fadeTime));
		}
	}

	//Sound Fade
	IEnumerator FadeAudioIn(float fadeTime) {
		float lerpIndex = 0;
		float targetVolume = musicVolume * maxVolume;
		float step = targetVolume / fadeTime;
		
		// Each pass raises lerpIndex by step per second, and the loop ends once it passes the
		// target volume, so the fade takes about fadeTime seconds.
		while(lerpIndex < targetVolume) {
			lerpIndex += step * Time.deltaTime;
			audio.volume = Mathf.Lerp(0, targetVolume, lerpIndex / targetVolume);
			
			yield return null;
		}		
	}

	IEnumerator FadeAudioOut(float fadeTime) {
		float lerpIndex = 0;
		float step = 1 / fadeTime;
		float initialVolume = audio.volume;
		// PlayClip sets this flag back to true, which ends this loop on its next pass and stops
		// the fade from lowering a newly started clip.
		playing = false;

		while(lerpIndex <= 1 && !playing) {
			lerpIndex += step * Time.deltaTime;
			if(!playing) {
				audio.volume = Mathf.Lerp(initialVolume , 0, lerpIndex);
			}

			yield return null;
		}		
	}
}
