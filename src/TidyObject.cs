/*
 * Destroys its GameObject removeTime seconds after it starts, three by default.
 */
using UnityEngine;

public class TidyObject : MonoBehaviour {

	public float removeTime = 3.0f;

	void Start () {
		Destroy(gameObject,removeTime);	
	}

}
