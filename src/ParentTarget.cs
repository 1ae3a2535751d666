using UnityEngine;

public class ParentTarget : MonoBehaviour {
	public ParentTarget () {
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}


	public void Hit() {
		Debug.Log("Parent Target Hit");
		if (transform.parent != null) {
			transform.parent.SendMessage("Hit");		
		}
	}
}
