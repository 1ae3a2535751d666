/*
 * A ListItem subclass for an inventory entry. It holds a count, the button and prefabs to create,
 * and an activation sound. ActivateItem uses one unit, plays the sound and spawns the active item
 * from the prefab. The item's button is created once and reused on later calls.
 */
using UnityEngine;

public class InventoryItem : ListItem {
	public string itemName;
	public string itemId;
	public int itemCount = 1;
	public int itemBundleSize = 1; // used to convert the inventory item count into a 'count' that the player understands;
	
	public GameObject listDisplayObject;
	public GameObject itemButtonPrefab;	
	public GameObject activeItemPrefab;
	public AudioClip activationSound;
	public bool criticalAttack = false;
	
	private GameObject itemButtonObject;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	// Override
	public override void CreateListDisplayObject() {
	}
	
	// Override
	public override GameObject GetListDisplayObject() {
		return listDisplayObject;
	}
	
	public override void OnItemSelected(ScrollList scrollList) {
		base.OnItemSelected(scrollList);
	}
	
	public ActiveItem CreateActiveItem(GUIController guiController) {
		if (activeItemPrefab != null) {
			GameObject newActiveItem = (GameObject)Instantiate(activeItemPrefab);
			ActiveItem activeItem = newActiveItem.GetComponent<ActiveItem>();
			
			if (activeItem != null) {
				activeItem.ActivateItem(guiController);
			}
			
			// Null when the spawned prefab has no ActiveItem component.
			return activeItem;
		}
		
		return null;
	}
	
	public virtual ActiveItem ActivateItem(GUIController guiController) {
		// Doesn't go below zero, but the sound and the spawn happen even when the count is already
		// zero.
		if (itemCount > 0) {
			itemCount -= 1;
		}
		
		PlayActivationSound(guiController);
		
		return CreateActiveItem(guiController);
	}
	
	public virtual void DeactivateItem(GUIController guiController) {
	}
	
	public void PlayActivationSound(GUIController guiController) {
		if (guiController != null && activationSound != null) {
			guiController.PlaySound(activationSound);
		}
	}
	
	public GameObject GetItemButton(Vector3 position, Quaternion rotation) {
		// Created on the first call only; later calls move, turn and reactivate the same object.
		if (itemButtonObject == null) {
			itemButtonObject = (GameObject)Instantiate(itemButtonPrefab, position, rotation);
		} else {
			itemButtonObject.transform.position = position;
			itemButtonObject.transform.rotation = rotation;			
			itemButtonObject.SetActive(true);
		}
		
		return itemButtonObject;
	}
	
	public override int GetItemCount() {
		return itemCount;
	}
	
	public void SetItemCount(int itemCount) {
		this.itemCount = itemCount;
	}
	
	public void AddToItemCount(int amountToAdd) {
		itemCount += amountToAdd;
	}
	
	public void DecrementItemCount() {
		// Has no lower bound, unlike ActivateItem.
		itemCount -= 1;
	}
}
