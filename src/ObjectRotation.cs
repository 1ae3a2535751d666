/*
 * Spins the object about its local axes at the set degrees-per-second rates each frame.
 */
using UnityEngine;

public class ObjectRotation : MonoBehaviour {

	public float xRotationRate;
	public float yRotationRate;
	public float zRotationRate;
	
	void Start () {
	
	}
	
	void Update () {
		transform.Rotate(xRotationRate*Time.deltaTime, yRotationRate*Time.deltaTime, zRotationRate*Time.deltaTime);
	}
}
