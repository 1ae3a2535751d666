/*
 * Plain holder for one hint's content and its shown flag; the constructors never set that flag, so
 * it starts false.
 */
using UnityEngine;

public class HintDialogData {
	public string id;
	public string hintText;
	public string hintText2;
	public Texture imageTexture1;
	public Texture imageTexture2;
	public bool hintShown;
	
	public HintDialogData() {
	}
	
	public HintDialogData(string id, string hintText, string hintText2, Texture imageTexture1, Texture imageTexture2 ) {
		this.id = id;
		this.hintText = hintText;
		this.hintText2 = hintText2;
		this.imageTexture1 = imageTexture1;
		this.imageTexture2 = imageTexture2;
	}
}
