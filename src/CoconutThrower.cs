/*
 * Each Fire1 press, while the static canThrow is true, plays throwSound and fires a copy of
 * coconutPrefab forward at throwSpeed.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))] 
public class CoconutThrower : MonoBehaviour 
{
	public static bool canThrow = false;
	
	public AudioClip throwSound;
	public Rigidbody coconutPrefab;
	public float throwSpeed = 30;
	
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Input.GetButtonDown("Fire1") && canThrow) 
		{
			audio.PlayOneShot(throwSound, AudioListener.volume);
			Rigidbody clone = Instantiate(coconutPrefab, transform.position, transform.rotation) as Rigidbody;
			clone.name = "coconut";
			clone.velocity = transform.forward * throwSpeed;
			// The clone spawns at the thrower's position, so without this it would collide with
			// the root's collider.
			Physics.IgnoreCollision(transform.root.collider, clone.collider);
		}
	}
}
