/*
 * When NGUI sends OnClick, forwards it to clickReceiver as an OnButtonClicked message that carries
 * this button's GameObject, so one receiver can tell buttons apart.
 */
using UnityEngine;

public class ButtonClickSensor : MonoBehaviour {
	public GameObject clickReceiver;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnClick() {
		if(clickReceiver != null) {
			clickReceiver.SendMessage("OnButtonClicked", gameObject);
		}
	}
}
