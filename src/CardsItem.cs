using UnityEngine;

public class CardsItem : InventoryItem {
	
	public string faceValue;
	public string suit;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public override ActiveItem ActivateItem(GUIController guiController) {
		base.ActivateItem(guiController);
		
		if (guiController != null) {
			guiController.ThrowPlayerCard(this);
		}
		
		return null;
	}
}
