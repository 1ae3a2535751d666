/*
 * Holds the item list and the active item for the game's inventory. Awake finds the GUI controller
 * and registers itself with the panel; selection, activation and count changes are forwarded to
 * the controller and panel. Open and close events keep an inventory-open flag, with closing
 * delayed so a quick reopen cancels it.
 */
using UnityEngine;
using System.Collections;

public class InventoryController : MonoBehaviour {
	public InventoryItem activeInventoryItem;
	public InventoryItem[] inventoryItems;
	public AudioClip selectionSound;
	public InventoryPanel inventoryPanel;
	
	private GUIController guiController;
	
	private bool inventoryOpen = false;
	private bool inventoryClosing = false;
	
	// Use this for initialization
	void Awake () {
		GameObject gui = GameObject.FindGameObjectWithTag("GUI");
		if (gui != null) {
			guiController = gui.GetComponent<GUIController>();
		}
		
		if (inventoryPanel != null) {
			inventoryPanel.SetInventoryController(this);
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public int GetInventoryCount() {
		int count = 0;
		
		for (int ctr = 0; ctr < inventoryItems.Length; ctr++) {
			InventoryItem inventoryItem = inventoryItems[ctr];
			if (inventoryItem.itemBundleSize > 0) {
				// Integer division counts whole bundles only: 7 items in bundles of 3 count as 2.
				// Items with bundle size 0 or less are skipped.
				float itemMultiple = inventoryItem.itemCount / inventoryItem.itemBundleSize;
				count += (int)itemMultiple;
			}
		}
		
		return count;
	}
	
	public bool HasCriticalAttack() {
		for (int ctr = 0; ctr < inventoryItems.Length; ctr++) {
			InventoryItem inventoryItem = inventoryItems[ctr];
			if (inventoryItem.criticalAttack == true && inventoryItem.itemCount > 0) {
				return true;
			}
		}
		
		return false;
	}
	
	public void SelectItem(InventoryItem itemToSelect) {
		for (int ctr = 0; ctr < inventoryItems.Length; ctr++) {
			InventoryItem inventoryItem = inventoryItems[ctr];
			// Matched by id, so the stored entry is selected rather than the passed instance. If
			// ids repeat, every match is selected and the last one stays active.
			if (inventoryItem.itemId.Equals(itemToSelect.itemId) == true) {
				OnItemSelected(inventoryItem);
			}
		}
	}
	
	public void OnItemSelected(ListItem selectedItem) {
		// Nothing happens without a GUI controller, including the sound, the active item and the
		// panel hiding.
		if (guiController != null && selectedItem != null && selectedItem is InventoryItem) {
			if (selectionSound != null) {
				guiController.PlaySound(selectionSound);
			}
			
			SetActiveInventoryItem((InventoryItem)selectedItem);
			
			if (inventoryPanel != null) {
				inventoryPanel.hideScreen();
			}
		}
	}
	
	public void SetActiveInventoryItem(InventoryItem inventoryItem) {
		activeInventoryItem = inventoryItem;
		
		if (guiController != null) {
			guiController.SetItemButton(activeInventoryItem);
		}
	}
	
	public void OnInventoryOpen() {
		inventoryOpen = true;
		inventoryClosing = false;
	}
	
	public void OnInventoryClose() {
		// The open flag stays true for another 0.5 s after closing.
		StartCoroutine(CloseInventoryDelayed(0.5f));
	}
	
	public bool IsInventoryOpen() {
		return inventoryOpen;
	}
	
	public void UpdateItems() {
		if (inventoryPanel != null) {
			inventoryPanel.UpdateItems();
		}
	}
	
	public void AddInventoryItem(InventoryItem itemToAdd, int itemCount) {
		bool itemAdded = false;
		
		for (int ctr = 0; ctr < inventoryItems.Length; ctr++) {
			InventoryItem inventoryItem = inventoryItems[ctr];
			// Adds only to the first entry with a matching id; an item that isn't in the list is
			// ignored and nothing is refreshed.
			if (inventoryItem.itemId.Equals(itemToAdd.itemId) == true) {
				inventoryItem.itemCount += itemCount;
				itemAdded = true;
				break;
			}
		}
		
		if (itemAdded == true) {
			UpdateItems();
			if (guiController != null) {
				guiController.UpdateActiveItemCount();
			}
		}		
	}
	
	private IEnumerator CloseInventoryDelayed(float delay) {
		inventoryClosing = true;
		yield return new WaitForSeconds(delay);
		
		// An OnInventoryOpen call during the delay clears this flag and cancels the pending close.
		if (inventoryClosing == true) {
			inventoryOpen = false;
			inventoryClosing = false;
		}
	}
}
