using UnityEngine;

public class CowboyBody : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void WasHit () {
		Debug.Log("Enemy Body Hit");
		transform.parent.gameObject.SendMessage("BodyWasHit");
	}
}
