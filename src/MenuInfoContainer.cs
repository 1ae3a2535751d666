/*
 * Builds a MenuInfo from inspector values in Start, adding the MenuEntry of each assigned
 * container and logging slots that are null or hold no entry; GetMenuInfo returns null until Start
 * has run.
 */
using UnityEngine;

public class MenuInfoContainer : MonoBehaviour {
	
	//Copy of MenuInfo Class
	public string id;
	public string title;
	public MenuEntryContainer[] menuEntries;
	MenuInfo menuInfo;
	//------------------------

	void Start () {
		menuInfo = new MenuInfo(id, title);
		
		if (menuEntries!=null) {
			// Add each menu Entry
			foreach (MenuEntryContainer menuEntryContainer in menuEntries) {
				if (menuEntryContainer!=null && menuEntryContainer.GetMenuEntry()!=null) {
					menuInfo.AddMenuEntry(menuEntryContainer);
				} else {
					Debug.Log("Add Null Menu Entry");
				}
			}
		}
	}
	
	void Update () {
	
	}
	
	
	//MenuInfo Methods
	public MenuInfo GetMenuInfo() {
		return menuInfo;
	}
}
