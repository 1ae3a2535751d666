/*
 * Wraps one hint's text and images as a HintDialogData built in Awake from the Inspector fields.
 * Replacing that data copies its values back into those fields, and the shown flag lives on the
 * data object, so any holder of the same object sees it change.
 */
using UnityEngine;

public class HintDialog : MonoBehaviour {
	public string id;
	public string hintText;
	public string hintText2;
	public Texture imageTexture1;
	public Texture imageTexture2;
	
	private HintDialogData dialogData;
	
	// Use this for initialization
	void Awake () {
		dialogData = new HintDialogData(id, hintText, hintText2, imageTexture1, imageTexture2);
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public HintDialogData GetDialogData() {
		return dialogData;
	}
	
	public void SetDialogData(HintDialogData dialogData) {
		this.dialogData = dialogData;
		id = dialogData.id;
		hintText = dialogData.hintText;
		hintText2 = dialogData.hintText2;
		imageTexture1 = dialogData.imageTexture1;
		imageTexture2 = dialogData.imageTexture2;
	}
	
	public void SetHintShown(bool hintShown) {
		if (dialogData != null) {
			dialogData.hintShown = hintShown;	
		}
	}
	
	/// <summary>
	/// Reports false when there is no data object, the same as a hint not yet shown.
	/// </summary>
	public bool WasHintShown() {
		if (dialogData != null) {
			return dialogData.hintShown;	
		}
		
		return false;
	}
}
