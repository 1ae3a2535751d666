/*
 * Keeps this object over the player in x and z every frame while holding its own height, so the
 * background moves with the player.
 */
using UnityEngine;

public class Background : MonoBehaviour {

	public Transform playerPosition;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(playerPosition != null)
		{	
			// The position is written only when x or z differ.
			if(transform.position.x != playerPosition.transform.position.x || transform.position.z != playerPosition.transform.position.z)
			{
				transform.position = new Vector3(playerPosition.transform.position.x, transform.position.y,playerPosition.transform.position.z);
			}
		}
		
	}
}
