/*
 * Drives one NGUI menu panel. Awake caches the Animation, UIPanel, UILabel and UITexture
 * components from this object and the assigned child objects, and the setters push title, texture,
 * lock state and draw depth into them, skipping any component that is missing. Clicks are
 * forwarded to the MenuController given through SetController. PlayAnimation plays a clip through
 * ActiveAnimation and relays its completion to the onFinished listeners, while MoveAnimation
 * freezes a clip at a chosen time. MenuPanelEntry pairs a MenuEntry with its panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuPanel : MonoBehaviour {
	
	// Associate game objects for animating levels
	public GameObject titleObject;
	public GameObject titleLabelObject;
	public GameObject titleLabelShadowObject;
	public GameObject textureObject;
	public GameObject padlockObject;
	
	// Track Touching Information
	private RaycastHit downHit;
	private Vector2 downPos;
	
	// Components
	private Animation panelAnimation;
	private UILabel titleLabel;
	private UILabel titleLabelShadow;
	private UIPanel uiPanel;
	private UITexture uiTexture;
	
	// Events
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	
	// Other attributes
	private bool locked;

	// Instance of MenuController
	private MenuController menuController;
	
	
	void Awake () {
		panelAnimation = GetComponent<Animation>();
		if (panelAnimation==null) {
			Debug.Log(gameObject.name + ": panelAnimation is null");
		}
		
		// Get title label
		if (titleLabelObject!=null) {
			titleLabel = titleLabelObject.GetComponent<UILabel>();
		}
		if (titleLabelShadowObject!=null) {
			titleLabelShadow = titleLabelShadowObject.GetComponent<UILabel>();
		}
		uiPanel = GetComponent<UIPanel>();
		
		if (textureObject!=null) {
			uiTexture = textureObject.GetComponent<UITexture>();
		}
	}
	
	void Start () {
	}
	
	void Update () {
	}
	
	public void SetController(MenuController controller) {
		menuController = controller;
	}
	
	public void SetLocked(bool locked) {
		this.locked = locked;
		if (padlockObject!=null)
			padlockObject.SetActive(this.locked);
	}
	
	public bool IsLocked() {
		return this.locked;
	}
	
	
	public void SetTitle(string title) {
		if (titleObject!=null) 
			titleObject.SetActive(true);
		
		// An empty title leaves the labels' current text in place, though the title object is
		// still activated.
		if (title!=string.Empty && titleLabel!=null) {
			titleLabel.text = title;
			if (titleLabelShadow!=null)
				titleLabelShadow.text = title;
		}	
	}
	
	public void SetTexture(Texture texture) {
		if (uiTexture!=null && texture!=null)
			uiTexture.mainTexture = texture;
	}
	
	public void SetPanelDepth(int depth) {
		if (uiPanel!=null)
			uiPanel.depth = depth;
	}
	
	public int GetPanelDepth() {
		if (uiPanel!=null)
			return uiPanel.depth;
		
		// Without a UIPanel the depth reads as 0.
		return 0;
	}
	
	// Method called by UIButton
	public void OnPanelClicked() {
		if (menuController!=null) {
			menuController.OnPanelClicked(this);
		}
	}
	
	public void PlayAnimation(string clipName, bool forward, bool enableOnPlay, bool disableWhenFinished, bool resetAnimation) {
		if (panelAnimation!=null) {
			AnimationOrTween.Direction direction;
			if (forward)
				direction = AnimationOrTween.Direction.Forward;
			else
				direction = AnimationOrTween.Direction.Reverse;
			
			AnimationOrTween.EnableCondition enableCondition;
			if (enableOnPlay)
				enableCondition = AnimationOrTween.EnableCondition.EnableThenPlay;
			else
				enableCondition = AnimationOrTween.EnableCondition.DoNothing;
			
			AnimationOrTween.DisableCondition disableCondition;
			// The disable condition has to match the direction being played; e.g. a reverse play
			// with disableWhenFinished gives DisableAfterReverse.
			if (disableWhenFinished) {
				if (forward)
					disableCondition = AnimationOrTween.DisableCondition.DisableAfterForward;
				else
					disableCondition = AnimationOrTween.DisableCondition.DisableAfterReverse;
			} else {
				disableCondition = AnimationOrTween.DisableCondition.DoNotDisable;
			}
			
			ActiveAnimation activeAnimation = ActiveAnimation.Play(panelAnimation, clipName, direction, enableCondition, disableCondition);
			if (activeAnimation!=null) {
				if (resetAnimation)
					activeAnimation.Reset();
				
				// Add on Finished Delegates
				for (int i=0; i<onFinished.Count; i++) {
					EventDelegate.Add (activeAnimation.onFinished, OnFinished, true);
				}
			}
		} else {
			Debug.Log(gameObject.name + ": Panel Animation is null");
		}
	}
	
	
	void OnFinished() {
		EventDelegate.Execute(onFinished);
	}
	
	public void MoveAnimation(string clipName, float animationTime) {
		if (panelAnimation!=null) {
			// Setting speed to 0 after the time holds the clip on that frame instead of letting it
			// advance, so each call places the panel at any point of the clip.
			AnimationState state = panelAnimation[clipName];
			if (state!=null) {
				state.time = animationTime;
				state.speed = 0;
				panelAnimation.Play(clipName);
			} else {
				Debug.Log(gameObject.name + ": Animation Not Found: " + clipName);
			}
		}
	}
}

/// <summary>
/// Links a MenuEntry to its panel object and MenuPanel component, and carries two animation times
/// and an active flag.
/// </summary>
public class MenuPanelEntry {
	public MenuEntry menuEntry;
	public GameObject menuPanelObject;
	public MenuPanel menuPanel;
	
	public float animTime;
	public float animTimeTarget;
	public bool isActive = true;

	public MenuPanelEntry(MenuEntry menuEntry, GameObject menuPanelObject, MenuPanel menuPanel) {
		this.menuEntry = menuEntry;
		this.menuPanelObject = menuPanelObject;
		this.menuPanel= menuPanel;
	}
	
	/// <summary>
	/// SetTitle and SetTexture keep the old values when the new title is empty or the texture is
	/// null, so the stored entry can differ from what the panel shows.
	/// </summary>
	public void UpdateEntry(MenuEntry menuEntry) {
		this.menuEntry = menuEntry;
		if (menuPanel!=null) {
			menuPanel.SetTitle(menuEntry.title);
			menuPanel.SetTexture(menuEntry.imageTexture);
		}
	}
	
	public void SetPanelDepth(int depth) {
		menuPanel.SetPanelDepth(depth);
	}
}
