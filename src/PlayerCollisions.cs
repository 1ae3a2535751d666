using UnityEngine;

public class PlayerCollisions : MonoBehaviour {
	GameObject currentDoor;

	public PlayerCollisions () {
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		//Nav doors
		RaycastHit hit;
		if (Physics.Raycast(transform.position, transform.forward, out hit, 3)){
			if (hit.collider.gameObject.tag == "playerDoor") {
				currentDoor = hit.collider.gameObject;
				currentDoor.SendMessage( "DoorCheck" );
			}
		}
	}
}
