/*
 * Moves the object in its local x-y plane from the Horizontal and Vertical axes, scaled by frame
 * time. On each Fire1 release it launches a bullet copy forward with a force of power.
 */
using UnityEngine;

public class Shooter : MonoBehaviour
{
	public Rigidbody bullet;
	public float power = 1500;
	public float moveSpeed = 2;

	void Update () 
	{
		float x = Input.GetAxis("Horizontal") * Time.deltaTime * moveSpeed;
		float y = Input.GetAxis("Vertical") * Time.deltaTime * moveSpeed;

		transform.Translate( x, y, 0 );
		
		if (Input.GetButtonUp("Fire1"))
		{
			Rigidbody shot = Instantiate(bullet, transform.position, transform.rotation) as Rigidbody;
			Vector3 direction = transform.TransformDirection(Vector3.forward);
			shot.AddForce(direction * power);
		}
	}
}
