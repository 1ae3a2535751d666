/*
 * Runs a coffin sequence once per activation. When the MainCamera-tagged object comes within
 * activateDistance, or ActivateObject is called, a coroutine shakes the coffin a random number of
 * times and then opens it. Opening plays the open clip and sends ActivateObject to every object in
 * activateWhenOpened. The activated flag blocks repeats until DeactivateObject clears it and, if
 * closeWhenDeactivated is set, plays the close clip.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))] 
public class CoffinAnimation : MonoBehaviour { 
	public bool shakeWhenActivated = true;
	public bool openWhenActivated = true;
	public bool closeWhenDeactivated = true;
	public int minShakes = 2;
	public int maxShakes = 4;
	public float shakeDelay = 0.5f;
	
	public GameObject[] activateWhenOpened;
	
	public AudioClip openSound;
	public AudioClip closeSound;
	public AudioClip shakeSound;
	
	public float activateDistance = 10f;
	
	private bool activated = false;
	private GameObject playerObject; 
	
	void Start () {
		playerObject = GameObject.FindGameObjectWithTag("MainCamera");
	}
	
	void Update () {
		// A zero or negative activateDistance turns off proximity triggering, leaving only outside
		// calls to ActivateObject.
		if(playerObject != null && activateDistance > 0 && !activated) {
			float dist = Vector3.Distance(transform.position, playerObject.transform.position);
			if(dist <= activateDistance) {
				ActivateObject();
			}
		}
	}
	
	public void ActivateObject()
	{
		if(!activated)
		{
			activated = true;
			StartCoroutine(ActivateCoffin());
		}
	}
	
	IEnumerator ActivateCoffin() 
	{
		if(shakeWhenActivated)
		{
			// Random.Range on ints excludes its max, so the +1 makes maxShakes reachable: 2 and 4
			// give 2, 3 or 4 shakes.
			int numShakes = Random.Range(minShakes, maxShakes+1);
			for(int i = 0; i < numShakes; i++)
			{
				ShakeCoffin();
				yield return new WaitForSeconds(shakeDelay);
			}
		}
		if(openWhenActivated)
		{
			OpenCoffin();
		}
	}
	
	public void DeactivateObject()
	{
		if(activated)
		{
			activated = false;
			if(closeWhenDeactivated)
			{
				CloseCoffin();
			}
		}
	}
	
	public void OpenCoffin() 
	{
		// Nothing plays unless at least one listed target is active, so an empty array also means
		// the coffin never opens.
		bool anyTargetActive = false;
		foreach(GameObject target in activateWhenOpened)
		{
			if(target.activeInHierarchy)
			{
				anyTargetActive = true;
			}
		}
		
		if(anyTargetActive)
		{
			if(openSound != null)
			{
				audio.PlayOneShot(openSound, AudioListener.volume); 
			}
			
			animation.Play("open");
			
			foreach(GameObject target in activateWhenOpened)
			{
				target.SendMessage("ActivateObject");
			}
		}
	}
		
	public void CloseCoffin() 
	{
		if(closeSound != null)
		{
			audio.PlayOneShot(closeSound, AudioListener.volume); 
		}
		
		animation.Play("close");
	}
	
	public void ShakeCoffin() 
	{
		if(shakeSound != null)
		{
			audio.PlayOneShot(shakeSound, AudioListener.volume); 
		}
		
		animation.Play("vibrate");
	}
}
