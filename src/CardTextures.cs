using UnityEngine;

public class CardTextures : MonoBehaviour {
	
	public Texture2D cardBack;
	public Texture2D cardPaper;
	public Texture2D cardSymbol;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
