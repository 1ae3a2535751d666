/*
 * Once the static targets count reaches exactly 3, resets it, plays winSound and swaps the child
 * powerCell for a cellPrefab copy one local unit along -x; haveWon stops a repeat.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))] 
public class CoconutWin : MonoBehaviour 
{
	public static int targets = 0;
	public static bool haveWon = false;
	
	public AudioClip winSound;
	public GameObject cellPrefab;
	
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (targets == 3 && !haveWon) 
		{
			targets = 0;
			audio.PlayOneShot(winSound, AudioListener.volume);
			GameObject target = transform.Find("powerCell").gameObject;
			target.transform.Translate(-1f, 0f, 0f);
	     	Instantiate(cellPrefab, target.transform.position, transform.rotation);
	     	Destroy(target);
			
			haveWon = true;
		}
	}
}
