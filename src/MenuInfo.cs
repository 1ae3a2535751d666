using UnityEngine;
using System.Collections.Generic;

/**
 * MenuInfo is a helper class to keep track of the menu hierarchy
 * The menu uses a tree structure with each node being a MenuInfo object and each leaf being a MenuEntry object
 **/
public class MenuInfo
{
	public string id;
	public string title;
	
	List<MenuEntry> menuEntries = new List<MenuEntry>();
	
	public MenuInfo()
	{
	}
	
	public MenuInfo(string id, string title)
	{
		this.id = id;
		this.title = title;
	}
	
	public List<MenuEntry> GetMenuEntries() {
		return menuEntries;
	}
	
	public void AddMenuEntry(MenuEntry menuEntry) {
		menuEntries.Add(menuEntry);
	}
	
	public void AddMenuEntry(MenuEntryContainer menuEntryContainer) {
		MenuEntry menuEntry = menuEntryContainer.GetMenuEntry();
		if (menuEntry!=null)
			menuEntries.Add(menuEntry);
	}
}
