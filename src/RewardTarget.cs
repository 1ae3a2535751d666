using UnityEngine;

/**
	When attached to something with a collider, will receive a call to "Hit()" when it
	is hit by a projectile.
 */
public class RewardTarget : MonoBehaviour
{	
	public GameObject targetObject;		// the target object to call Hit on.
	                      
	private TargetObject targetObjectScript; // reference to the target object script.
	
	/**
		Gets the reference to the target object script.	
	 */
	void Start()
	{
		if (targetObject != null)
		{
			targetObjectScript = targetObject.GetComponent<TargetObject>();
		}
	}
	
	/**
		Need it to do that update thing...
	 */
	void Update()
	{
	    
	}
		
	/**
		Call this method to trigger "Hit" on the target object.	
	 */
	public void Hit()
	{
		if (targetObjectScript != null)
		{
			targetObjectScript.Hit();
		}
	}
}
