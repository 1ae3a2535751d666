/*
 * The inventory screen over the inventory's ScrollList. showScreen, called by the inventory button,
 * turns the screen root on, refreshes the item counts and tells the controller the inventory is
 * open; hideScreen, also called by the controller once an item is chosen, turns it off and tells
 * the controller it closed. The controller's object becomes the list's listener unless one is set.
 */
using UnityEngine;

public class InventoryPanel : MonoBehaviour {
	public GameObject screenRoot;
	public ScrollList scrollList;
	
	private InventoryController inventoryController;
	private bool screenVisible = false;
	
	// Use this for initialization
	void Start () {
		// Skipped when the screen was shown before this ran, e.g. when this sits on the root itself.
		if (screenRoot != null && screenVisible == false) {
			screenRoot.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetInventoryController(InventoryController inventoryController) {
		this.inventoryController = inventoryController;
		
		if (scrollList != null && scrollList.scrollListListener == null && inventoryController != null) {
			scrollList.scrollListListener = inventoryController.gameObject;
		}
	}
	
	public void showScreen() {
		if (screenVisible == false) {
			screenVisible = true;
			if (screenRoot != null) {
				screenRoot.SetActive(true);
			}
			
			UpdateItems();
			
			if (inventoryController != null) {
				inventoryController.OnInventoryOpen();
			}
		}
	}
	
	public void hideScreen() {
		if (screenVisible == true) {
			screenVisible = false;
			if (screenRoot != null) {
				screenRoot.SetActive(false);
			}
			
			if (inventoryController != null) {
				inventoryController.OnInventoryClose();
			}
		}
	}
	
	public void UpdateItems() {
		if (scrollList != null) {
			scrollList.UpdateList();
		}
	}
}
