/*
 * Drives a main menu of scrolling 3D panels and a step-by-step controls tutorial, and passes
 * platform features through to the Android activity. Awake and Start read saved preferences, build
 * a pool of up to 11 panel objects for the menu entries and show the first five. Update then runs
 * either UpdateMainMenu or UpdateControlsMenu, depending on currentMenu. The public
 * HandleTouchStarted, HandleTouchMovement and HandleTouchEnded callbacks move a shared target
 * time, which the per-frame state machine eases toward while it cycles pool panels through the
 * visible slots. Selecting an unlocked panel launches a scene, but first routes through the
 * controls tutorial until it has been viewed once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The AudioSource is required because the sound effects play through the component's audio
/// property with PlayOneShot.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MenuController : MonoBehaviour
{
	/// <summary>
	/// Touches whose fingerId is this value or higher are ignored, because trackers is indexed
	/// directly by fingerId.
	/// </summary>
	private const int MAX_TOUCHES = 20;
	/// <summary>
	/// In ANIMATION_MOVE, per-frame panel updates stop once the current and target times are within
	/// this distance of each other.
	/// </summary>
	private const float MIN_ANIMATION_TIME_CHANGE = 0.01f;
	/// <summary>
	/// Rate for the intro lerp. Its factor is elapsed seconds times 0.8, so the intro completes
	/// after 1.25 seconds.
	/// </summary>
	private const float MENU_START_MOTION_SMOOTHER = 0.8f;
	private const float MENU_MOTION_SMOOTHER = 3.0f;
	private const float MENU_SWIPE_MOTION_SMOOTHER = 2.0f;
	private const float MENU_SNAP_MOTION_SMOOTHER = 3.0f;
	/// <summary>
	/// Rate for the close lerp. Its factor is elapsed seconds times 0.2, so the close takes 5
	/// seconds.
	/// </summary>
	private const float MENU_STOP_MOTION_SMOOTHER = 0.2f;
	
	/// <summary>
	/// Per-slot offsets added to the shared panel time, 0.5 apart. PANEL_ANIM_START lists them from
	/// slot 0 (2.0) down to slot 4 (0.0), so the front slot is the one furthest along its forward
	/// animation.
	/// </summary>
	private const float PANEL_5_ANIMATION_START = 0.0f;
	private const float PANEL_4_ANIMATION_START = 0.5f;
	private const float PANEL_3_ANIMATION_START = 1.0f;
	private const float PANEL_2_ANIMATION_START = 1.5f;
	private const float PANEL_1_ANIMATION_START = 2.0f;
	private const int FIRST_PANEL_DEPTH = 910;
	
	/// <summary>
	/// Touch time the intro starts from; with a target of START_ANIMATION_TIME, panels begin 2.5
	/// units behind their resting positions. CLOSE_ANIMATION_TIME is the far-off point that the
	/// close animation drives the touch time toward.
	/// </summary>
	private const float INIT_ANIMATION_TIME = -2.5f;
	private const float CLOSE_ANIMATION_TIME = -20.0f;
	private const float START_ANIMATION_TIME = 0.0f;
	
	private const float STOP_MOTION_CONTROL_ANIM_SMOOTHER = 2.0f;
	
	/// <summary>
	/// Selects which per-frame handler Update runs.
	/// </summary>
	private const int MAIN_MENU = 0;
	private const int CONTROLS_MENU = 1;
	
	/// <summary>
	/// States of the state machine in UpdateMainMenu. INIT, START_COMPLETE and START_CLOSE each
	/// last one frame, then hand over to START, MOVE and CLOSE respectively. STOPPED ends all
	/// main-menu processing.
	/// </summary>
	private const int ANIMATION_INIT = 0;
	private const int ANIMATION_START = 1;
	private const int ANIMATION_START_COMPLETE = 2;
	private const int ANIMATION_MOVE = 3;
	private const int ANIMATION_SWIPE = 4;
	private const int ANIMATION_SNAP = 5;
	private const int ANIMATION_START_CLOSE = 6;
	private const int ANIMATION_CLOSE = 7;
	private const int ANIMATION_STOPPED = 8;
	
	/// <summary>
	/// Tutorial steps in the order OnControlsMenuClicked advances through them; reaching
	/// CONTROLS_CLOSE closes the controls menu.
	/// </summary>
	private const int CONTROLS_MOTION = 0;
	private const int CONTROLS_TOUCH = 1;
	private const int CONTROLS_FIRE = 2;
	private const int CONTROLS_RELOAD = 3;
	private const int CONTROLS_CLOSE = 4;
	
	/// <summary>
	/// Compared against the clicked GameObject's name in OnButtonClicked.
	/// </summary>
	private const string HELP_BUTTON = "HelpButton";
	private const string LEADERBOARD_BUTTON = "LeaderboardButton";
	private const string ACHIEVEMENTS_BUTTON = "AchievementsButton";
	
	/// <summary>
	/// Clip names looked up on the animation components of the camera, smartphone and hands.
	/// </summary>
	private const string ANIM_OPEN_CONTROLS_MENU = "CameraMenuToControls";
	private const string ANIM_CLOSE_CONTROLS_MENU = "CameraControlsToMenu";
	private const string ANIM_PHONE_MOTION = "PhoneMotion";
	private const string ANIM_MOVE_RIGHT_THUMB = "MoveRightThumb";
	private const string ANIM_TAP_LEFT_THUMB = "TapLeftThumb";
	private const string ANIM_FLICK_DOWN = "FlickDown";
	
	private const float MIN_DELTA_X = 0.03f;
	private const float MIN_DELTA_Y = 0.06f;
	
	private const float ANIM_DECAY_LERP_TIME = 0.2f;
	private const float ANIM_MOVE_LERP_TIME = 10.0f;
	private const float ANIM_SPEED_ADJUST = 1.5f;
	private const float MIN_ANIMATION_VELOCITY = 0.01f;
	
	/// <summary>
	/// A panel shift happens once the panel time passes PANEL_ANIM_SEPARATION. PANEL_END_ANIM is
	/// the forward limit when there are five or more panels, and it also caps the magnitude of the
	/// swipe velocity. Below MIN_SWIPE_ANIM_VELOCITY a swipe turns into a snap.
	/// </summary>
	private const float PANEL_START_ANIM = 0.0f;
	private const float PANEL_END_ANIM = 2.0f;
	private const float PANEL_ANIM_SEPARATION = 0.5f;
	private const float MIN_SWIPE_ANIM_VELOCITY = 0.4f;
	/// <summary>
	/// Size of the panel object pool. Menus with more entries than this reuse pool panels for new
	/// entries as the list scrolls.
	/// </summary>
	private const int MAX_ACTIVE_ENTRIES = 11;
	
	/// <summary>
	/// LoadLevel waits this value minus one second, so 4 seconds, before loading the scene.
	/// </summary>
	private const float MOVE_TO_FIRST_LEVEL_DELAY = 5.0f;
	
	public GameObject menuPanelPrefab;
	public GameObject menuCamera;
	public GameObject smartphone;
	public GameObject hands;
	public GameObject controlsMotionText;
	public GameObject controlsTouchText;
	public GameObject controlsFireText;
	public GameObject controlsReloadText;
	public GameObject dialogObject;
	public GameObject wantedPosterObject;
	public GameObject betaBadge;
	public GameObject leaderboardButton;
	public GameObject achievementsButton;
	
	public MenuInfoContainer rootMenuInfo;	
	public AudioClip panelSelectSound;
	public AudioClip menuSwitchSound;
	public AudioClip controlsClickSound;
	
	/// <summary>
	/// Its inspector volume is kept in backgroundMusicVolume as a base, which the sound volume
	/// setting scales.
	/// </summary>
	public AudioSource backgroundMusicSource;
	
	/// <summary>
	/// When set, Start asks the Android activity to show the game view, provided
	/// nativeCodeAvailable is also set.
	/// </summary>
	public bool showUnityViewOnStart = false;
	
	private GameObject[] verticalMenuPanelObjects = new GameObject[5];
	private MenuPanel[] verticalMenuPanels = new MenuPanel[5];
	/// <summary>
	/// Slot offsets, indexed by position in visiblePanels; the array length (5) sets
	/// numVisiblePanels.
	/// </summary>
	private float[] PANEL_ANIM_START = new float[] {PANEL_1_ANIMATION_START, PANEL_2_ANIMATION_START, PANEL_3_ANIMATION_START, PANEL_4_ANIMATION_START, PANEL_5_ANIMATION_START};
	/// <summary>
	/// panelList is the pool in menu-entry order, and its first element shows entry firstEntry.
	/// visiblePanels holds the up-to-five panels on screen, front slot first, taken from
	/// consecutive panelList positions starting at firstVisiblePanelIndex.
	/// </summary>
	private List<MenuPanelEntry> panelList = new List<MenuPanelEntry>();
	private List<MenuPanelEntry> visiblePanels = new List<MenuPanelEntry>();
	
	/// <summary>
	/// Filled lazily, one tracker per finger, indexed by fingerId.
	/// </summary>
	private MenuTouchTracker[] trackers;
	private float menuAnimationTime = 0.0f;
	
	private bool moveForward = true;
	
	/// <summary>
	/// Time of the last accepted drag update or touch release. It is zero right after a touch
	/// starts, which holds the panels still in MOVE and makes the next drag event only set the
	/// timer.
	/// </summary>
	private float lastTouchMotionTime = 0.0f;
	
	private float animLerpModifier = 1;
	
	private float currentAnimationTime = 0.0f;
	private float targetAnimationTime = 0.0f;
	private float startAnimationTime = 0.0f;
	private float touchEndTime = 0.0f;
	
	private float animTimeOffset = 0.0f;
	private float targetAnimTimeOffset = 0.0f;
	
	/// <summary>
	/// touchAnimTime is the eased scroll position and touchAnimTimeTarget is where it is heading.
	/// Drags and swipes move the target, and UpdateMainMenu lerps toward it each frame.
	/// </summary>
	private float touchAnimTime = 0.0f;
	private float touchAnimTimeTarget = 0.0f;
	
	/// <summary>
	/// touchAnimTimeOffset is entryIndex times 0.5, removing the scroll already turned into panel
	/// shifts. touchAnimOvershootOffset collects motion made while pinned at either end. Both are
	/// subtracted from touchAnimTime to give panelAnimTime.
	/// </summary>
	private float touchAnimTimeOffset = 0.0f;
	private float touchAnimOvershootOffset = 0.0f;
	
	private float lastTouchPos = 0.0f;
	
	private MenuInfo currentMenuInfo = null;
	private List<MenuEntry> currentMenuEntries = null;
	
	private bool animationInitialized = false;
	
	/// <summary>
	/// firstVisiblePanelIndex is the panelList position of the front visible panel. firstEntry is
	/// the menu entry index shown by panelList[0]. entryIndex counts net forward shifts.
	/// numBufferEntries is how many pool panels are kept ahead of the front slot before the pool
	/// starts recycling.
	/// </summary>
	private int firstVisiblePanelIndex = 0;
	private int numVisiblePanels = 0;
	private int firstEntry = 0;
	private int firstVisibleEntryIndex = 0;
	private int entryIndex = 0;
	private int numBufferEntries = 0;
	private int totalEntries = 0;
	
	private MenuPanelEntry firstVisiblePanel = null;
	private MenuPanelEntry lastVisiblePanel = null;
	
	private bool vibrationsEnabled = true;
	/// <summary>
	/// animationVelocity is the decaying glide speed; swipeVelocity is the speed measured at
	/// release, clamped to plus or minus 2.
	/// </summary>
	private float animationVelocity = 0.0f;
	private float animationVelocityTarget = 0.0f;
	private float swipeVelocity = 0.0f;
	private float touchSensitivity = 0.50f;
	private float soundVolume = 1.0f;
	private float backgroundMusicVolume = 1.0f;
	
	private int currentMotionFingerId;
	private bool motionActive = false;
	private bool firstPanelDepthSet = false;
	private int firstPanelDepth;
	
	/// <summary>
	/// panelAnimTime is the shared time the visible panels animate from. panelOvershootDiff is the
	/// part of the end overshoot that lies off the 0.5 grid; it is added to snap targets.
	/// </summary>
	private float panelAnimTime = 0.0f;
	private float panelOvershootDiff = 0.0f;
	
	private float stopAnimTime = 0.0f;
	
	private int currentMenu = MAIN_MENU;
	private int animationState = ANIMATION_INIT;
	private int controlsState = CONTROLS_MOTION;
	
	/// <summary>
	/// Set on the TOUCH tutorial step so that UpdateControlsMenu eases the phone back to
	/// initialSmartphoneRotation.
	/// </summary>
	private bool stopMotionControlAnimation = false;
	private float stopMotionControlAnimLerpTime = 0.0f;
	private Quaternion initialSmartphoneRotation;
	
	private WantedPoster wantedPoster;
	private DialogController dialogController;
	
	private float animationStartTime = 0.0f;
	private float animationStopTime = 0.0f;
	
	private ScreenTransitionController screenTransitionController;
	private SaveData saveData;
	
	private float startTime = 0;
	
	/// <summary>
	/// Changed through EnableTouchMotion. While false, drags, panel clicks and the help,
	/// leaderboard and achievements buttons are ignored.
	/// </summary>
	private bool touchMotionEnabled = true;
	
	private bool dialogShown = false;
	
	private bool tutorialViewed = false;
	private bool targetPracticePlayed = false;
	private bool firstLevelPlayed = false;
	private bool firstLevelWon = false;
	
	private bool moveToFirstLevel = false;
	/// <summary>
	/// Set once a level load begins. It blocks further StartLevel calls, button clicks and
	/// controls-menu taps.
	/// </summary>
	private bool launchingLevel = false;
	
	private bool isPaused = false;
	
	/// <summary>
	/// Lets Update run OnFirstUpdate exactly once.
	/// </summary>
	private bool firstUpdate = true;
	
	/// <summary>
	/// Scene requested before the tutorial was viewed; CloseControlsMenu loads it when the tutorial
	/// is dismissed.
	/// </summary>
	private string levelToLaunchAfterTutorial;
	
	private bool nativeCodeAvailable = false;
	
	//Analytics Manager
	private Analytics analytics;
	
	private void Awake() 
	{
		// Reads saved preferences before Start runs; without a SaveData component the field
		// defaults stay. Music plays at the inspector volume times the sound volume, so a base of
		// 0.6 with a saved volume of 0.5 plays at 0.3.
		Debug.Log("MenuController Awake");
		
		analytics = GetComponent<Analytics>();
		saveData = GetComponent<SaveData>();
		if(saveData != null)
		{
			//Pref Actions
			tutorialViewed = saveData.GetPref("TutorialViewed", false);
			targetPracticePlayed = saveData.GetPref("TargetPracticePlayed", false); 
			firstLevelPlayed = saveData.GetPref("FirstLevelPlayed", false);
			firstLevelWon = saveData.GetPref("FirstLevelWon", false);
			vibrationsEnabled = saveData.GetPref("VibrationsEnabled", true);
			soundVolume = saveData.GetPref("SoundVolume", 1.0f);
			
			touchSensitivity = saveData.GetPref("TouchSensitivity", 0.5f);
			
			AudioListener.volume = soundVolume;
		}
		else
		{
			Debug.LogError("MenuController: SaveData not found");
		}
		
		if(backgroundMusicSource != null)
		{
			backgroundMusicVolume = backgroundMusicSource.volume;
			backgroundMusicSource.volume = soundVolume * backgroundMusicVolume;
		}
	}
		
	// Use this for initialization
	private void Start () 
	{
		Debug.Log("MenuController Start");	
		
		CheckNativeCodeAvailable();
		// Asks the Android activity to show the game view; other platforms skip this.
		if(nativeCodeAvailable && showUnityViewOnStart && Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (activityClass != null) 
			{
				AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				if (activityObject != null) 
				{
					activityObject.Call("showGame");
				}
			}
		}
		
		startTime = Time.time;
		
		// Default sensitivity when none is saved: 0.5 normally, 0.8 on a large Android tablet. A
		// saved value still takes precedence.
		float initialTouchSensitivity = 0.5f;
		if(IsLargeTablet())
		{
			Debug.Log("Large Tablet");
			initialTouchSensitivity = MENU_START_MOTION_SMOOTHER;
		}
		touchSensitivity = saveData.GetPref("TouchSensitivity", initialTouchSensitivity);
		
		if(dialogObject != null)
		{
			dialogController = dialogObject.GetComponent<DialogController>();
		}
		
		if(wantedPosterObject != null)
		{
			wantedPoster = wantedPosterObject.GetComponent<WantedPoster>();
		}
				
		if(smartphone != null)
		{
			// Kept so that UpdateControlsMenu can ease the phone back to this orientation after
			// the motion step.
			initialSmartphoneRotation = new Quaternion(smartphone.transform.rotation.x, smartphone.transform.rotation.y, smartphone.transform.rotation.z, smartphone.transform.rotation.w);
		}
		
		if(hands != null && hands.animation != null && hands.animation[ANIM_TAP_LEFT_THUMB] != null)
		{
			// Plays the fire-step thumb tap at double speed.
			hands.animation[ANIM_TAP_LEFT_THUMB].speed = 2.0f;
		}
				
		screenTransitionController = GetComponent<ScreenTransitionController>();
		if(screenTransitionController != null)
		{
			screenTransitionController.TransitionIn();
		}
		else
		{
			Debug.Log("ScreenTransitionController not found");
		}
		
		// With 5 slots and a pool of 11, numBufferEntries is (11-5)/2 = 3 pool panels ahead of the
		// front slot.
		numVisiblePanels = PANEL_ANIM_START.Length;
		numBufferEntries = (MAX_ACTIVE_ENTRIES-numVisiblePanels)/2;
		if(numBufferEntries < 0)
		{
			numBufferEntries = 0;
		}
		
		trackers = new MenuTouchTracker[MAX_TOUCHES];
		
		currentMenuInfo = rootMenuInfo.GetMenuInfo();
        currentMenuEntries = currentMenuInfo.GetMenuEntries();
		
		// For a player who has played neither target practice nor the first level, target practice
		// is moved ahead of single player when those are the first two entries. This reads entries
		// 0 and 1, so the menu needs at least two entries.
		if(!targetPracticePlayed && !firstLevelPlayed)
		{
			MenuEntry firstEntry = currentMenuEntries[0];
			MenuEntry secondEntry = currentMenuEntries[1];
			if(firstEntry != null && secondEntry != null)
			{
				if(firstEntry.id == "MM_SINGLE_PLAYER" && secondEntry.id == "MM_TARGET_PRACTICE")
				{
					// switch first two panels
					currentMenuEntries[0] = secondEntry;
					currentMenuEntries[1] = firstEntry;
				}	 
			}	
		}
		
		totalEntries = currentMenuEntries.Count;

		int panelCount = 0;
		MenuPanelEntry activeEntry;
		// Creates one panel per entry, up to the pool size of 11, each parented to this object at
		// unit scale.
		foreach(MenuEntry menuEntry in currentMenuEntries)
		{	
			if(panelCount < MAX_ACTIVE_ENTRIES)
			{
				GameObject menuPanelObject = Instantiate(menuPanelPrefab) as GameObject;
				if(menuPanelObject != null)
				{
					//Parent to object
					menuPanelObject.transform.parent = transform;
					menuPanelObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
									
					MenuPanel menuPanel = menuPanelObject.GetComponent<MenuPanel>();
					if(menuPanel != null)
					{
						menuPanel.SetTitle(menuEntry.title);
						menuPanel.SetController(this);
						menuPanel.SetTexture(menuEntry.imageTexture);
						menuPanel.SetLocked(menuEntry.locked);
						if(!firstPanelDepthSet)
						{
							firstPanelDepth = menuPanel.GetPanelDepth();
						}
					}
					
					//Create a new entry
					activeEntry = new MenuPanelEntry(menuEntry, menuPanelObject, menuPanel);
					
					//Add to the total list
					panelList.Add(activeEntry);
					
					//Add the visible ones to a separate list
					if(panelCount < PANEL_ANIM_START.Length)
					{
						// Visible panels start at their slot offsets; the others get their times
						// when they are shifted in.
						activeEntry.animTime = PANEL_ANIM_START[panelCount];
						activeEntry.animTimeTarget = activeEntry.animTime;
						visiblePanels.Add(activeEntry);
					}
					panelCount++;
				}
			}
		}
		
		// Depths are set only after visiblePanels is filled, because UpdatePanelDepth walks it in
		// order.
		UpdatePanelDepth();
		
		// These reads require the menu to have at least one entry.
		firstVisiblePanel = visiblePanels[0];
		lastVisiblePanel = visiblePanels[visiblePanels.Count-1];	
		
		if(analytics != null)
        {
            analytics.recordScreenView("MainMenu");
            analytics.recordOneTimeUserMetric("MainMenu");
        }
		
		OnMainMenuStart();
		
		// Badge and button visibility come from the Android activity. Off Android those checks
		// return false, so all three are hidden.
		if(betaBadge != null)
		{
			betaBadge.SetActive(IsBeta());
		}
		
		if(leaderboardButton != null)
		{
			leaderboardButton.SetActive(ShouldShowLeaderboard());
		}
		
		if(achievementsButton != null)
		{
			achievementsButton.SetActive(ShouldShowAchievements());
		}

		UpdateHighScores();
	}
	
	// Update is called once per frame
	private void Update () 
	{
		// OnFirstUpdate runs once, on the first frame, after every Start has finished.
		if(firstUpdate)
		{
			firstUpdate = false;
			OnFirstUpdate();
		}
		#region Main Menu
		if(currentMenu == MAIN_MENU)
		{
			UpdateMainMenu();
		}
		#endregion
		#region Controls Menu
		else if(currentMenu == CONTROLS_MENU)
		{
			UpdateControlsMenu();
		}
		#endregion
		
		// On Android the Escape key is the back button, and it is passed to the activity.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Debug.Log("Back Button Pressed");
			
			if(Application.platform == RuntimePlatform.Android)
			{
				AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				if (activityClass != null) 
				{
					AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
					if (activityObject != null) 
					{
						activityObject.Call("onUnityBackPressed");
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Hides the Android load progress bar and starts the background music, each after 0.3 seconds
	/// of scaled time.
	/// </summary>
	private void OnFirstUpdate()
	{
		ShowLoadProgressBarDelayed(false);
		PlayBackgroundMusicDelayed(0.3f);
	}
	
	public void PlayBackgroundMusicDelayed(float delay)
	{
		StartCoroutine(PlayBackgroundMusicCoroutine(delay));
	}
	
	/// <summary>
	/// WaitForSeconds counts scaled time, so playback is held back while PauseGame keeps the time
	/// scale at zero.
	/// </summary>
	private IEnumerator PlayBackgroundMusicCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		backgroundMusicSource.Play();
	}	
	
	public void	ResetTutorialViewed()
	{
		tutorialViewed = false;
	}
	
	/// <summary>
	/// Per frame, this applies one-frame state changes, dispatches touches and decays swipes. It
	/// then eases touchAnimTime toward its target according to the state and shifts panels through
	/// the pool. Finally it either absorbs motion at the list ends or moves each visible panel's
	/// animation.
	/// </summary>
	private void UpdateMainMenu()
	{
		#region Animation State Management
		if(animationState == ANIMATION_INIT)
		{
			// Starts the intro: the touch time runs from -2.5 toward 0, and every visible panel
			// stays hidden until its slot comes into view.
			animationState = ANIMATION_START;
			startAnimationTime = Time.time;
			touchAnimTime = INIT_ANIMATION_TIME;
			touchAnimTimeTarget = START_ANIMATION_TIME;
			foreach(MenuPanelEntry visiblePanel in visiblePanels)
			{
				ActivatePanelEntry(visiblePanel, false);
			}
		}
		else if(animationState == ANIMATION_START_COMPLETE)
		{
			animationState = ANIMATION_MOVE;
		}
		else if(animationState == ANIMATION_START_CLOSE)
		{
			// Starts the close from the current position. The target is CLOSE_ANIMATION_TIME less
			// the current offsets.
			animationState = ANIMATION_CLOSE;
			stopAnimTime = touchAnimTime;
			animationStopTime = Time.time;
			touchAnimTimeTarget = CLOSE_ANIMATION_TIME - (touchAnimTimeOffset + touchAnimOvershootOffset);
		}
		#endregion
											
		if(animationState != ANIMATION_STOPPED)
		{
		
			#region Handle Touch Input		
			// Each touch goes to the tracker for its fingerId, which is created the first time
			// that finger is seen and given this controller.
			if(Input.touchCount > 0 && touchMotionEnabled)
			{
				Touch[] currentTouches = Input.touches;
				
				//Go through all touches
				foreach(Touch t in currentTouches)
				{
					if(t.fingerId < MAX_TOUCHES)
					{
						MenuTouchTracker tracker = trackers[t.fingerId];
						if(tracker == null)
						{	
							tracker = new MenuTouchTracker(t, this);
							trackers[t.fingerId] = tracker;
						}
						
						if(tracker != null)
						{
							tracker.UpdateTouch(t);
						}
					}					
				}
			}
			#endregion
			#region Swipe Animation
			// A swipe glides: a velocity above 0.4 in magnitude decays toward plus or minus 0.4
			// with factor (seconds since release)*0.7, reaching it after about 1.43 seconds. While
			// the magnitude exceeds 0.4 the target keeps moving; once it doesn't, the state
			// becomes SNAP.
			if(animationState == ANIMATION_SWIPE)
			{
				// Gradually slow down animation on swipe
				if(swipeVelocity > MIN_SWIPE_ANIM_VELOCITY)
				{
					animationVelocity = Mathf.Lerp(swipeVelocity, MIN_SWIPE_ANIM_VELOCITY, (Time.time-lastTouchMotionTime)*0.7f);
				}
				else if(swipeVelocity < -MIN_SWIPE_ANIM_VELOCITY)
				{
					animationVelocity = Mathf.Lerp(swipeVelocity, -MIN_SWIPE_ANIM_VELOCITY, (Time.time-lastTouchMotionTime)*0.7f);
				}
				
				if(animationVelocity > MIN_SWIPE_ANIM_VELOCITY || animationVelocity < -MIN_SWIPE_ANIM_VELOCITY)
				{
					touchAnimTimeTarget += (animationVelocity * Time.deltaTime);
				}
				else
				{
					animationState = ANIMATION_SNAP;
					// The snap target is the nearest multiple of 0.5 plus the overshoot remainder.
					// For example, a target of 1.37 rounds to 1.5, and then panelOvershootDiff is
					// added.
					float targetTime = Mathf.Round(touchAnimTimeTarget/PANEL_ANIM_SEPARATION)*PANEL_ANIM_SEPARATION;
					touchAnimTimeTarget = targetTime + panelOvershootDiff;
				}
			}
			#endregion
			#region Set Animation Based on State
			// In MOVE with lastTouchMotionTime still zero, as before any drag or right after a
			// touch starts, this frame's panel work is skipped.
			if(animationState != ANIMATION_MOVE || lastTouchMotionTime > 0)
			{
				#region Panel Visibility and Movement Check
				//Check indexes and additional movement
				int lastVisiblePanelIndex = GetLastVisiblePanelIndex();
				float prevTouchAnimTime = touchAnimTime;
				switch(animationState)
				{
				// The intro lerps from -2.5 based on time since start. Panel i appears once
				// touchAnimTime plus its slot offset reaches 0. The front panel (offset 2.0)
				// therefore shows after 0.25 seconds, at -2.0, and the back panel shows at the
				// end.
				case ANIMATION_START:
					moveForward = true;
					//Move from initial position to start position
					touchAnimTime = Mathf.Lerp(INIT_ANIMATION_TIME, touchAnimTimeTarget, (Time.time - startAnimationTime) * MENU_START_MOTION_SMOOTHER);
					int startVisiblePanelCount = 0;
					foreach(MenuPanelEntry visiblePanel in visiblePanels)
					{
						if(touchAnimTime + PANEL_ANIM_START[startVisiblePanelCount] >= PANEL_START_ANIM && !visiblePanel.isActive)
						{
							ActivatePanelEntry(visiblePanel, true);
						}
						startVisiblePanelCount++;
					}
					if(touchAnimTime == touchAnimTimeTarget)
					{
						animationState = ANIMATION_START_COMPLETE;
					}
					break;
				// MOVE and SNAP close a fraction deltaTime*3 of the remaining gap each frame.
				// SWIPE uses the time since release instead, so it closes the gap harder the
				// longer the glide lasts.
				case ANIMATION_MOVE:
					touchAnimTime = Mathf.Lerp(touchAnimTime, touchAnimTimeTarget, Time.deltaTime * MENU_MOTION_SMOOTHER);
					break;
				case ANIMATION_SWIPE:
					touchAnimTime = Mathf.Lerp(touchAnimTime, touchAnimTimeTarget, (Time.time-lastTouchMotionTime) * MENU_SWIPE_MOTION_SMOOTHER);
					break;
				case ANIMATION_SNAP:
					touchAnimTime = Mathf.Lerp(touchAnimTime, touchAnimTimeTarget, Time.deltaTime * MENU_SNAP_MOTION_SMOOTHER);
					// Once the eased time equals the snapped target, the menu returns to MOVE.
					if(touchAnimTime == touchAnimTimeTarget)
					{
						animationState = ANIMATION_MOVE;
					}
					break;
				case ANIMATION_CLOSE:
					moveForward = true;
					// Move from current position to close position
					touchAnimTime = Mathf.Lerp(stopAnimTime, touchAnimTimeTarget, (Time.time - animationStopTime) * MENU_STOP_MOTION_SMOOTHER);
					int endVisiblePanelCount = 0;
					foreach(MenuPanelEntry visiblePanel in visiblePanels)
					{
						if((touchAnimTime - touchAnimTimeOffset - touchAnimOvershootOffset) + PANEL_ANIM_START[endVisiblePanelCount] <= PANEL_START_ANIM && visiblePanel.isActive)
						{
							ActivatePanelEntry(visiblePanel, false);
						}
						endVisiblePanelCount++;
					}
					if(touchAnimTime == touchAnimTimeTarget)
					{
						animationState = ANIMATION_STOPPED;
						Application.Quit();
					}
					break;
				}
				
				// Position the panels animate from, net of scroll already turned into panel shifts
				// and motion absorbed at the list ends.
				panelAnimTime = (touchAnimTime - touchAnimTimeOffset - touchAnimOvershootOffset);
				#endregion
				#region Panel Pop off and Addition Check
				// Panel shifting is skipped during the intro and after stopping.
				if(animationState != ANIMATION_START && animationState != ANIMATION_START_COMPLETE && animationState != ANIMATION_STOPPED)
				{
					// Forward shift: once the panel time passes 0.5 and the pool has a panel after
					// the last visible one, the front panel is hidden and that next panel joins at
					// the back, 0.5 behind the old last. entryIndex rises, adding 0.5 to the
					// offset, so a panel time of 0.6 becomes 0.1.
					if(moveForward && panelAnimTime > PANEL_ANIM_SEPARATION && (lastVisiblePanelIndex+1) < panelList.Count)
					{
						//Get old panel at top and turn off
						MenuPanelEntry passingPanel = visiblePanels[0];
						ActivatePanelEntry(passingPanel, false);
						visiblePanels.RemoveAt(0);
						
						MenuPanelEntry newPanel = panelList[lastVisiblePanelIndex+1];		//List index offset from 0
						ActivatePanelEntry(newPanel, true);
						MenuPanelEntry temp = visiblePanels[visiblePanels.Count-1];
						newPanel.animTime = temp.animTime - PANEL_ANIM_SEPARATION;
						newPanel.animTimeTarget = newPanel.animTime;
						visiblePanels.Add(newPanel);
						
						UpdatePanelDepth();
						
						entryIndex++;
												
						// While menu entries remain beyond the pool window, the front index
						// advances until it reaches the 3-panel buffer. Past that, the oldest pool
						// panel is reloaded with entry firstEntry+11 and moved to the end of the
						// pool, so the front index stays at 3 while firstEntry advances.
						if(firstEntry+MAX_ACTIVE_ENTRIES < totalEntries)
						{
							if(firstVisiblePanelIndex < numBufferEntries)
							{
								firstVisiblePanelIndex++;
							}
							else
							{
								MenuEntry menuEntry = currentMenuEntries[firstEntry+MAX_ACTIVE_ENTRIES];
								MenuPanelEntry firstPanelEntry = panelList[0];
								panelList.RemoveAt(0);
								firstPanelEntry.UpdateEntry(menuEntry);
								panelList.Add(firstPanelEntry);
								
								firstEntry++;
							}
						}
						else
						{
							firstVisiblePanelIndex++;
						}
						
						firstVisiblePanel = visiblePanels[0];
						lastVisiblePanel = visiblePanels[visiblePanels.Count-1];
						
						touchAnimTimeOffset = entryIndex*PANEL_ANIM_SEPARATION ;
						panelAnimTime = (touchAnimTime - touchAnimTimeOffset - touchAnimOvershootOffset);
					}
					else if(!moveForward && panelAnimTime < PANEL_START_ANIM && firstVisiblePanelIndex > 0)
					{
						//Get old panel at top and turn off
						MenuPanelEntry passingPanel = visiblePanels[visiblePanels.Count-1];
						ActivatePanelEntry(passingPanel, false);
						visiblePanels.RemoveAt(visiblePanels.Count-1);
						
						MenuPanelEntry newPanel = panelList[firstVisiblePanelIndex-1];
						ActivatePanelEntry(newPanel, true);
						MenuPanelEntry temp = visiblePanels[0];
						newPanel.animTime = temp.animTime + PANEL_ANIM_SEPARATION;
						newPanel.animTimeTarget = newPanel.animTime;
						visiblePanels.Insert(0, newPanel);
						
						UpdatePanelDepth();
						
						entryIndex--;
						
						// While earlier entries exist outside the pool, the front index drops
						// toward the 3-panel buffer. At or below it, the last pool panel is
						// reloaded with entry firstEntry-1 and moved to the start of the pool,
						// which places the new front panel at index firstVisiblePanelIndex.
						if(firstEntry > 0)
						{
							if(firstVisiblePanelIndex > numBufferEntries)
							{
								firstVisiblePanelIndex--;
							}
							else
							{
								firstEntry--;
								MenuEntry menuEntry = currentMenuEntries[firstEntry];
								MenuPanelEntry lastPanelEntry = panelList[panelList.Count-1];
								panelList.RemoveAt(panelList.Count-1);
								lastPanelEntry.UpdateEntry(menuEntry);
								panelList.Insert(0, lastPanelEntry);
							}
						}
						else
						{
							firstVisiblePanelIndex--;
						}
					}
					
					// Recomputed every frame, so the offsets follow entryIndex whether or not a
					// shift happened.
					firstVisiblePanel = visiblePanels[0];
					lastVisiblePanel = visiblePanels[visiblePanels.Count-1];
					
					touchAnimTimeOffset = entryIndex*PANEL_ANIM_SEPARATION ;
					panelAnimTime = (touchAnimTime - touchAnimTimeOffset - touchAnimOvershootOffset);
				}
				#endregion				
				#region Panel Movement
				//Handle animation movement until it reaches edges
				if(animationState != ANIMATION_MOVE || Mathf.Abs(touchAnimTimeTarget-touchAnimTime) > MIN_ANIMATION_TIME_CHANGE)
				{
					int panelCount = 0;
					// The forward limit drops 0.5 for each panel below five, so with three pool
					// panels it is 1.0.
					float finalPanelAnimation = PANEL_END_ANIM;
					if(panelList.Count < 5)
					{
						finalPanelAnimation -= (PANEL_ANIM_SEPARATION*(5-panelList.Count));
					}
					
					// At an end, this frame's motion goes into the overshoot offset so that
					// panelAnimTime stays put. The remainder off the 0.5 grid is saved: an
					// overshoot of 0.7 rounds to 0.5 and leaves 0.2.
					if((!moveForward && firstVisiblePanelIndex <= 0 && panelAnimTime <= PANEL_START_ANIM) || 
					   (moveForward && panelAnimTime >= finalPanelAnimation))
					{
						touchAnimOvershootOffset += (touchAnimTime - prevTouchAnimTime);
						
						// Trim to nearest half and save diff
						float targetTime = Mathf.Round(touchAnimOvershootOffset/PANEL_ANIM_SEPARATION)*PANEL_ANIM_SEPARATION;
						panelOvershootDiff = touchAnimOvershootOffset - targetTime;
					}
					else
					{
						// Each active visible panel samples its forward animation at the shared
						// time plus its slot offset. The slot counter advances only for active
						// panels.
						foreach(MenuPanelEntry visiblePanel in visiblePanels)
						{
							if(visiblePanel.isActive && visiblePanel != null)
							{		
								visiblePanel.menuPanel.MoveAnimation("MenuPanelForward", (panelAnimTime + PANEL_ANIM_START[panelCount]));
								panelCount++;
							}
						}
					}
				}
				#endregion
			}
			#endregion
		}
	}
	
	private void UpdateControlsMenu()
	{
		// While stopMotionControlAnimation is set, the phone's rotation lerps toward
		// initialSmartphoneRotation with a factor that grows by 2 per second, ending after half a
		// second. Each frame, at most one newly begun touch advances the tutorial, and none do
		// while a level is launching.
		if(stopMotionControlAnimation && smartphone != null)
		{
			stopMotionControlAnimLerpTime += Time.deltaTime * STOP_MOTION_CONTROL_ANIM_SMOOTHER;
			if(stopMotionControlAnimLerpTime > 1.0f)
			{
				stopMotionControlAnimation = false;
			}
			else
			{
				smartphone.transform.rotation = Quaternion.Lerp(smartphone.transform.rotation, initialSmartphoneRotation, stopMotionControlAnimLerpTime);
			}
		}
		
		if(!launchingLevel && Input.touchCount > 0)
		{
			Touch[] currentTouches = Input.touches;
			
			//Go through all touches
			foreach(Touch t in currentTouches)
			{
				if(t.phase == TouchPhase.Began)
				{
					OnControlsMenuClicked();
					break;
				}	
			}
		}		
	}
	
	private void UpdatePanelDepth()
	{
		// The front visible panel gets firstPanelDepth and each following panel gets one less, so
		// a depth d gives five panels d down to d-4.
		int depth = firstPanelDepth;
		foreach(MenuPanelEntry visiblePanel in visiblePanels)
		{
			visiblePanel.SetPanelDepth(depth);
			depth--;
		}
	}
	
	private void ActivatePanelEntry(MenuPanelEntry menuPanelEntry, bool activate)
	{
		// Keeps the entry's isActive flag in step with its GameObject's active state. Null entries
		// and null objects are tolerated.
		if(menuPanelEntry != null)
		{
			menuPanelEntry.isActive = activate;
			GameObject menuPanelObject = menuPanelEntry.menuPanelObject;
			if(menuPanelObject != null)
			{
				menuPanelObject.SetActive(activate);
			}
		}
	}
	
	private int GetLastVisiblePanelIndex()
	{
		// Pool position of the back visible panel: the front index plus four, clamped into the
		// pool. Front index 3 in a pool of 11 gives 7; in a pool of 3 it clamps to 2.
		int lastVisiblePanelIndex = firstVisiblePanelIndex+numVisiblePanels-1;
		if(lastVisiblePanelIndex >= panelList.Count)
		{
			lastVisiblePanelIndex = panelList.Count-1;
		}
		if(lastVisiblePanelIndex < 0)
		{
			lastVisiblePanelIndex = 0;
		}
		return lastVisiblePanelIndex;
	}
	
	public SaveData GetSaveData()
	{
		return saveData;
	}
	
	public void CloseMenu(bool showWantedPoster)
	{
		// Requests the close unless the menu is already closing or stopped; UpdateMainMenu carries
		// it out next frame. The screen transition goes either to the wanted poster or out.
		if(animationState != ANIMATION_STOPPED && animationState != ANIMATION_CLOSE)
		{
			animationState = ANIMATION_START_CLOSE;
		}
		if(screenTransitionController != null)
		{
			if(showWantedPoster)
			{
				screenTransitionController.TransitionToWantedPoster();
			}
			else
			{
				screenTransitionController.TransitionOut();
			}
		}
	}
	
	//Callback for panel clicked
	public void OnPanelClicked(MenuPanel clickedPanel)
	{
		// A click counts only for a panel in visiblePanels, and only outside the intro and closing
		// states. Locked panels show a dialog instead of being selected.
		if(touchMotionEnabled)
		{
		foreach(MenuPanelEntry visiblePanel in visiblePanels)
			{		
				if(animationState != ANIMATION_INIT && animationState != ANIMATION_START && 
					animationState != ANIMATION_CLOSE && animationState != ANIMATION_START_CLOSE &&
					visiblePanel.menuPanel == clickedPanel)
				{
					if(!clickedPanel.IsLocked())
					{
						HandleMenuSelection(visiblePanel.menuEntry.id);
					}
					else
					{
						HandleLockedSelection(visiblePanel.menuEntry.id);
					}
				}
			}
		}
	}
	
	public void HandleTouchMovement(int fingerId, float deltaX, float deltaY)
	{
		// Deltas are scaled by sensitivity+0.5, so 0.5 leaves them unchanged and 0.8 makes them
		// 1.3 times larger. The larger axis decides the direction, and a positive delta on it
		// scrolls backward.
		float moveSign = 1.0f;
		moveForward = true;
		deltaX *= (touchSensitivity + 0.5f);
		deltaY *= (touchSensitivity + 0.5f);
		
		if(Mathf.Abs(deltaX) > Mathf.Abs(deltaY))
		{
			if(deltaX > 0)
			{						
				moveSign = -1.0f;
				moveForward = false;
			}
		}
		else
		{
			if(deltaY > 0)
			{
				moveSign = -1.0f;
				moveForward = false;
			}
		}
		
		//Check if we're too close to the end
		bool foundAnimEnd = false;
		
		// Drags that push past either end of the list are dropped and do not refresh
		// lastTouchMotionTime.
		float finalPanelAnimation = PANEL_END_ANIM;
		if(panelList.Count < 5)
		{
			finalPanelAnimation -= (PANEL_ANIM_SEPARATION*(5-panelList.Count));
		}
		
		if(!moveForward && firstVisiblePanelIndex <= 0 && panelAnimTime <= PANEL_START_ANIM)
		{
			foundAnimEnd = true;
		}
		else if(moveForward && panelAnimTime >= finalPanelAnimation)
		{
			foundAnimEnd = true;
		}
		
		if(!foundAnimEnd)
		{
			// Distance times 1.5 becomes scroll. With sensitivity 0.5, deltaX -0.1 and deltaY 0.02
			// give about 0.153 forward. The first event after a touch starts only sets the timer.
			float moveAmount = moveSign * Mathf.Sqrt(deltaX*deltaX + deltaY*deltaY) * ANIM_SPEED_ADJUST;
			float timeSinceLastUpdate = Time.time - lastTouchMotionTime;
			if(lastTouchMotionTime > 0.0f && timeSinceLastUpdate > 0.0f)
			{
				touchAnimTimeTarget += moveAmount;
			}
			lastTouchMotionTime = Time.time;
		}
	}
	
	public void HandleTouchStarted(int fingerId)
	{
		// A new touch stops any glide: velocities are cleared, and outside the intro and closing
		// states the menu goes back to MOVE.
		animLerpModifier = ANIM_MOVE_LERP_TIME;
		touchEndTime = 0;
		lastTouchMotionTime = 0.0f;
		if(animationState != ANIMATION_INIT && animationState != ANIMATION_START && 
		   animationState != ANIMATION_START_CLOSE && animationState != ANIMATION_CLOSE && 
			animationState != ANIMATION_STOPPED)
		{
			animationState = ANIMATION_MOVE;
		}
		animationVelocity = 0.0f;
		swipeVelocity = 0.0f;
		currentMotionFingerId = fingerId;
		motionActive = true;
	}
	
	/// <summary>
	/// Setting lastTouchMotionTime to the release time starts the clock that UpdateMainMenu
	/// measures the swipe decay from.
	/// </summary>
	public void HandleTouchEnded(int fingerId, float deltaX, float deltaY, float deltaTime)
	{
		animationVelocityTarget = 0.0f;
		touchEndTime = Time.time;
		animLerpModifier = ANIM_DECAY_LERP_TIME;
		lastTouchMotionTime = Time.time;
		HandleSwipe(deltaX, deltaY, deltaTime);
		motionActive = false;
	}
	
	public void HandleHorizontalSwipe(float deltaX, float deltaY, float deltaTime)
	{
	}
	
	public void HandleVerticalSwipe(float deltaX, float deltaY, float deltaTime)
	{
	}
	
	/// <summary>
	/// Turns the release into a glide velocity from the raw, unscaled deltas: distance times 0.2,
	/// signed by direction, divided by deltaTime, times 2, clamped to plus or minus 2. A 0.3 move
	/// over 0.25 seconds gives 0.48, which glides. A zero deltaTime leaves swipeVelocity unchanged.
	/// </summary>
	private void HandleSwipe(float deltaX, float deltaY, float deltaTime)
	{
		float moveSign = 1.0f;
		moveForward = true;
		if(Mathf.Abs(deltaX) > Mathf.Abs(deltaY))
		{
			if(deltaX > 0)
			{						
				moveSign = -1.0f;
				moveForward = false;
			}
		}
		else
		{
			if(deltaY > 0)
			{
				moveSign = -1.0f;
				moveForward = false;
			}
		}
		if(animationState != ANIMATION_INIT && animationState != ANIMATION_START && 
		   animationState != ANIMATION_START_CLOSE && animationState != ANIMATION_CLOSE && 
			animationState != ANIMATION_STOPPED)
		{
			animationState = ANIMATION_SWIPE;
			
			float moveAmount = moveSign * Mathf.Sqrt(deltaX*deltaX + deltaY*deltaY) * 0.2f;
			animationVelocityTarget = 0.0f;
			if(deltaTime > 0.0f)
			{
				swipeVelocity = (moveAmount/deltaTime)*MENU_SWIPE_MOTION_SMOOTHER;
				if(swipeVelocity > PANEL_END_ANIM)
				{
					swipeVelocity = PANEL_END_ANIM;
				}
				else if(swipeVelocity < -PANEL_END_ANIM)
				{
					swipeVelocity = -PANEL_END_ANIM;
				}
			}
		}
	}
	
	private void PlayMenuPanelAnimation(MenuPanel menuPanel, string clipName, bool forward, bool enableOnPlay, bool disableWhenFinished, bool resetAnimation)
	{
		if(menuPanel != null)
		{
			menuPanel.PlayAnimation(clipName, forward, enableOnPlay, disableWhenFinished, resetAnimation);
		}
	}
	
	private void HandleMenuSelection(string menu_selection_id)
	{
		// Maps a menu entry id to a scene. Unknown ids load nothing but are still recorded below.
		// Single player also marks the first level played and sets level part 1.
		if(menu_selection_id.Equals("MM_SINGLE_PLAYER"))
		{
			// First Level
			if(saveData != null)
			{
				saveData.SetPref("FirstLevelPlayed", true);
				saveData.SetLevelPart(1);
			}
			firstLevelPlayed = saveData.GetPref("FirstLevelPlayed", false);
			StartLevel("DDDLevel3");
		}
		else if(menu_selection_id.Equals("MM_TARGET_PRACTICE"))
		{
			if(saveData != null)
			{
				saveData.SetPref("TargetPracticePlayed", true);
			}
			StartLevel("TargetPractice");
		}
		else if(menu_selection_id.Equals("MM_MULTIPLAYER"))
		{
			// Load MultiPlayer level
			StartLevel("MultiplayerLevel2");
		}
		else if(menu_selection_id.Equals("MM_BOSS_BATTLE"))
		{
			StartLevel("BossLevel2");
		}

		if(analytics != null)
        {
            analytics.recordEvent("MenuSelection", menu_selection_id);
            analytics.recordOneTimeUserMetric("MenuSelection_" + menu_selection_id);
        }
	}
	
	private void HandleLockedSelection(string menu_selection_id)
	{
		// Every locked entry shows the same dialog, whatever its id.
		if(dialogController != null)
		{
			dialogController.ShowDialog("POPUP_LOCKED_COMING_SOON");
		}
	}
	
	public void ShowTutorialResetConfirm()
	{
		if(dialogController != null)
		{
			dialogController.ShowDialog("POPUP_TUTORIAL_RESET");
		}
	}		
	
	private void StartLevel(string levelName)
	{
		// Until the tutorial has been viewed, a level request opens the controls menu and
		// remembers the scene. After that, loading starts once, guarded by launchingLevel.
		if(!launchingLevel)
		{
			if(!tutorialViewed)
			{
				levelToLaunchAfterTutorial = levelName;
				OpenControlsMenu();
			}
			else
			{
				launchingLevel = true;
				StartCoroutine(LoadLevel(levelName));
			}
		}
	}
	
	/// <summary>
	/// Plays the select sound, closes the menu and waits 4 seconds before loading. That is one
	/// second shorter than the 5-second close animation, which ends in Application.Quit.
	/// </summary>
	private IEnumerator LoadLevel(string levelName)
	{
		//Play a sound effect & animations
		if(panelSelectSound != null)
		{
			audio.PlayOneShot(panelSelectSound, AudioListener.volume);
		}
		bool showWantedPoster = ShouldShowWantedPoster(levelName);
		CloseMenu(showWantedPoster);
		
		if(analytics != null)
		{
			analytics.recordScreenView("LoadLevel_" + levelName);
			analytics.recordOneTimeUserMetric("LoadLevel_" + levelName);
		}
		
		//Wait
		yield return new WaitForSeconds(MOVE_TO_FIRST_LEVEL_DELAY - 1.0f);
		StartLoadLevel(levelName);
	}
	
	/// <summary>
	/// Used when the tutorial ends with a level pending. The menu closes, the camera returns from
	/// the controls view after 2 seconds, and the scene loads 2 seconds after that.
	/// </summary>
	private IEnumerator LoadAfterTutorial(string levelName)
	{
		bool showWantedPoster = ShouldShowWantedPoster(levelName);
		CloseMenu(showWantedPoster);
		
		//Wait
		yield return new WaitForSeconds(2.0f);
		
		// Stopping the open clip first leaves the close clip as the one playing.
		menuCamera.animation.Stop(ANIM_OPEN_CONTROLS_MENU);
		menuCamera.animation.Play(ANIM_CLOSE_CONTROLS_MENU);

		yield return new WaitForSeconds(2.0f);
		StartLoadLevel(levelName);
	}
	
	private void StartLoadLevel(string levelName)
	{
		// Shows the Android load progress bar, then loads the scene by name.
		ShowLoadProgressBar(true);
		Application.LoadLevel(levelName);
	}
	
	/// <summary>
	/// Only these two scene names go through the wanted-poster transition.
	/// </summary>
	private bool ShouldShowWantedPoster(string levelName)
	{
		bool showWantedPoster = false;
		if(levelName.Equals("DeadLevel1") || levelName.Equals("DDDLevel3"))
		{
			showWantedPoster = true;	
		}
		return showWantedPoster;
	}
		
	public void OnButtonClicked(GameObject buttonClicked)
	{
		// Buttons are told apart by GameObject name, and clicks are ignored once a level is
		// launching.
		if(!launchingLevel && buttonClicked != null && buttonClicked.name != null)		
		{
			if(buttonClicked.name.Equals(HELP_BUTTON))
			{
				OnHelpButtonClicked();
			}
			else if(buttonClicked.name.Equals(LEADERBOARD_BUTTON))
			{
				OnLeaderboardButtonClicked();
			}
			else if(buttonClicked.name.Equals(ACHIEVEMENTS_BUTTON))
			{
				OnAchievementsButtonClicked();
			}
		}
	}
	
	private void OnHelpButtonClicked()
	{
		if(touchMotionEnabled)
		{
			OpenControlsMenu();
			
			if(analytics != null)
			{
				analytics.recordScreenView("HelpScreen");
				analytics.recordOneTimeUserMetric("HelpScreen");
			}
		}
	}
	
	private void OnLeaderboardButtonClicked()
	{
		if(touchMotionEnabled)
		{
			ShowLeaderboard();
			
			if(analytics != null)
			{
				analytics.recordScreenView("LeaderboardScreen");
				analytics.recordOneTimeUserMetric("LeadboardScreen");
			}
		}
	}
	
	private void OnAchievementsButtonClicked()
	{
		if(touchMotionEnabled)
		{
			ShowAchievements();
			
			if(analytics != null)
			{
				analytics.recordScreenView("AchievementsScreen");
				analytics.recordOneTimeUserMetric("AchievementsScreen");
			}
		}
	}
	
	private void OpenControlsMenu()
	{	
		// Does nothing, including leaving currentMenu unchanged, unless the camera has the open
		// clip. Otherwise it restarts the looping phone motion, resets the phone ease-back, swings
		// the camera and shows only the motion text for the first tutorial step.
		if(menuCamera != null && menuCamera.animation != null && 
				menuCamera.animation[ANIM_OPEN_CONTROLS_MENU] != null)
		{
			if(menuSwitchSound != null)
			{
				audio.PlayOneShot(menuSwitchSound, AudioListener.volume);
			}
			stopMotionControlAnimation = false;
			stopMotionControlAnimLerpTime = 0.0f;
			if(smartphone != null && smartphone.animation != null)
			{
				if(smartphone.animation[ANIM_PHONE_MOTION] != null)
				{
					smartphone.animation[ANIM_PHONE_MOTION].speed = 1.0f;
					smartphone.animation[ANIM_PHONE_MOTION].wrapMode = WrapMode.Loop;
				}
				smartphone.animation.enabled = true;
				smartphone.animation.Play(ANIM_PHONE_MOTION);
			}
			
			menuCamera.animation.Stop();
			menuCamera.animation.Play(ANIM_OPEN_CONTROLS_MENU);
			
			enableObject(controlsTouchText, false);
			enableObject(controlsFireText, false);
			enableObject(controlsReloadText, false);
			enableObject(controlsMotionText, true);
			
			currentMenu = CONTROLS_MENU;
			controlsState = CONTROLS_MOTION;
		}
	}
	
	private void CloseControlsMenu()
	{
		// The first close marks the tutorial viewed and saves that. If a level was waiting, it
		// starts LoadAfterTutorial and sets launchingLevel, which skips the camera return here
		// because that coroutine plays the return itself.
		if(!tutorialViewed)
		{
			tutorialViewed = true;
			if(saveData != null)
			{
				saveData.SetPref("TutorialViewed", true);
			}
			if(levelToLaunchAfterTutorial != null && levelToLaunchAfterTutorial.Length > 0)
			{
				if(controlsClickSound != null)
				{
					audio.PlayOneShot(controlsClickSound, AudioListener.volume);
				}
				StartCoroutine(LoadAfterTutorial(levelToLaunchAfterTutorial));
				launchingLevel = true;
			}
		}
		// Without a pending launch, the camera swings back and the main menu resumes.
		if(!launchingLevel && menuCamera != null && menuCamera.animation != null && 
				menuCamera.animation[ANIM_CLOSE_CONTROLS_MENU] != null)
		{
			if(menuSwitchSound != null)
			{
				audio.PlayOneShot(menuSwitchSound, AudioListener.volume);
			}
			menuCamera.animation.Stop(ANIM_OPEN_CONTROLS_MENU);
			menuCamera.animation.Play(ANIM_CLOSE_CONTROLS_MENU);
						
			currentMenu = MAIN_MENU;
		}	
	}
	
	private void OnControlsMenuClicked()
	{
		// Each tap advances one step. TOUCH freezes the phone and eases its rotation back while
		// the right thumb loops. FIRE ends the thumb loop and loops the left tap. RELOAD loops the
		// phone flick. The fourth tap closes the menu and stops the flick from looping.
		controlsState++;
		
		if(controlsState >= CONTROLS_CLOSE)
		{
			if(smartphone != null && smartphone.animation != null && smartphone.animation[ANIM_FLICK_DOWN] != null)
			{
				smartphone.animation[ANIM_FLICK_DOWN].wrapMode = WrapMode.Once;
			}
			CloseControlsMenu();
		}
		else
		{
			if(controlsClickSound != null)
			{
				audio.PlayOneShot(controlsClickSound, AudioListener.volume);
			}
			
			switch(controlsState)
			{
				case CONTROLS_TOUCH:
					
					if(smartphone != null && smartphone.animation != null && smartphone.animation[ANIM_PHONE_MOTION] != null)
					{
						smartphone.animation[ANIM_PHONE_MOTION].wrapMode = WrapMode.Once;
						smartphone.animation[ANIM_PHONE_MOTION].time = 0.0f;
						// Speed 0 at time 0 holds the phone clip on its first frame.
						smartphone.animation[ANIM_PHONE_MOTION].speed = 0.0f;
						smartphone.animation.Play(ANIM_PHONE_MOTION);
					}
					stopMotionControlAnimation = true;
					
					if(hands != null && hands.animation != null)
					{
						if(hands.animation[ANIM_MOVE_RIGHT_THUMB] != null)
						{
							hands.animation[ANIM_MOVE_RIGHT_THUMB].wrapMode = WrapMode.Loop;
						}
						hands.animation.Play(ANIM_MOVE_RIGHT_THUMB);
					}
				
					enableObject(controlsMotionText, false);
					enableObject(controlsFireText, false);
					enableObject(controlsReloadText, false);
					enableObject(controlsTouchText, true);
				
					break;
				case CONTROLS_FIRE:
					//Play Animation
				
					if(hands != null && hands.animation != null)
					{
						if(hands.animation[ANIM_MOVE_RIGHT_THUMB] != null)
						{
							hands.animation[ANIM_MOVE_RIGHT_THUMB].wrapMode = WrapMode.Once;
						}
						if(hands.animation[ANIM_TAP_LEFT_THUMB] != null)
						{
							hands.animation[ANIM_TAP_LEFT_THUMB].wrapMode = WrapMode.Loop;
						}
						hands.animation.Play(ANIM_TAP_LEFT_THUMB);
					}
				
					enableObject(controlsMotionText, false);
					enableObject(controlsTouchText, false);
					enableObject(controlsReloadText, false);
					enableObject(controlsFireText, true);
				
					break;
				case CONTROLS_RELOAD:
					//Play Animation
				
					if(hands != null && hands.animation != null && hands.animation[ANIM_TAP_LEFT_THUMB] != null)
					{
						hands.animation[ANIM_TAP_LEFT_THUMB].wrapMode = WrapMode.Once;
					}
				
					if(smartphone != null && smartphone.animation != null && smartphone.animation[ANIM_FLICK_DOWN] != null)
					{
						smartphone.animation.enabled = true;
						smartphone.animation[ANIM_FLICK_DOWN].wrapMode = WrapMode.Loop;
						smartphone.animation.Play(ANIM_FLICK_DOWN);
					}
				
					enableObject(controlsMotionText, false);
					enableObject(controlsTouchText, false);
					enableObject(controlsFireText, false);
					enableObject(controlsReloadText, true);
				
					break;
			}
		}
	}
	
	private void enableObject(GameObject objectToEnable, bool enable)
	{
		// SetActive that tolerates a null object.
		if(objectToEnable != null)
		{
			objectToEnable.SetActive(enable);
		}
	}
	
	public float GetTouchSensitivity()
	{
		return touchSensitivity;
	}
	
	public void SetTouchSensitivity(float sensitivity)
	{
		// The new sensitivity applies from the next HandleTouchMovement call and is persisted.
		touchSensitivity = sensitivity;
		if(saveData != null)
		{
			saveData.SetPref("TouchSensitivity", sensitivity);
		}
	}
	
	public float GetSoundVolume()
	{
		return soundVolume;
	}
	
	public void SetSoundVolume(float volume)
	{
		// Sets the global listener volume, rescales the music from its inspector base, then saves.
		soundVolume = volume;
		AudioListener.volume = soundVolume;
		if(backgroundMusicSource != null)
		{
			backgroundMusicSource.volume = backgroundMusicVolume * volume;
		}
		if(saveData != null)
		{
			saveData.SetPref("SoundVolume", volume);
		}
	}
	
	public bool IsVibrationsEnabled()
	{
		return vibrationsEnabled;
	}
	
	public void SetVibrationsEnabled(bool enabled)
	{
		vibrationsEnabled = enabled;
		if(saveData != null)
		{
			saveData.SetPref("VibrationsEnabled", enabled);
		}
	}
	
	public void EnableTouchMotion(bool enable)
	{
		touchMotionEnabled = enable;
	}
	
	private void CheckNativeCodeAvailable()
	{
		// Sets the flag that Start checks before the Android show-game call.
		nativeCodeAvailable = true;
	}
	
	public void OnMainMenuStart()
	{
		// Like each Android bridge method here, this calls a named method on the current Unity
		// player activity and does nothing on other platforms. The query methods return false
		// there.
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (activityClass != null) 
			{
				AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				if (activityObject != null) 
				{
					activityObject.Call("onMainMenuStart");
				}
			}
		}
	}
	
	public bool IsLargeTablet()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (activityClass != null) 
			{
				AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				if (activityObject != null) 
				{
					return activityObject.Call<bool>("isLargeTablet");
				}
			}
		}
		return false;	
	}
	
	public bool IsBeta()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (activityClass != null) 
			{
				AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				if (activityObject != null) 
				{
					return activityObject.Call<bool>("isBeta");
				}
			}
		}
		return false;	
	}
	
	public void ShowLoadProgressBarDelayed(bool show)
	{
		// Applies the setting after 0.3 seconds of scaled time.
		StartCoroutine(ShowLoadProgressBarCoroutine(show));
	}
	
	private IEnumerator ShowLoadProgressBarCoroutine(bool show)
	{
		yield return new WaitForSeconds(0.3f);
		
		ShowLoadProgressBar(show);
	}	

	public void ShowLoadProgressBar(bool show)
	{		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (activityClass != null) 
			{
				AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				if (activityObject != null) 
				{
					activityObject.Call("ShowLoadProgressBar", show);
				}
			}
		}
	}	
	
	//Play Games Generic
	public void UnlockAchievement(string achievementId)
	{
		Debug.Log("Unlock Achievement: " + achievementId);
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (activityClass != null) 
			{
				AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				if (activityObject != null) 
				{
					activityObject.Call("UnlockAchievement", achievementId);
				}
			}
		}
	}

	public void UpdateHighScores()
	{
		//Play Games Specific
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (activityClass != null) 
			{
				AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				if (activityObject != null) 
				{
					activityObject.Call("UpdateHighScores");
				}
			}
		}
	}
	
	public bool ShouldShowLeaderboard()
	{
		//Play Games Specific
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (activityClass != null) 
			{
				AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				if (activityObject != null) 
				{
					return activityObject.Call<bool>("ShouldShowLeaderboard");
				}
			}
		}
		return false;
	}
	
	public void ShowLeaderboard()
	{
		//Play Games Specific
		Debug.Log ("Show Leaderboard");
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (activityClass != null) 
			{
				AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				if (activityObject != null) 
				{
					activityObject.Call("ShowLeaderboard");
				}
			}
		}
	}
	
	public bool ShouldShowAchievements()
	{
		//Play Games Specific
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (activityClass != null) 
			{
				AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				if (activityObject != null) 
				{
					return activityObject.Call<bool>("ShouldShowAchievements");
				}
			}
		}
		return false;
	}
	
	public void ShowAchievements()
	{
		//Play Games Specific
		Debug.Log ("Show Achievements");
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (activityClass != null) 
			{
				AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				if (activityObject != null) 
				{
					activityObject.Call("ShowAchievements");
				}
			}
		}
	}

	public void ShowBannerAd()
	{
		Debug.Log ("Show Banner Ad");
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (activityClass != null) 
			{
				AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				if (activityObject != null) 
				{
					activityObject.Call("showBannerAd");
				}
			}
		}
	}
	
	public void HideBannerAd()
	{
		Debug.Log ("Hide Banner Ad");
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (activityClass != null) 
			{
				AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				if (activityObject != null) 
				{
					activityObject.Call("hideBannerAd");
				}
			}
		}
	}
	
	public void OnShowBannerAd()
	{
		Debug.Log ("On Show Banner Ad");
	}

	public void OnBannerExpanded()
	{
		Debug.Log("On Banner Expanded");
		
		// An expanded banner pauses the game by stopping time; minimizing it resumes.
		PauseGame(true);
	}
	
	public void OnBannerMinimized()
	{
		Debug.Log("On Banner Minimized");
		
		PauseGame(false);
	}
	
	public void PauseGame(bool pause)
	{
		// A time scale of 0 stops Time.deltaTime and Time.time, so menu easing, swipe decay and
		// WaitForSeconds delays all freeze until the game resumes.
		if(pause)
		{
			Time.timeScale = 0;
			isPaused = true;
		}
		else
		{
			Time.timeScale = 1;
			isPaused = false;
		}	
	}
	
	public bool IsPaused()
	{
		return isPaused;
	}
}
