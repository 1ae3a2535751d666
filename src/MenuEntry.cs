// Menu items can either be group items or individual items like a Level info
// Group items would be like Global Challenges with a group id for each date, Multiplayer or a particular challenge
// Levels are type Level
public class MenuEntry
{
	public string id;
	public string title;
	public UnityEngine.Texture imageTexture;
	public string description;
	public bool locked;
	
	public MenuEntry() {
	}

	public MenuEntry(string id, string title, UnityEngine.Texture imageTexture) {	
		this.id = id;
		this.title = title;
		this.imageTexture = imageTexture;
		this.description = string.Empty;
		this.locked = false;
	}
	
	public MenuEntry(string id, string title, UnityEngine.Texture imageTexture, bool locked) {	
		this.id = id;
		this.title = title;
		this.imageTexture = imageTexture;
		this.description = string.Empty;
		this.locked = locked;
	}
		
	public MenuEntry(string id, string title, UnityEngine.Texture imageTexture, string description) {	
		this.id = id;
		this.title = title;
		this.imageTexture = imageTexture;
		this.description = description;
		this.locked = false;
	}
		
	public MenuEntry(string id, string title, UnityEngine.Texture imageTexture, string description, bool locked) {	
		this.id = id;
		this.title = title;
		this.imageTexture = imageTexture;
		this.description = description;
		this.locked = locked;
	}
}
