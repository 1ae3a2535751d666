/*
 * Keeps this object at its own height while copying cloudTarget's x and z, at start and every
 * frame, so it tracks the target horizontally; nothing moves while cloudTarget is null.
 */
using UnityEngine;

public class CloudController : MonoBehaviour 
{
	public GameObject cloudTarget = null;
	
	// Use this for initialization
	void Start () 
	{
		if(cloudTarget != null)
		{
			gameObject.transform.position = new Vector3(cloudTarget.transform.position.x, gameObject.transform.position.y, cloudTarget.transform.position.z);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(cloudTarget != null)
		{
			gameObject.transform.position = new Vector3(cloudTarget.transform.position.x, gameObject.transform.position.y, cloudTarget.transform.position.z);
		}
	}
}
