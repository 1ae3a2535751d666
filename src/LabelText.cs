/*
 * Writes text to a UILabel: the one assigned, or else the UILabel on this object, looked up on
 * first use so that it also works before this object has ever been active.
 */
using UnityEngine;

public class LabelText : MonoBehaviour {
	public UILabel label;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetText(string text) {
		if (label == null) {
			label = GetComponent<UILabel>();
		}
		
		if (label != null) {
			label.text = text;
		}
	}
}
