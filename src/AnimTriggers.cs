/*
 * Sets the animator's JumpDown bool while this trigger overlaps a GameObject named JumpTrigger,
 * and clears it again on exit.
 */
using UnityEngine;

public class AnimTriggers : MonoBehaviour {
	private Animator animator;
	
	void Start () {
		animator = GetComponent<Animator>();
	}
	
	void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.name == "JumpTrigger")
		{
			animator.SetBool("JumpDown",true);	
		}
	}
	
	void OnTriggerExit(Collider col)
	{
		if(col.gameObject.name == "JumpTrigger")
		{
			animator.SetBool("JumpDown",false);
		}
	}
}
