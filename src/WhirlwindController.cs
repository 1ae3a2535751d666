/*
 * Plays the whirlwind clip once at the listener's volume when the object starts, and plays nothing
 * if no clip is assigned.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class WhirlwindController : MonoBehaviour
{
	public AudioClip whirlwindSound;
	
	// Use this for initialization
	void Start () 
	{
		playWhirlwindSound();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void playWhirlwindSound()
	{
		
		if (whirlwindSound != null)
		{
			audio.PlayOneShot(whirlwindSound, AudioListener.volume);
		}
	}
}
