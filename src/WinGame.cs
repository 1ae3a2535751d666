/*
 * Runs the end-game sequence as a coroutine: it plays the win clip at this object's position,
 * spawns the win sequence, and after eight seconds spawns a copy of the fader.
 */
using UnityEngine;
using System.Collections;

public class WinGame : MonoBehaviour
{
	public GameObject winSequence;
	public GUITexture fader;
	public AudioClip winClip;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	// When it's the end of the game (100% is reached)
	IEnumerator GameOver()
	{
		// Play music for the end game
		AudioSource.PlayClipAtPoint(winClip, transform.position);
		
		Instantiate(winSequence);
		
		yield return new WaitForSeconds(8);

		Instantiate(fader);
	}
}
