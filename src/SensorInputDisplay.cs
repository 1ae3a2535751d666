using UnityEngine;

public class SensorInputDisplay : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	private void ShowSensorInfo(string message)
	{
		guiText.text = message;
	}
}
