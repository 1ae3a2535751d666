/*
 * Links a list row to a ListItem component on another object. It shows that item's count in a
 * label and passes selections on to it. The count is set in Awake and refreshed when
 * ScrollList.UpdateList calls UpdateListItem.
 */
using UnityEngine;

public class ScrollListItem : MonoBehaviour
{
	public GameObject listItemObject;
	public UILabel itemCountLabel;
	
	private ListItem listItem;
	
	// Use this for initialization
	void Awake ()
	{
		if (listItemObject != null)
		{
			listItem = listItemObject.GetComponent<ListItem>();
			if (listItem != null && itemCountLabel != null)
			{
				itemCountLabel.text = listItem.GetItemCount().ToString();
			}
		}
	}
	
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void OnItemSelected(ScrollList scrollList)
	{
		if (listItem != null)
		{
			// Does nothing when listItemObject had no ListItem component.
			listItem.OnItemSelected(scrollList);
		}
	}
	
	public void UpdateListItem()
	{
		if (listItem != null && itemCountLabel != null)
		{
			itemCountLabel.text = listItem.GetItemCount().ToString();
		}
	}
}
