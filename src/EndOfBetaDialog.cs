/*
 * The dialog the reward screen shows after the last level part instead of starting another one.
 * Show turns on its root object; its buttons are handled by whichever receiver they are wired to.
 */
using UnityEngine;

public class EndOfBetaDialog : MonoBehaviour {
	public GameObject endOfBetaDialogRoot;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Show() {
		if (endOfBetaDialogRoot != null) {
			endOfBetaDialogRoot.SetActive(true);
		}
	}
}
