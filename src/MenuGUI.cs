/*
 * Draws a column of immediate-mode buttons that each load a named scene. Start converts the
 * normalized menu area, button height and spacing into pixels once, using the screen size at that
 * moment. OnGUI then draws the buttons inside that pixel area every GUI pass while showButtons is
 * true. A click calls the matching handler, which loads its scene only if the scene name is not
 * null.
 */
using UnityEngine;

public class MenuGUI : MonoBehaviour {
	// Skin, set this in the inspector
	public GUISkin menuSkin;
	
	// Normalized Area button gui should take up
	public Rect menuArea;
	public float buttonHeight;
	public float buttonSpacing;
	
	// Menu Levels
	public string targetPractice;
	public string singlePlayerLevel1;
	public string singlePlayerLevel2;
	public string bossLevel;
	public string multiplayerLevel;
	
	// Non normalized size
	private Rect targetPracticeButton;
	private Rect singlePlayerButton1;
	private Rect singlePlayerButton2;
	private Rect bossLevelButton;
	private Rect multiplayerButton;
	public bool showButtons = true;
	private Rect menuAreaNormalized;

	void Start () {
		// Get not normalized menu area
		float menuAreaWidthScreen = menuArea.width*Screen.width;
		float menuAreaHeightScreen = menuArea.height*Screen.height;
		// menuArea.x and y mark the centre, so half the pixel size is subtracted; e.g. x 0.5 and
		// width 0.4 on a 1000-pixel-wide screen give a 400-pixel area whose left edge is 500 - 200
		// = 300.
		menuAreaNormalized = new Rect(menuArea.x*Screen.width - menuAreaWidthScreen*0.5f, menuArea.y*Screen.height - menuAreaHeightScreen*0.5f, menuAreaWidthScreen, menuAreaHeightScreen);
		
		// Get non normalized button height
		float buttonWidthScreen = menuAreaWidthScreen;
		float buttonHeightScreen = buttonHeight*Screen.height;
		float buttonSpacingScreen = buttonSpacing*Screen.height;
		
		// Button rects are relative to the group and stacked downward at multiples of height plus
		// spacing; with height 0.1 and spacing 0.02 on an 800-pixel-high screen, rows start at 0,
		// 96, 192 and 288.
		targetPracticeButton = new Rect(0, 0, buttonWidthScreen, buttonHeightScreen);
		singlePlayerButton2 = new Rect(0, buttonHeightScreen+buttonSpacingScreen, buttonWidthScreen, buttonHeightScreen);
		bossLevelButton = new Rect(0, (buttonHeightScreen+buttonSpacingScreen)*2, buttonWidthScreen, buttonHeightScreen);
		multiplayerButton = new Rect(0, (buttonHeightScreen+buttonSpacingScreen)*3, buttonWidthScreen, buttonHeightScreen);
	}

	void Update () {
	
	}
	
	void OnGUI() {
		// Set skin
		if (menuSkin!=null)
			GUI.skin = menuSkin;
		
        // Make button group the middle of the screen
		if (showButtons) {
	        // BeginGroup moves the GUI origin to the menu area's top-left so the button rects
	        // above are measured from it, and it must be paired with the EndGroup below.
	        GUI.BeginGroup (menuAreaNormalized);
	   
			if (GUI.Button (new Rect (targetPracticeButton), "Target Practice")) {
				OnTargetPractice();
	        }
			if (GUI.Button (new Rect (singlePlayerButton2), "Single Player")) {
				OnSinglePlayer2();
			}
			if (GUI.Button (new Rect (bossLevelButton), "Boss Battle")) {
				OnBossLevel();
			}
			if (GUI.Button (new Rect (multiplayerButton), "Multiplayer")) {
				OnMultiplayer();
			}

	   	    GUI.EndGroup ();
		}
	}
	
	
	void OnTargetPractice() {
		if (targetPractice!=null)
			Application.LoadLevel(targetPractice);
	}
	
	void OnSinglePlayer1() {
		if (singlePlayerLevel1!=null)
			Application.LoadLevel(singlePlayerLevel1);
	}
	
	void OnSinglePlayer2() {
		if (singlePlayerLevel2!=null)
			Application.LoadLevel(singlePlayerLevel2);
	}
	
	void OnBossLevel() {
		if (bossLevel!=null)
			Application.LoadLevel(bossLevel);
	}
	
	void OnMultiplayer() {
		if (multiplayerLevel!=null)
			Application.LoadLevel(multiplayerLevel);
	}
}
