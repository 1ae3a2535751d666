using UnityEngine;

public class CowboyHead : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void WasHit () {
		Debug.Log("Enemy Head Hit");
		transform.parent.gameObject.SendMessage("HeadWasHit");
	}
}
