/*
 * Base for a component shown as an entry of a ScrollList. Subclasses supply the entry's count and
 * display object; selecting the entry passes it on to the list's listener object as an
 * OnItemSelected message carrying this item.
 */
using UnityEngine;

public class ListItem : MonoBehaviour {
	
	public virtual void CreateListDisplayObject() {
	}
	
	public virtual GameObject GetListDisplayObject() {
		return null;
	}
	
	public virtual int GetItemCount() {
		return 0;
	}
	
	public virtual void OnItemSelected(ScrollList scrollList) {
		if (scrollList != null && scrollList.scrollListListener != null) {
			scrollList.scrollListListener.SendMessage("OnItemSelected", this);
		}
	}
}
