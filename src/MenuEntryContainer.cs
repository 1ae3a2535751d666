/*
 * Inspector-facing component holding the same five fields as MenuEntry; Awake builds a MenuEntry
 * from them, and SetMenuEntry replaces that object and copies its values back into the public
 * fields.
 */
using UnityEngine;

public class MenuEntryContainer : MonoBehaviour {
	
	//Copy of MenuEntry Class
	public string id;
	public string title;
	public Texture imageTexture;
	public string description;
	public bool locked;
	MenuEntry menuEntry;
	
	//------------------------
	
	
	void Awake()
	{
		menuEntry = new MenuEntry(id, title, imageTexture, description, locked);
	}

	void Start () {
	
	}
	
	void Update () {
	
	}
	
	//MenuEntry Methods
	
	public MenuEntry GetMenuEntry() {
		return menuEntry;
	}
	
	public void SetMenuEntry(MenuEntry menuEntry) {
		this.menuEntry = menuEntry;
		this.id = menuEntry.id;
		this.title = menuEntry.title;
		this.imageTexture = menuEntry.imageTexture;
		this.description = menuEntry.description;
		this.locked = menuEntry.locked;
	}
}
