/*
 * Runs the in-level HUD and game flow as one component. Awake loads saved preferences and asks the
 * Android activity about the device. Start wires up the player, hint dialog and sensors and begins
 * the current level part, and Update fades the HUD panels and fires timed hints. Level parts,
 * reward, game-over, menu and reload paths run through fades and delayed coroutines that hide the
 * GUI before acting. Setting setters keep a field, its consumer and the saved preference in step,
 * while two-player messages leave through the activity or loop straight back into the matching
 * receive handler.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIController : MonoBehaviour
{
	/// <summary>
	/// Per-component threshold on the aim quaternion; MultiplayerSendAimAngle drops any change
	/// where no component moved by more than this.
	/// </summary>
	private const float MIN_AIM_CHANGE = 0.05f;
	/// <summary>
	/// Per-axis distance, in world units, that the enemy position must move before
	/// MultiplayerSendEnemyPosition sends it again.
	/// </summary>
	private const float MIN_POS_CHANGE = 0.5f;
	/// <summary>
	/// Highest level part. GetNextLevelPart never goes past it, IsLastLevelPart compares against
	/// it, and Start resets any loaded part above it to 1.
	/// </summary>
	private const int MAX_LEVEL_PART = 3;
	
  // Hint Dialog Id's.
  // Make sure to update the hints in the inspector if these are changed
  // Also update in DialogController.
  // Do not change these constants without updating the Dialog Controller hint object
  public const string HINT_DEAD_CARDS = "HINT_DEAD_CARDS";
  public const string HINT_FOLLOW_ARROW = "HINT_FOLLOW_ARROW";
  public const string HINT_INNOCENTS = "HINT_INNOCENTS";
  public const string HINT_RELOAD = "HINT_RELOAD";
  public const string HINT_SKELETONS = "HINT_SKELETONS";
  public const string HINT_SPECIAL_ATTACKS = "HINT_SPECIAL_ATTACKS";
  public const string HINT_STRAFE_ARROWS = "HINT_STRAFE_ARROWS";
  public const string HINT_TARGET_OBJECTS = "HINT_TARGET_OBJECTS";
  public const string HINT_TARGET_PRACTICE = "HINT_TARGET_PRACTICE";
  public const string HINT_TIN_CAN = "HINT_TIN_CAN";
  public const string POPUP_LOCKED_COMING_SOON = "POPUP_LOCKED_COMING_SOON";
  public const string POPUP_TUTORIAL_RESET = "POPUP_TUTORIAL_RESET";
  /// <summary>
  /// Both difficulty constants hold 0.1, so getDefaultDifficulty yields the same value on either
  /// branch until one of them is changed.
  /// </summary>
  public const float  DEFAULT_DIFFICULTY		= 0.1f;
  public const float  TOUCH_SCREEN_DIFFICULTY = 0.1f;
  
  // Set to true for multiplayer, false to side-by-side two player.
  public bool isMultiplayer = false;
  
  /// <summary>
  /// Only one of these two enemies is active in a match. Start hides both, and MultiplayerStartGame
  /// shows the one that matches this device's role and makes it the target of incoming multiplayer
  /// messages.
  /// </summary>
  public GameObject initiatorEnemy;
  public GameObject receiverEnemy;
  public GameObject multiplayerPlayer;
  public Transform receiverFPSStartPos;
  public GameObject firstPersonController;
  /// <summary>
  /// When true, every MultiplayerSend method calls its own receive counterpart directly instead of
  /// the Android activity, so one device handles its outgoing messages as incoming ones.
  /// </summary>
  public bool loopMultiplayerMessages = false;
  public string mainMenuLevel;
  public GUITexture dodgeLeftGUITexture;
  public GUITexture dodgeRightGUITexture;
  public GUITexture cardsButton;
  public Transform cardThrowPoint;
  public GameObject activeItemButton;
  public UILabel itemCounterLabel;
  public GameObject itemThrowPoint;  // Set to Primary Gun barrel
  public InventoryController inventoryController;
  public BulletCounter bulletCounter;
  public GameObject hintDialogObject;
  public GameObject reloadMessage;
  public GameObject tiltPhoneMessage;
  public GameObject rewardScreenObject;
  public GameObject gameOverScreenObject;
  public ItemMessage itemMessage;
  public ControlButtonInfoScreen controlButtonInfoScreen;
  public GameObject controlsButton;
  public GameObject pauseButton;
  public GameObject inventoryButton;
  public GameObject fpsDisplay;
  public GameObject clouds;

  public GameObject hands;
  public GameObject rightHand;
  public UILabel swipeLabel;
  
  // UI Panels
  public UIPanel scorePanel;
  public UIPanel cardCountPanel;
  public UIPanel centerPanel;
  public UIPanel menuButtonPanel;
  public UIPanel pauseButtonPanel;
  public UIPanel healthBarPanel;
  public UIPanel itemMessagePanel;
  public PauseScreen pauseScreen;

  public BackgroundMusic backgroundMusic;
 public bool startMusic;

  /// <summary>
  /// Hint times are seconds after Start. Update shows each hint once that much time has passed, and
  /// a negative value turns that hint off, which the default of -1 does for target practice.
  /// </summary>
  public float showFollowArrowHintTime = 4.5f;
  public float showTargetObjectHintTime = 8.0f;
  public float showTargetPracticeHintTime = -1;
  public float showControlsButtonTime = 12.0f;
  /// <summary>
  /// When false, StartLevelPart leaves the player where they stand instead of moving them to the
  /// part's start pose. StartNextLevelPart clears it, so moving on to the next part continues from
  /// the current spot.
  /// </summary>
  public bool beginAtLevelStart = true;
  
  // List of objects that should not be active when they are running on a low memory device.
  public GameObject[] disableOnLowMemory;

  public bool screenshotMode = false;
  /// <summary>
  /// A value above zero replaces the loaded level part in Awake and is written to the save, so
  /// every load of the scene starts at that part.
  /// </summary>
  public int levelPartOverride = 0;

  public string part1Name = "Good Intentions";
  public string part2Name = "Death Alley";
  public string part3Name = "Boot Hill";

  /// <summary>
  /// Start pose for each part: StartLevelPart sets the controller's world position and local Euler
  /// angles from these and makes the paired target its first movement target.
  /// </summary>
  public Vector3 part1Position;
  public Vector3 part1Rotation;
  public PlayerMovementTarget part1InitialTarget;
  public Vector3 part2Position;
  public Vector3 part2Rotation;
  public PlayerMovementTarget part2InitialTarget;
  public Vector3 part3Position;
  public Vector3 part3Rotation;
  public PlayerMovementTarget part3InitialTarget;
 
  private GameObject playerObject;
  private GameObject multiplayerEnemy;
  private PlayerHealth playerHealth;
  private PlayerFire playerFire;
  private PlayerMovement playerMovement;
  private CardController cardController;
  private EnemyMultiplayerBase multiplayerBase;
  private int enemyCardCount = 0;
  private int enemiesKilled = 0;

  private DialogController hintDialog;
  private RewardScreen rewardScreen;
  private GameOverScreen gameOverScreen;
  private ScreenTransitionController screenTransitionController;
  private GameObject itemButtonObject;
  
  /// <summary>
  /// Damage info last passed to UpdateSpecialBulletCount; a different value makes the counter
  /// redraw in full instead of only changing its number.
  /// </summary>
  private DamageInfo currentBulletDamage;
  /// <summary>
  /// Last aim and position actually sent. The send methods compare new values against these, so
  /// small changes produce no message at all.
  /// </summary>
  private Quaternion lastAimAngle;
  private Vector3 lastEnemyPosition;
  /// <summary>
  /// Parse targets for the string receive handlers; float.TryParse writes 0 into a component whose
  /// text does not parse.
  /// </summary>
  private Quaternion lastReceivedAimAngle;
  private Vector3 lastReceivedEnemyPosition;
  private bool isSessionInitiator;

  /// <summary>
  /// Dodge buttons are bright when highlighted, dim when enabled and nearly transparent at alpha
  /// 0.2 when disabled; the cards button only switches between alpha 0.5 and 0.12.
  /// </summary>
  private static Color DODGE_BUTTON_BRIGHT = new Color(0.9f, 0.84f, 0.84f, 0.5f);
  private static Color DODGE_BUTTON_DIM = new Color(0.55f,0.55f,0.55f,0.5f);
  private static Color DODGE_BUTTON_DISABLED = new Color(0.55f,0.55f,0.55f,0.2f);
  private static Color CARDS_BUTTON_BRIGHT = new Color(0.5f,0.5f,0.5f,0.5f);
  private static Color CARDS_BUTTON_DIM = new Color(0.5f,0.5f,0.5f,0.12f);
  private bool isDodgeLeftEnabled = false;
  private bool isDodgeRightEnabled = false;
  private bool isCardsButtonEnabled = false;
  private bool isGUIVisible = false;
  /// <summary>
  /// False whenever there is no active item with stock. ShowGUI then keeps the item button hidden,
  /// and AddInventoryItem selects the newly added item.
  /// </summary>
  private bool activeItemButtonVisible = true;
  /// <summary>
  /// Guard shared by both swipe coroutines, so a second request while a hand animation runs does
  /// nothing.
  /// </summary>
  private bool playingSwipeAnimation;
  private bool bulletCountVisible = false;
  /// <summary>
  /// Separator reused to split the comma-joined multiplayer payloads for aim and position.
  /// </summary>
  private char[] commaSeparator = new char[] { ',' };

  private SaveData saveData;
  private FlashObject flashReloadMessage;
  private FlashObject flashTiltPhoneMessage;
  private FlashUITexture flashControlsButton;
  private float startTime;
  /// <summary>
  /// Seconds after Start before ShowHintDialog opens any dialog other than the swipe-right hint.
  /// </summary>
  private float minHintDelay = 4.0f;
  
  /// <summary>
  /// Session flags seeded in Start from the saved dialog states. Each becomes true only when its
  /// dialog actually opens, so a refused request is tried again later.
  /// </summary>
  private bool navigationHintDialogShown;
  private bool targetObjectHintDialogShown;
  private bool targetPracticeHintDialogShown;
  private bool tinCanHintShown;
  /// <summary>
  /// HUD fade state. Update moves uiPanelAlpha toward uiPanelsVisible over uiPanelTimeToFade
  /// seconds, and ShowGUI resets uiPanelFadeTime to start each new fade.
  /// </summary>
  private float uiPanelAlpha = 0.0f;
  private float uiPanelFadeTime = 0.0f;
  private float uiPanelTimeToFade = 2.0f;
  private bool uiPanelsVisible = false;
  /// <summary>
  /// Set from the host in Awake; Start sends onStartGame only when it is true.
  /// </summary>
  private bool nativeCodeAvailable = false;
  private bool isPaused = false;
  private bool showFPS = false;
  private TouchMotion touchMotion;
  private AndroidNativeSensors nativeSensors;
  private Analytics analytics;
  private bool vibrationsEnabled = true;
  private float touchSensitivity = 0.5f;
  private float soundVolume = 1.0f;
  private float musicVolume = 0.7f;
  private float pitchSensitivity = 0.5f;
  private float rollSensitivity = 0.5f;
  private float orientationSensitivity = 0.5f;
  private float difficulty = 0.5f;
  private bool orientationEnabled = true;
  private bool motionControlsEnabled = true;
  /// <summary>
  /// Object pool behind SpawnObject, RecycleObject and PreGenerate; each GUIController owns its
  /// own.
  /// </summary>
  private SpawnController spawnController = new SpawnController();
  /// <summary>
  /// One-based level part, loaded from the save in Awake and written back by the paths that change
  /// it.
  /// </summary>
  private int currentLevelPart = 1;
  private bool lowDeviceMemory = false;
  private bool lowPowerDevice = false;
  private bool gyroAvailable = false;
  private int currentGunMaxBullets = 6;
  private bool deadCardUsed = false;
  
  // Achievements
  private bool achievementBonusTarget = false;
  /// <summary>
  /// These flags reset on every scene load, so each achievement is requested at most once per load
  /// and may be requested again on the next.
  /// </summary>
  private bool achievementDefeatGhoul = false;
  private bool achievementDefeatSkeleton = false;
  private bool achievementDefeatHangedman = false;
  private bool achievementDefeatCoffinTop = false;

  private AudioListener audioListener;
  
  // Use awake to check for slow or fast performance with DeviceCheck
  private void Awake()
  {
    // Both components are taken from this same GameObject.
    analytics = GetComponent<Analytics>();
    saveData = GetComponent<SaveData>();
	// Asked of the host before preferences load, so players who never saved a touch sensitivity
	// get a device-specific value; off Android it is 0.5.
	float defaultTouchSensitivity = GetDefaultTouchSensitivity();

    // Load Preferences
    if(saveData != null)
    {
      vibrationsEnabled = saveData.GetPref("VibrationsEnabled", true);
      orientationSensitivity = saveData.GetPref("OrientationSensitivity", 0.5f);
      soundVolume = saveData.GetPref("SoundVolume", 1.0f);
      musicVolume = saveData.GetPref("MusicVolume", 0.7f);
      touchSensitivity = saveData.GetPref("TouchSensitivity", defaultTouchSensitivity);
      pitchSensitivity = saveData.GetPref("PitchSensitivity", 0.5f);
      rollSensitivity = saveData.GetPref("RollSensitivity", 0.5f);
      orientationEnabled = saveData.GetPref("OrientationEnabled", true);
      motionControlsEnabled = saveData.GetPref("MotionControlsEnabled", true);
      difficulty = saveData.GetPref("Difficulty", 0.5f);
      showFPS = saveData.GetPref("ShowFPS", false);
      deadCardUsed = saveData.GetPref("DeadCardUsed", false);
      currentLevelPart = saveData.GetLevelPart();
      // Sound Volume is global
      AudioListener.volume = soundVolume;
      if(backgroundMusic != null)
      {
        backgroundMusic.SetVolume(musicVolume);
      }
      if(fpsDisplay != null)
      {
        fpsDisplay.SetActive(showFPS);
      }
      Debug.Log("Motion Controls Enabled: " + motionControlsEnabled);
    }
    else
    {
		touchSensitivity = defaultTouchSensitivity;
      Debug.LogError ("GUIController: SaveData not found");
    }
    if (levelPartOverride > 0)
    {
      currentLevelPart = levelPartOverride;
      if(saveData != null)
      {
        saveData.SetLevelPart(currentLevelPart);
      }
    }
    // The item button starts hidden when the inventory is empty; SetItemButton shows it again once
    // an item with stock is set.
    if (GetInventoryCount() <= 0)
    {
      activeItemButtonVisible = false;
    }
    
    screenTransitionController = GetComponent<ScreenTransitionController>();
    if(screenTransitionController == null)
    {
      Debug.Log("ScreenTransitionController not found");
    }
    
    if(rewardScreenObject != null)
    {
      rewardScreen = rewardScreenObject.GetComponent<RewardScreen>();
    }

    if(gameOverScreenObject != null)
    {
      gameOverScreen = gameOverScreenObject.GetComponent<GameOverScreen>();
    }
    if (hands != null)
    {
      hands.SetActive(false);
    }
    
    CheckNativeCodeAvailable();
    // CheckDevice must run before the difficulty line below, because getDefaultDifficulty reads
    // gyroAvailable, which CheckDevice sets.
    CheckDevice();
    if (lowPowerDevice)
    {
      foreach (GameObject disableObject in disableOnLowMemory)
      {
        if (disableObject != null)
        {
          disableObject.SetActive(false);
        }
      }
    }
	  
	  // Actively setting difficulty instead of getting it out of saveData file since it defaults to 50%
	  difficulty = getDefaultDifficulty();
	  
    if(saveData != null)
    {
      // Without a gyroscope the orientation setting is read again with a false default, so players
      // who never chose it start with orientation off, while a saved choice is kept.
      if (!gyroAvailable)
      {
        Debug.Log("No Gyro");
        orientationEnabled = saveData.GetPref("OrientationEnabled", false);
      }
		// Written back so that later reads of the Difficulty pref see the value chosen in Awake.
		saveData.SetPref("Difficulty", difficulty);
    }
  }
  
  // Return true if we need to show the swipe for help.
  public bool ShowRecenterHelp()
  {
    // Shown once per save, because the pref is set at once; with no save data it shows whenever no
    // swipe animation is playing. Returns true only when this call started it.
    if (!playingSwipeAnimation && (saveData == null || !saveData.GetPref("RecenterHelpShown", false)))
    {
      PlayHandSwipeSideToSide();
      if(saveData != null)
      {
        saveData.SetPref("RecenterHelpShown", true);
      }
      if(analytics != null)
      {
        analytics.recordOneTimeUserMetric("RecenterHelpShown");
      }
      return true;
    }
    return false;
  }
  
  /// <summary>
  /// Starts the recenter demo as a coroutine, so the caller returns at once while the animation
  /// runs for seven seconds.
  /// </summary>
  public void PlayHandSwipeSideToSide()
	{
	StartCoroutine(PlayHandSwipeSideToSideCoroutine());
	}
  
  private IEnumerator PlayHandSwipeSideToSideCoroutine()
  {
    // Reload-message flashing is suppressed while the hands are up and restored afterwards. The
    // sequence lasts 7 seconds and clears playingSwipeAnimation at its end.
    if (hands != null && !playingSwipeAnimation)
    {
      playingSwipeAnimation = true;
      if (flashReloadMessage != null)
      {
        flashReloadMessage.Surpress(true);
      }
      hands.SetActive(true);
    
      if (rightHand != null && rightHand.animation != null)
      {
        if (swipeLabel != null)
        {
          swipeLabel.text = "swipe to recenter aim";
          swipeLabel.gameObject.SetActive(true);
        }
        rightHand.animation.Play("HandSwipeSideToSide");
      }
      
      yield return new WaitForSeconds (7);
      if(swipeLabel != null)
      {
        swipeLabel.gameObject.SetActive(false);
      }
      hands.SetActive(false);
      if (flashReloadMessage != null)
      {
        flashReloadMessage.Surpress(false);
      }
      playingSwipeAnimation = false;
    }
  }
  
  public void PlayHandSwipeRight()
  {
  	StartCoroutine(PlayHandSwipeRightCoroutine());
  }
  
  private IEnumerator PlayHandSwipeRightCoroutine()
  {
    // Plays the right swipe twice, three seconds apart, and hides everything two seconds later,
    // five seconds in all; without an animated right hand only the two-second wait runs.
    if ((hands != null) && !playingSwipeAnimation)
    {
      playingSwipeAnimation = true;
      if (flashReloadMessage != null)
      {
        flashReloadMessage.Surpress(true);
      }
      hands.SetActive(true);
    
      if (rightHand != null && rightHand.animation != null)
      {
        if(swipeLabel != null)
        {
          swipeLabel.text = "swipe to turn";
          swipeLabel.gameObject.SetActive(true);
        }
        rightHand.animation.Play("HandSwipeRight");
      
        yield return new WaitForSeconds (3);
        rightHand.animation.Play("HandSwipeRight");
      }
      yield return new WaitForSeconds (2);
      if (swipeLabel != null)
      {
        swipeLabel.gameObject.SetActive(false);
      }
      hands.SetActive(false);
      if (flashReloadMessage != null)
      {
        flashReloadMessage.Surpress(false);
      }
      playingSwipeAnimation = false;
    }  
  }
  
  // Bonus Target Achievement
  public void OnBonusTarget()
  {
    // Bonus targets hit in scenes whose name starts with TargetPractice never request this
    // achievement.
    if (!Application.loadedLevelName.StartsWith("TargetPractice") && !achievementBonusTarget)
    {
      UnlockAchievement("ACHIEVEMENT_1");
      achievementBonusTarget = true;
    }
  }
  
  public void OnEnemyKilled(string enemyName)
  {
    // Every kill counts toward enemiesKilled. The name prefix only picks which one-time
    // achievement is requested, e.g. an object named EnemySkeleton(Clone) takes the EnemySkeleton
    // branch.
    enemiesKilled++;
    if (enemyName.StartsWith("EnemyThug"))
    {
      if(!achievementDefeatGhoul)
      {
        UnlockAchievement("ACHIEVEMENT_2");
		achievementDefeatGhoul = true;
      }
    }
    else if (enemyName.StartsWith("EnemySkeleton"))
    {
      if (!achievementDefeatSkeleton)
      {
        UnlockAchievement("ACHIEVEMENT_3");
		achievementDefeatSkeleton = true;
      }
    }
    else if (enemyName.StartsWith("EnemyHangman"))
    {
      if (!achievementDefeatHangedman)
      {
        UnlockAchievement("ACHIEVEMENT_4");
		achievementDefeatHangedman = true;
      }
    }
    else if (enemyName.StartsWith("EnemyCoffinTop"))
    {
      if (!achievementDefeatCoffinTop)
      {
        UnlockAchievement("ACHIEVEMENT_5");
		achievementDefeatCoffinTop = true;
      }
    }
  }
  
  public void ResetEnemiesKilled()
  {
    enemiesKilled = 0;
  }
  /// <summary>
  /// StartLevelPart also zeroes this count, so it covers kills since the current part began.
  /// </summary>
  public int GetEnemiesKilled()
  {
    return enemiesKilled;
  }
	
/// <summary>
/// Unlike GetDefaultDifficulty, this also stores the result in the difficulty field. The
/// touch-screen value applies when any of gyro, orientation or motion controls is missing or off.
/// </summary>
public float getDefaultDifficulty()
	{
		if (!gyroAvailable || !orientationEnabled || !motionControlsEnabled)
		{
			difficulty = TOUCH_SCREEN_DIFFICULTY;
		}
		else
		{
			difficulty = DEFAULT_DIFFICULTY;
		}

		return difficulty;
	}
  
  // Use this for initialization
  private void Start() 
  {
    // Reference time for the hint timers in Update and for minHintDelay in ShowHintDialog.
    startTime = Time.time;
    
    if (currentLevelPart > MAX_LEVEL_PART) //Defensive programming, just in case.
    {
      currentLevelPart = 1;
    }
    if(screenTransitionController != null)
    {
    
      // The fade title pairs the part number with its name, e.g. part 2 shows "Part 2" and
      // part2Name.
      screenTransitionController.FadeIn("Part " + currentLevelPart, GetLevelPartTitle(currentLevelPart), 2.0f);
    }
    EnableDodgeRight(false);
    EnableDodgeLeft(false);
    // Until MultiplayerStartGame picks a role, the initiator enemy is the default target and both
    // enemies stay hidden.
    multiplayerEnemy = initiatorEnemy;
    if (receiverEnemy != null)
    {
      receiverEnemy.SetActive(false);
    }
    if (initiatorEnemy != null)
    {
      initiatorEnemy.SetActive(false);
    }
    
    if (hintDialogObject != null)
    {
      hintDialog = hintDialogObject.GetComponent<DialogController>();
      if (hintDialog != null)
      {   
        if (saveData != null)
        {
          // Saved dialog states are restored before the flags below are read, so hints seen in
          // earlier sessions are not shown again.
          hintDialog.RestoreDialogStates(saveData);
        }
        navigationHintDialogShown = hintDialog.DialogShown(HINT_FOLLOW_ARROW);
        targetObjectHintDialogShown = hintDialog.DialogShown(HINT_TARGET_OBJECTS);
        targetPracticeHintDialogShown = hintDialog.DialogShown(HINT_TARGET_PRACTICE);
        tinCanHintShown = hintDialog.DialogShown(HINT_TIN_CAN);
      }
    }
    
    // Zeroed baselines for change detection. Any unit quaternion has a component at least 0.5 in
    // size, so the first aim update always passes the 0.05 threshold and is sent.
    lastAimAngle = new Quaternion(0,0,0,0);
    lastEnemyPosition = new Vector3(0,0,0);
    lastReceivedAimAngle = new Quaternion(0,0,0,0);
    lastReceivedEnemyPosition = new Vector3(0,0,0);
    
    if (reloadMessage != null)
    {
      flashReloadMessage = reloadMessage.GetComponent<FlashObject>();
    }
    if (tiltPhoneMessage != null)
    {
      flashTiltPhoneMessage = tiltPhoneMessage.GetComponent<FlashObject>();
    }
    if (controlsButton != null)
    {
      flashControlsButton = controlsButton.GetComponent<FlashUITexture>();
    }
    
    // The player is found by the MainCamera tag; health, firing, touch and sensor components are
    // read from that same object.
    playerObject = GameObject.FindGameObjectWithTag("MainCamera");
    if (playerObject != null)
    {
      playerHealth = playerObject.GetComponent<PlayerHealth>();
      playerFire = playerObject.GetComponent<PlayerFire>();
      touchMotion = playerObject.GetComponent<TouchMotion>();
      if (touchMotion != null)
      {
        touchMotion.SetTouchSensitivity(touchSensitivity);
      }
      nativeSensors = playerObject.GetComponent<AndroidNativeSensors>();
      if (nativeSensors != null)
      {
        // With motion aiming off, stored motion aim data is cleared as well.
        nativeSensors.SetMotionAimingEnabled(motionControlsEnabled);
        if (!motionControlsEnabled)
        {
          nativeSensors.ClearMotionAimData();
        }
      }
      // mainCamera supplies the clip planes that bound the raycast in GetTargetInfo.
      mainCamera = playerObject.GetComponent<Camera>(); 
      if (inventoryController != null && inventoryController.activeInventoryItem != null)
      {
        SetItemButton(inventoryController.activeInventoryItem);
      }
    }
    
    // Set sensor sensitivity with any saved values.
    SetPitchSensitivity(pitchSensitivity);
    SetRollSensitivity(rollSensitivity);
    SetOrientationSensitivity(orientationSensitivity);   
    SetOrientationEnabled(orientationEnabled);

    if (firstPersonController != null)
    {
      playerMovement = firstPersonController.GetComponent<PlayerMovement>();
      if (playerMovement == null)
      {
        Debug.Log("Player Movement Not Found");
      }
    }
    
    cardController = GetComponent<CardController>();
    if (cardController != null)
    {
      cardController.SetMultiplayerEnemy(multiplayerEnemy);
    }
    if (multiplayerEnemy != null)
    {
      multiplayerBase = multiplayerEnemy.GetComponent<EnemyMultiplayerBase>();
      if (multiplayerBase == null)
      {
        Debug.Log("EnemyMultiplayerBase not found");
      }
    }
    
    // onStartGame tells the host whether this scene runs as multiplayer, and is skipped when the
    // host reported no native code.
    if (nativeCodeAvailable && (Application.platform == RuntimePlatform.Android))
    {	
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          jo.Call("onStartGame", new object[] {isMultiplayer});
        }
      }  
    }
    if(analytics != null)
    { 
      analytics.recordScreenView("LevelLoaded_" + Application.loadedLevelName + "_" + GetLevelPartTitle());
      analytics.recordOneTimeUserMetric("LevelLoaded_" + Application.loadedLevelName + "_" + GetLevelPartTitle());
    }
    ShowControlsButton();

    // StartLevelPart restores health, shows the GUI and starts movement; OnLevelStart then tells
    // the host the level has begun.
    StartLevelPart(currentLevelPart);
    OnLevelStart();
  }
  
  // Returns the player's forward vector (relative to 0,0,0)
  public Vector3 GetForwardVector()
  {
    if (playerObject != null)
    {
      // TransformDirection turns the camera's local forward into a world direction, unaffected by
      // its position or scale.
      return playerObject.transform.TransformDirection(Vector3.forward);
    }
    return new Vector3(0,0,0);
  }
  
  // Get object in front of the player.
  public HitInfo GetTargetInfo()
  {
    RaycastHit hit;
    Vector3 cameraForward = GetForwardVector();
    
    // The ray runs from the camera along its forward for the depth of its view, e.g. near 0.3 and
    // far 1000 give 999.7 units; nothing hit returns null.
    if(playerObject != null && mainCamera != null && Physics.Raycast(playerObject.transform.position, cameraForward, out hit, mainCamera.farClipPlane - mainCamera.nearClipPlane)) 
    { 
      return new HitInfo(hit);
    }
    return null;
  }

  public void PlaySound(AudioClip sound)
  {
    // Plays through this object's AudioSource with the global listener volume as the clip's scale.
    audio.PlayOneShot(sound, AudioListener.volume);
  }
  
  public void SetBullets(BulletItem bulletItem)
  {
    if (playerFire != null)
    {
      if (itemMessage != null && bulletItem != null)
      {
        // The message shows the bullet name; the second argument is true when the bullets need no
        // reload.
        itemMessage.ShowMessage(bulletItem.itemName, !bulletItem.reloadRequired);
      }
      playerFire.SetBullets(bulletItem);
    }
  }
  
  public int GetCurrentGunMaxBullets()
	{
		return currentGunMaxBullets;
	}
  
  public void UpdateSpecialBulletCount(int newCount, DamageInfo damageInfo)
  {
    if (bulletCounter != null)
    {
      // A hidden counter, or a new damage info, redraws it in full; otherwise only the number
      // changes. E.g. 6 then 5 of one type updates the number, while switching to another type
      // with 3 redraws; 0 or less hides it.
      if (newCount > 0)
      {
        if (!bulletCountVisible || damageInfo != currentBulletDamage)
        {
          bulletCountVisible = true;
          bulletCounter.gameObject.SetActive(true);
          bulletCounter.ShowBulletCount(newCount, damageInfo);
        }
        else
        {
          bulletCounter.UpdateBulletCount(newCount);
        }
      }
      else
      {
        bulletCountVisible = false;
        bulletCounter.UpdateBulletCount(newCount);
        bulletCounter.gameObject.SetActive(false);
      }
    }
    // Stored even when no counter is assigned, so the next comparison still sees the latest damage
    // info.
    currentBulletDamage = damageInfo;
  }
  
  public void ThrowPlayerCard(CardsItem cardsItem)
  {
    if(cardsItem != null && cardController != null)
    {
      DeadCard playerDeadCard = cardController.CreatePlayerDeadCard(cardsItem.faceValue, cardsItem.suit);
      if (playerDeadCard != null)
      {
        // The card is thrown only when the ray hits something; otherwise the created card is not
        // thrown and the dead-card flag stays as it was.
        HitInfo hitInfo = GetTargetInfo();
        if (hitInfo != null)
        {
          cardController.ThrowPlayerCard(playerDeadCard, cardThrowPoint, hitInfo.hit.point);
          
          SetDeadCardUsed(true);
        }
      }
    }
  }
  
  public CardController GetCardController()
  {
    return cardController;
  }
  
	private bool firstUpdate = true;
	/// <summary>
	/// Runs once on the first Update rather than in Start, so the host's load progress bar is
	/// hidden 0.3 seconds after the first frame.
	/// </summary>
	private void OnFirstUpdate()
	{
		ShowLoadProgressBarDelayed(false);
		
		if(startMusic)
		{
			PlayLevelBackgroundMusic();
		}
		
		if(saveData != null && !saveData.GetPref("ControlsButtonInfoShown", false))
		{
		  // The pref is set before the coroutine, so the info screen appears once per save even if
		  // the level is left during its 1.25-second wait.
		  saveData.SetPref("ControlsButtonInfoShown", true);
		  StartCoroutine(ShowControlButtonInfoScreen());
		}
	}
	
  // Update is called once per frame
  private void Update () 
  {   
    if (firstUpdate)
		{
		firstUpdate = false;
		OnFirstUpdate();
		}
		
    if (uiPanelsVisible && (uiPanelAlpha < 1.0f))
    {
      // With uiPanelTimeToFade at 2, each frame adds deltaTime / 2: after one second fadeTime is
      // 0.5 and alpha 0.5. Lerp clamps at 1, so after two seconds alpha stays at 1 and this branch
      // stops.
      uiPanelFadeTime += Time.deltaTime / uiPanelTimeToFade;
      uiPanelAlpha = Mathf.Lerp(0.0f, 1.0f, uiPanelFadeTime);
      SetUIPanelAlpha(uiPanelAlpha);
    }
    else if (!uiPanelsVisible && (uiPanelAlpha > 0.0f))
    {
      uiPanelFadeTime += Time.deltaTime / uiPanelTimeToFade;
      uiPanelAlpha = Mathf.Lerp(1.0f, 0.0f, uiPanelFadeTime);
      SetUIPanelAlpha(uiPanelAlpha);
      // Once fully faded out the pause button is deactivated; ShowGUI(true) activates it again.
      if (uiPanelAlpha == 0.0f && pauseButton != null)
      {
        pauseButton.SetActive(false);
      }
    }
    // Back key shows pause screen.
    if(pauseScreen != null && uiPanelsVisible && uiPanelAlpha >= 1.0f && Input.GetKeyDown(KeyCode.Escape)) 
    { 
      // Escape opens the pause screen only once the HUD has fully faded in, so it does nothing
      // during transitions.
      pauseScreen.showScreen();
    }
    if (hintDialog != null)
    {
      // Each hint is tried only while no dialog is open. The flag takes ShowDialog's result, so a
      // refused dialog is tried again next frame; opening the target-object hint also raises
      // firstTarget.
      if (!navigationHintDialogShown && !hintDialog.IsDialogShowing() && showFollowArrowHintTime >=0 && (Time.time - startTime > showFollowArrowHintTime))
      {
        navigationHintDialogShown = hintDialog.ShowDialog(HINT_FOLLOW_ARROW);
      }
      if (!targetObjectHintDialogShown && !hintDialog.IsDialogShowing() && showTargetObjectHintTime >= 0 && (Time.time - startTime > showTargetObjectHintTime))
      {
        targetObjectHintDialogShown = hintDialog.ShowDialog(HINT_TARGET_OBJECTS);
        firstTarget = true;
      }
      if (showTargetPracticeHintTime >= 0 && !targetPracticeHintDialogShown && !hintDialog.IsDialogShowing() && (Time.time - startTime > showTargetPracticeHintTime))
      {
        targetPracticeHintDialogShown = hintDialog.ShowDialog(HINT_TARGET_PRACTICE);
      }
    }
  }
  
  public void ShowGUI(bool show)
  {
    // isGUIVisible changes at once, while the panels fade over two seconds in Update; the health
    // meter appears one second after showing but hides immediately.
    isGUIVisible = show;
    if(playerHealth != null)
    {
      if(show)
      {
        StartCoroutine(ShowHealthMeterDelayed(show, 1.0f));
      }
      else
      {
        playerHealth.ShowHealthMeter(false, true);
      }
    }
    
    uiPanelFadeTime = 0.0f;
    uiPanelsVisible = show;
    if(show && pauseButton != null)
    {
      pauseButton.SetActive(true);
    }
    if (bulletCounter != null && bulletCounter.gameObject != null)
    {
      // The bullet counter and item button are active only when the GUI is shown and their own
      // flag allows it; & on bools evaluates both sides.
      bulletCounter.gameObject.SetActive(show & bulletCountVisible);
    }
    if (activeItemButton != null && activeItemButton.gameObject != null)
    {
      activeItemButton.gameObject.SetActive(show & activeItemButtonVisible);
    }
  }
  
  private IEnumerator ShowHealthMeterDelayed(bool show, float delay)
  {
    yield return new WaitForSeconds (delay);
    if(playerHealth != null)
    {
      playerHealth.ShowHealthMeter(show, true);
    }
  }
  
  public bool IsGUIVisible()
  {
    return isGUIVisible;
  }
  
  /// <summary>
  /// Applies one alpha to every assigned HUD panel; Update calls this on each frame of a fade.
  /// </summary>
  public void SetUIPanelAlpha(float alpha)
  {
    if (scorePanel != null)
    {
      scorePanel.alpha = alpha;
    }
    if (cardCountPanel != null)
    {
      cardCountPanel.alpha = alpha;
    }
    if(centerPanel != null)
    {
      centerPanel.alpha = alpha;
    }
    if (menuButtonPanel != null)
    {
      menuButtonPanel.alpha = alpha;
    }
    if (pauseButtonPanel != null)
    {
      pauseButtonPanel.alpha = alpha;
    }
    if (healthBarPanel != null)
    {
      healthBarPanel.alpha = alpha;
    }
    if(itemMessagePanel != null)
    {
      itemMessagePanel.alpha = alpha;
    }
  }
  
  private IEnumerator ShowGUIDelayed(bool show, float delay)
  {
    yield return new WaitForSeconds (delay);
    ShowGUI(show);
  }
  
  public void ShowGUI(bool show, float delay)
  {
    // The delay runs on scaled time through WaitForSeconds, so it stops counting while PauseGame
    // holds timeScale at 0.
    StartCoroutine(ShowGUIDelayed(show, delay));
  }
  
  public SaveData GetSaveData()
  {
    return saveData;
  }
  
  public bool IsHintDialogShowing()
  {
    if (hintDialog != null)
    {
      return hintDialog.IsDialogShowing();
    }
    return false;
  }
  
  public bool ShowHintDialog(string dialogId)
  {
    // The HandSwipeRight id opens no dialog: it plays the swipe animation once per save and
    // ignores minHintDelay. Other ids need four seconds since Start and no open dialog; the result
    // says whether anything was shown.
    if (dialogId.Equals("HandSwipeRight"))
    {
      if (saveData == null || !saveData.GetPref("SwipeRightHintShown", false))
      {
        PlayHandSwipeRight();
        if(saveData != null)
        {
          saveData.SetPref("SwipeRightHintShown", true);
        }
        if(analytics != null)
        {
          analytics.recordOneTimeUserMetric("HandSwipeRightHintShown");
        }
        return true;
      }
    }
    else if (hintDialog != null && !hintDialog.IsDialogShowing() && (Time.time - startTime > minHintDelay))
    {
      return hintDialog.ShowDialog(dialogId);
    }
    return false;
  }
  
  public void SetDeadCardUsed(bool deadCardUsed)
  {
    // Written to the save at once, so the flag carries over to later sessions through Awake.
    this.deadCardUsed = deadCardUsed;
    if (saveData != null)
    {
      saveData.SetPref("DeadCardUsed", deadCardUsed);
    }
  }
  
  public bool WasDeadCardUsed()
  {
    return deadCardUsed;
  }
  
  public bool DialogShown(string dialogId)
  {
    if (hintDialog != null)
    {
      return hintDialog.DialogShown(dialogId);
    }
    return false;
  }
  
  public bool FlashReloadMessage()
  {
    if (flashReloadMessage != null)
    {
      // Passes on FlashObject's own result; false when no reload message is assigned.
      return flashReloadMessage.Flash();
    }
    return false;
  }
  
  public void HideReloadMessage()
  {
    if (flashReloadMessage != null)
    {
      flashReloadMessage.Hide();
    }
  }
  
  public void FlashTiltPhoneMessage()
  {
    if (flashTiltPhoneMessage != null)
    {
      flashTiltPhoneMessage.Flash();
    }
  }
  
  public void HideTiltPhoneMessage()
  {
    if (flashTiltPhoneMessage != null)
    {
      flashTiltPhoneMessage.Hide();
    }
  }
  
  public void ShowControlsButton()
  {
    if (controlsButton != null)
    {
      controlsButton.SetActive(true);
    }
    // The object is activated before its FlashUITexture is told to show.
    if (flashControlsButton != null)
    {
      flashControlsButton.Show();
    }
  } 
  
  public void FlashControlsButton()
  {
    if (flashControlsButton != null)
    {
      flashControlsButton.Flash();
    }
  }
  
  public void FlashControlsButton(float delay)
  {
    // Delayed versions of these calls use scaled-time coroutines like the other delayed methods
    // here.
    StartCoroutine(FlashControlsButtonDelayed(delay));
  }
  
  private IEnumerator FlashControlsButtonDelayed(float delay)
  {
    yield return new WaitForSeconds (delay);
    FlashControlsButton();
  } 
  
  public void HideControlsButton()
  {
    if (flashControlsButton != null)
    {
      flashControlsButton.Hide();
    }
    if (controlsButton != null)
    {
      controlsButton.SetActive(false);
    }
  } 
  
  public void HideControlsButton(float delay)
  {
    StartCoroutine(HideControlsButtonDelayed(delay));
  }
  
  private IEnumerator HideControlsButtonDelayed(float delay)
  {
    yield return new WaitForSeconds (delay);
    HideControlsButton();
  }
    
  public void ShowTinCanHint()
  {
    // The flag becomes true only when the hint actually opened, so a call during minHintDelay or
    // while another dialog is open leaves it to be tried again.
    if (!tinCanHintShown)
    {
      tinCanHintShown = ShowHintDialog(HINT_TIN_CAN);
    }
  }
  
  public void SetFirstLevelWon()
  {
    if (saveData != null)
    {
      saveData.SetPref("FirstLevelWon", true);
    }
  }
  public void ShowRewardScreen(int reward)
  {
    // Hands and swipe label are hidden first, even for a dead player, who then gets no reward
    // screen.
    if (hands != null)
    {
      hands.SetActive(false);
    }
    if (swipeLabel != null && swipeLabel.gameObject != null)
    {
      swipeLabel.gameObject.SetActive(false);
    }
    if (playerHealth != null && playerHealth.IsDead())
    {
      return;
    }
    if(currentLevelPart < MAX_LEVEL_PART)
    {
      // Music fades out over two seconds while reward music is queued with the same delay, and the
      // reward screen opens two seconds later.
      screenTransitionController.FadeOutAndIn(0.0f);
      FadeOutMusic(2.0f);
      ShowGUI(false);
      PlayRewardBackgroundMusic(2.0f);
      StartCoroutine(ShowRewardScreenDelayed(2.0f, reward));
    }
    else // Last Level Part Completed
    {
      screenTransitionController.FadeOutAndIn(0.0f);
      FadeOutMusic(2.0f);
      ShowGUI(false, 0.0f);
      PlayRewardBackgroundMusic(2.0f);
      StartCoroutine(ShowRewardScreenDelayed(2.0f, reward));
    }
  }
  
  private IEnumerator ShowRewardScreenDelayed(float delay, int reward)
  {
    yield return new WaitForSeconds (delay);
    if(rewardScreen != null)
    {
      // currentLevelPart still names the part just finished, because StartNextLevelDelayed
      // advances it only later.
      rewardScreen.Show(currentLevelPart, reward);
    }
  }
  
  public void ShowGameOverScreen()
  {
    if (hands != null)
    {
      hands.SetActive(false);
    }
    if (swipeLabel != null && swipeLabel.gameObject != null)
    {
      swipeLabel.gameObject.SetActive(false);
    }
    // Screen fade and GUI hide both wait two seconds, music fades over two seconds, and the
    // game-over screen opens at four seconds.
    screenTransitionController.FadeOutAndIn(2.0f);
    FadeOutMusic(2.0f);
    ShowGUI(false, 2.0f);
    StartCoroutine(ShowGameOverScreenDelayed(4.0f));
  }
  
    private IEnumerator ShowGameOverScreenDelayed(float delay)
  {
    yield return new WaitForSeconds (delay);
    if(gameOverScreen != null)
    {
      gameOverScreen.Show();
    }
  }
  
  public int GetCurrentLevelPart()
  {
    return currentLevelPart;
  }
  
  public void StartLevelPart()
  {
    // Restarts the current part without advancing it; whether the player is moved depends on
    // beginAtLevelStart.
    StartLevelPart(currentLevelPart);
  }
  
  public void StartNextLevelPart()
  {
    // Cleared so that StartLevelPart keeps the player where the finished part left them.
    beginAtLevelStart = false;
    int nextLevelPart = GetNextLevelPart();
    // The transition shows the next part's title at once, while currentLevelPart changes only
    // after the two-second delay.
    screenTransitionController.FadeOutAndIn("Part " + nextLevelPart, GetLevelPartTitle(nextLevelPart), 0.0f);
    ShowGUI(false);
    StartCoroutine(StartNextLevelDelayed(2.0f));
  }
  
  private int GetNextLevelPart()
  {
    // E.g. part 2 gives 3, and part 3 stays 3, so the last part never wraps.
    int nextLevelPart = currentLevelPart + 1;
    if (nextLevelPart > MAX_LEVEL_PART)
    {
      nextLevelPart = MAX_LEVEL_PART;
    }
    return nextLevelPart;
  }
  
  private IEnumerator StartNextLevelDelayed(float delay)
  {
    Debug.Log("StartNextLevelDelayed: " + delay);
    yield return new WaitForSeconds (delay);
    // After the delay the part is advanced, saved, the reward screen hidden and the new part
    // started, in that order.
    currentLevelPart = GetNextLevelPart();
    if(saveData != null)
    {
      saveData.SetLevelPart(currentLevelPart);
    }
    if (rewardScreen != null)
    {
      rewardScreen.Hide();
    }
    StartLevelPart(currentLevelPart);
  }
    
  public void StartLevelPart(int part)
  {
    if (playerHealth != null)
    {
      // Every start restores player health and clears the kill count before the GUI is shown.
      playerHealth.Restart();
    }
    enemiesKilled = 0;
    ShowGUI(true);
    // Repositioning needs beginAtLevelStart, a current movement target and the controller.
    // part1InitialTarget gates all three cases, and parts outside 1 to 3 keep the current pose.
    if (beginAtLevelStart && playerMovement != null && playerMovement.movementTarget != null && firstPersonController != null)
    {
      if(part1InitialTarget != null)
      {
        switch (part)
        {
          case 1:
            firstPersonController.transform.position = part1Position;
            firstPersonController.transform.localEulerAngles = part1Rotation;
            playerMovement.movementTarget = part1InitialTarget;
            break;
          case 2:
            firstPersonController.transform.position = part2Position;
            firstPersonController.transform.localEulerAngles = part2Rotation;
            playerMovement.movementTarget = part2InitialTarget;
            break;
          case 3:
            firstPersonController.transform.position = part3Position;
            firstPersonController.transform.localEulerAngles = part3Rotation;
            playerMovement.movementTarget = part3InitialTarget;
            break;
        }
      }
      if (playerMovement.movementTarget != null && playerMovement.movementTarget.showLevelEnd)
      {
        // Clears the level-end flag on whichever target the player now starts toward.
        playerMovement.movementTarget.showLevelEnd = false;
      }
    }
    // Movement starts 0.1 seconds later on scaled time.
    StartCoroutine(StartMovementDelayed(0.1f));
    if(analytics != null)
    {
      analytics.recordScreenView("StartLevelPart_" + Application.loadedLevelName + "_" + part);
      analytics.recordOneTimeUserMetric("StartLevelPart_" + Application.loadedLevelName + "_" + part);
    }
  }
  
  private IEnumerator StartMovementDelayed(float delay)
  {
    yield return new WaitForSeconds (delay);
    if (playerMovement != null)
    {
      playerMovement.StartMovement();
    }
  }
  
  public bool IsLastLevelPart()
  {
    // True at part 3 or above.
    return (currentLevelPart >= MAX_LEVEL_PART);
  }
  
      public void SetLevelPart(int levelPart)
      {
        // Only records and saves the part; unlike StartNextLevelPart it runs no transition and
        // does not start the part.
        currentLevelPart = levelPart;
        // Save level part progress to device
        if(saveData != null)
        {
          saveData.SetLevelPart(levelPart);
        }
        else
        {
          Debug.Log("GUIController: saveData is null setting saved level part");
        }
      }
  
  public void OnButtonClicked(GameObject buttonObject)
  {
    // Only a button named RestartButton is handled; any other name is ignored.
    if(buttonObject.name.Equals("RestartButton"))
    {
      ReloadLevel();
    }
  }
  
  public void ReturnToMainMenu()
  {
    if(!string.IsNullOrEmpty(mainMenuLevel))
    {
      if (isPaused && pauseScreen != null)
      {
          // An open pause screen is closed first so it does not stay over the loading fade.
          pauseScreen.hideScreen(true);
      }
      FadeOutMusic(2.0f);
      ShowGUI(false);
      if (screenTransitionController != null)
      {
          // A short loading fade; the scene change itself happens three seconds later.
          screenTransitionController.FadeOutLoading(0.5f);
      }
      StartCoroutine(ReturnToMainMenuDelayed(3.0f));
    }
    else
    {
      Debug.LogError("No Main Menu Level Specified");
    }
  }
  
  private IEnumerator ReturnToMainMenuDelayed(float delay)
  {
    yield return new WaitForSeconds (delay);
    if(!string.IsNullOrEmpty(mainMenuLevel))
    {
      // The host hears onLevelEnd and onExitGame before the progress bar and interstitial are
      // requested and the main menu scene loads.
      OnLevelEnd();
      if (Application.platform == RuntimePlatform.Android)
      {	
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        if (jc != null)
        {
          AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
          if (activity != null)
          {
              activity.Call("onExitGame");
          }
        }  
      }
      
      ShowLoadProgressBar(true);
      ShowInterstitial();
      Application.LoadLevel(mainMenuLevel);
    }
    else
    {
      Debug.LogError("No Main Menu Level Specified");
    }
  }
  
  public void ReloadLevel()
  {
     if (isPaused && pauseScreen != null)
    {
      pauseScreen.hideScreen(true);
    }
    FadeOutMusic(2.0f);
    ShowGUI(false);
    if (screenTransitionController != null)
    {
      screenTransitionController.FadeOutLoading(0.5f);
    }
    StartCoroutine(ReloadLevelDelayed(3.0f));
  }
  
  private IEnumerator ReloadLevelDelayed(float delay)
  {
    yield return new WaitForSeconds (delay);
    // Reloads the same scene index, so this component starts fresh and Awake reads the saved level
    // part again.
    Application.LoadLevel(Application.loadedLevel);
  }
  
  public void BrightenDodgeLeftButton(bool brighten)
  {
    if (dodgeLeftGUITexture != null)
    {
      if (brighten)
      {
        // Highlighting also enables the button; un-highlighting dims it but leaves its enabled
        // flag as it was.
        EnableDodgeLeft(true);
        dodgeLeftGUITexture.color = DODGE_BUTTON_BRIGHT;
      }
      else
      {
        dodgeLeftGUITexture.color = DODGE_BUTTON_DIM;
      }
    }
  }
  
  public void BrightenDodgeRightButton(bool brighten)
  {
    if (dodgeRightGUITexture != null)
    {
      if (brighten)
      {
        EnableDodgeRight(true);
        dodgeRightGUITexture.color = DODGE_BUTTON_BRIGHT;
      }
      else
      {
        dodgeRightGUITexture.color = DODGE_BUTTON_DIM;
      }
    }
  }
  
  public void EnableDodgeLeft(Boolean enable)
  {
    if (dodgeLeftGUITexture != null)
    {
      if (enable)
      {
        // Enabling sets the dim colour, not the bright one; the flag is recorded even when no
        // texture is assigned.
        dodgeLeftGUITexture.color = DODGE_BUTTON_DIM;
      }
      else
      {
        dodgeLeftGUITexture.color = DODGE_BUTTON_DISABLED;
      }
    }
    isDodgeLeftEnabled = enable;
  }
  
  public void EnableDodgeRight(Boolean enable)
  {
    if (dodgeRightGUITexture != null)
    {
      if (enable)
      {
        dodgeRightGUITexture.color = DODGE_BUTTON_DIM;
      }
      else
      {
        dodgeRightGUITexture.color = DODGE_BUTTON_DISABLED;
      }
    }
    isDodgeRightEnabled = enable;
  }
  
  public bool IsDodgeLeftEnabled()
  {
    return isDodgeLeftEnabled;
  }
  
  public bool IsDodgeRightEnabled()
  {
    return isDodgeRightEnabled;
  }
  
  public void EnableCardsButton(Boolean enable)
  {
    if (cardsButton != null)
    {
      if (enable)
      {
        // Only the alpha differs between the two states, 0.5 against 0.12.
        cardsButton.color = CARDS_BUTTON_BRIGHT;
      }
      else
      {
        cardsButton.color = CARDS_BUTTON_DIM;
      }
    }
    isCardsButtonEnabled = enable;
  }
  
  public bool IsCardsButtonEnabled()
  {
    return isCardsButtonEnabled;
  }
  
  public bool IsInventoryOpen()
  {
    if (inventoryController != null)
    {
      return inventoryController.IsInventoryOpen();
    }
    return false;
  }
  
  public void SetActiveInventoryItem(InventoryItem inventoryItem)
  {
    if (inventoryController != null)
    {
      inventoryController.activeInventoryItem = inventoryItem;
    }
  }
  
  public int GetInventoryCount()
  {
    if (inventoryController != null)
    {
      return inventoryController.GetInventoryCount();
    }
    return 0;
  }
  
  public bool HasCriticalAttack()
  {
    if (inventoryController != null)
    {
      return inventoryController.HasCriticalAttack();
    }
    return false;
  }
  
  public void SetItemButton(InventoryItem inventoryItem)
  {
    // Only an item with stock replaces the button. The previous button object is deactivated, a
    // new one is made at the button's pose and parented under it so it follows the button.
    if(inventoryItem != null && activeItemButton != null && inventoryItem.itemCount > 0)
    {
      if (itemButtonObject != null)
      {
        itemButtonObject.SetActive(false);
      }
    if (!activeItemButtonVisible)
    {
        activeItemButton.SetActive(true);
        activeItemButtonVisible = true;
    }
      itemButtonObject = inventoryItem.GetItemButton(activeItemButton.transform.position, activeItemButton.transform.rotation);
      if (itemButtonObject != null)
      {
        itemButtonObject.transform.parent = activeItemButton.transform;
      }
      if (activeItemButton.animation != null)
      {
        activeItemButton.animation.Play();
      }
      if (itemCounterLabel != null)
      {
        itemCounterLabel.text = inventoryItem.GetItemCount().ToString();
      }
    }
  }
  
  public void OnItemButttonClicked()
  {
    if (inventoryController != null && inventoryController.activeInventoryItem != null && activeItemButtonVisible)
    {
      InventoryItem item = inventoryController.activeInventoryItem;
      bool activateItem = true;
      // A bullet item is not used while special bullets are at their maximum: it only plays its
      // sound and the counter animation, and no stock is spent.
      if (item is BulletItem && playerFire != null && playerFire.IsMaxSpecialBullets())
      {
        activateItem = false;
        item.PlayActivationSound(this);
        if (bulletCounter != null)
        {
          bulletCounter.PlayCounterAnimation();
        }
      }
      if (activateItem)
      {
        // After activation the count label is refreshed, the button hidden at zero, and the
        // inventory list updated.
        ActiveItem activeItem = item.ActivateItem(this);
        UpdateActiveItemCount();
        inventoryController.UpdateItems();
      }
    }
  }
  
  public void UpdateActiveItemCount()
  {
    InventoryItem activeItem = inventoryController.activeInventoryItem;
    if (activeItem != null)
    {
      int itemInventoryCount = activeItem.GetItemCount();
      // A negative count leaves the label as it was; exactly zero hides the button and clears
      // activeItemButtonVisible.
      if (itemCounterLabel != null && itemInventoryCount >= 0)
      {
        itemCounterLabel.text = itemInventoryCount.ToString();
      }
      if (itemInventoryCount == 0)
      {
        if (activeItemButton != null)
        {
          activeItemButton.SetActive(false);
        }
        activeItemButtonVisible = false;
      }
    }
  }
  
  public void AddInventoryItem(InventoryItem itemToAdd, int itemCount)
  {
    if (inventoryController != null)
    {
      inventoryController.AddInventoryItem(itemToAdd, itemCount);
      // The added item becomes selected only when the button is hidden, so an active item with
      // stock is not replaced.
      if (!activeItemButtonVisible)
      {
          inventoryController.SelectItem(itemToAdd);
      }
      // The animation plays on the inventory button's parent, with every link of that chain
      // checked first.
      if (inventoryButton != null && inventoryButton.transform.parent != null && inventoryButton.transform.parent.gameObject != null && inventoryButton.transform.parent.gameObject.animation != null)
      {
        inventoryButton.transform.parent.gameObject.animation.Play();
      }
    }
  }
  
  private void MultiplayerStartGame(string sessionInitiator)
  {
    // Any role string other than SessionReceiver makes this device the initiator. The receiver is
    // moved to receiverFPSStartPos, turned 180 degrees about Y and has its strafe reversed.
    if (sessionInitiator.Equals ("SessionReceiver"))
    {
      isSessionInitiator = false;
      multiplayerEnemy = receiverEnemy;
      if (initiatorEnemy != null)
      {
        initiatorEnemy.SetActive(false);
      }
      if (firstPersonController != null && receiverFPSStartPos != null)
      {
        firstPersonController.transform.position = receiverFPSStartPos.position;
        firstPersonController.transform.Rotate(new Vector3(0,180,0));
        if (playerMovement != null)
        {
          playerMovement.ReverseStrafe();
        }
      }
      if (receiverEnemy != null)
      {
        receiverEnemy.SetActive(true);
      }
      
      if (multiplayerEnemy != null)
      {
        multiplayerBase = multiplayerEnemy.GetComponent<EnemyMultiplayerBase>();
        if (multiplayerBase == null)
        {
          Debug.Log("EnemyMultiplayerBase not found");
        }
      }
    }
    else // SessionInitiator
    {
      isSessionInitiator = true;
      multiplayerEnemy = initiatorEnemy;
      if (receiverEnemy != null)
      {
        receiverEnemy.SetActive(false);
      }
      if (initiatorEnemy != null)
      {
        initiatorEnemy.SetActive(true);
      }
      if (multiplayerEnemy != null)
      {
        multiplayerBase = multiplayerEnemy.GetComponent<EnemyMultiplayerBase>();
        if (multiplayerBase == null)
        {
          Debug.Log("EnemyMultiplayerBase not found");
        }
      }
    }
    
    if (cardController != null && multiplayerBase != null)
    {
      // The card controller switches its target to the active enemy's model, replacing the enemy
      // object set in Start.
      cardController.SetMultiplayerEnemy(multiplayerBase.GetEnemyModel());
    }
    if (multiplayerPlayer != null)
    {
      // multiplayerPlayer is told the match started only after the role and enemy are set.
      multiplayerPlayer.SendMessage("onMultiplayerStartReceived");
    }
  }
  
  private void MultiplayerReceiveShotHit(string damageString)
  {
    float damageAmount = 0;
    // Unparseable text leaves damage at 0, so only the shot animation runs and no health is lost.
    float.TryParse(damageString, out damageAmount);
    MultiplayerReceiveShotHit(damageAmount);
  }
  
  // Sent by any player's EnemyMultiplayerGun
  public void MultiplayerSendEnemyDamage(float damage)
  {
    // With looping on, the local receive handler runs and nothing reaches the activity.
    if (loopMultiplayerMessages)
    {
      MultiplayerReceiveEnemyDamage(damage);
      return;
    }
    SendMultiplayerMessage("sendEnemyDamageMessage", damage);
  }
  
  public void MultiplayerReceiveEnemyDamage(string damageString)
  {
    float damageAmount = 0;
    // A failed parse passes 0 on.
    float.TryParse(damageString, out damageAmount);
    MultiplayerReceiveEnemyDamage(damageAmount);
  }
  
  public void MultiplayerReceiveEnemyDamage(float damage)
  {
  }
  
  public void MultiplayerShowEnemyDead()
  {
    // The player and the enemy object get the same message name through SendMessage.
    if (multiplayerPlayer != null)
    {
      multiplayerPlayer.SendMessage("onMultiplayerShowEnemyDeadReceived");
    }
    if(multiplayerEnemy != null)
    {
      multiplayerEnemy.SendMessage("onMultiplayerShowEnemyDeadReceived");
    }
  }

  public void MultiplayerSendAimAngle(Quaternion aimAngle)
  {
    // E.g. from (0, 0, 0, 1) to (0.03, 0.06, 0, 1) sends, since y moved 0.06; a move to (0.03,
    // 0.04, 0, 1) would not. The baseline updates only when a message goes out.
    if (Mathf.Abs(aimAngle.x - lastAimAngle.x) > MIN_AIM_CHANGE ||
        Mathf.Abs(aimAngle.y - lastAimAngle.y) > MIN_AIM_CHANGE ||
        Mathf.Abs(aimAngle.z - lastAimAngle.z) > MIN_AIM_CHANGE ||
        Mathf.Abs(aimAngle.w - lastAimAngle.w) > MIN_AIM_CHANGE)
    {
      lastAimAngle = aimAngle;
      if (loopMultiplayerMessages)
      {
        MultiplayerReceiveAimAngle(aimAngle.x, aimAngle.y, aimAngle.z, aimAngle.w);
        return;
      }
      // Payload is x,y,z,w joined by commas, the order MultiplayerReceiveAimAngle reads back.
      SendMultiplayerMessage("sendUpdateAimMessage", aimAngle.x + "," + aimAngle.y + "," + aimAngle.z + "," + aimAngle.w);
    }
  }
  
  public void MultiplayerReceiveAimAngle(string rotationAngle)
  {
    // string order is x,y,z,w
    string[] rotationParts = rotationAngle.Split(commaSeparator);
    // Fewer than four parts are ignored; parts after the fourth are not read.
    if (rotationParts != null && rotationParts.Length >= 4)
    {
      float.TryParse(rotationParts[0], out lastReceivedAimAngle.x);
      float.TryParse(rotationParts[1], out lastReceivedAimAngle.y);
      float.TryParse(rotationParts[2], out lastReceivedAimAngle.z);
      float.TryParse(rotationParts[3], out lastReceivedAimAngle.w);
      MultiplayerReceiveAimAngle(lastReceivedAimAngle.x, lastReceivedAimAngle.y, lastReceivedAimAngle.z, lastReceivedAimAngle.w); 
    }
  }
  
  public void MultiplayerReceiveAimAngle(float x, float y, float z, float w)
  {    
    if (multiplayerBase != null)
    {
      Quaternion rotationAngle = new Quaternion(x,y,z,w);
      multiplayerBase.onMultiplayerReceiveAimAngle(rotationAngle);
    }
  }
  
  public void MultiplayerSendEnemyPosition(Vector3 position)
  {
    // E.g. from (0, 0, 0) a move to (0.3, 0.2, 0.6) sends because z moved 0.6, while (0.3, 0.2,
    // 0.4) does not.
    if (Mathf.Abs(position.x - lastEnemyPosition.x) > MIN_POS_CHANGE || 
        Mathf.Abs(position.y - lastEnemyPosition.y) > MIN_POS_CHANGE ||
        Mathf.Abs(position.z - lastEnemyPosition.z) > MIN_POS_CHANGE)
    {
      lastEnemyPosition = position;
      if (loopMultiplayerMessages)
      {
        MultiplayerReceiveEnemyPosition(position.x, position.y, position.z);
        return;
      }
      SendMultiplayerMessage("sendUpdatePositionMessage", position.x + "," + position.y + "," + position.z);
    }
  }
  
  public void MultiplayerReceiveEnemyPosition(string position)
  {
    // string order is x,y,z
    string[] positionParts = position.Split(commaSeparator);
    // Needs at least x, y and z; shorter payloads are ignored.
    if (positionParts != null && positionParts.Length >= 3)
    {
      float.TryParse(positionParts[0], out lastReceivedEnemyPosition.x);
      float.TryParse(positionParts[1], out lastReceivedEnemyPosition.y);
      float.TryParse(positionParts[2], out lastReceivedEnemyPosition.z);
      MultiplayerReceiveEnemyPosition(lastReceivedEnemyPosition.x, lastReceivedEnemyPosition.y, lastReceivedEnemyPosition.z); 
    }
  }
  
  public void MultiplayerReceiveEnemyPosition(float x, float y, float z)
  {    
    if (multiplayerBase != null)
    {
      multiplayerBase.onMultiplayerReceiveEnemyPosition(new Vector3(x,y,z));
    }
  }
  
  public void MultiplayerSendThrowCard(string card)
  {
    // The card string passes through unchanged in both directions.
    if (loopMultiplayerMessages)
    {
      MultiplayerReceiveThrowCard(card);
      return;
    }
    SendMultiplayerMessage("sendThrowCardMessage", card);
  }
  
  public void MultiplayerReceiveThrowCard(string card)
  {
    if (multiplayerBase != null)
    {
      multiplayerBase.onMultiplayerReceiveEnemyThrowCard(card);
    }
  }
  private void MultiplayerReceiveMessage(string message)
  {
  }
  
  public void MultiplayerSendShotHit(float damage)
  {
    if (loopMultiplayerMessages)
    {
      MultiplayerReceiveShotHit(damage);
      return;
    }
    SendMultiplayerMessage("sendShotHitMessage", damage);
  }
  
  public void MultiplayerReceiveShotHit(float damage)
  {
    // A hit and a miss both play the enemy's shot; damage reaches the player only when it is above
    // zero.
    if (multiplayerBase != null)
    {
      multiplayerBase.onMultiplayerShotFired();
    }
    if (damage >0 && playerHealth != null)
    {
      playerHealth.onMultiplayerHitReceived(damage);
    }
  }
  
  public void MultiplayerSendShotMissed()
  {
    if (loopMultiplayerMessages)
    {
      MultiplayerReceiveShotMissed();
      return;
    }
    SendMultiplayerMessage("sendShotMissedMessage");
  }
  
  public void MultiplayerReceiveShotMissed()
  {
    if (multiplayerBase != null)
    {
      multiplayerBase.onMultiplayerShotFired();
    }
    if (playerHealth != null)
    {
      playerHealth.onMultiplayerMissReceived();
    }
  }
  
    public void MultiplayerSendEnemyDied()
  {
    if (loopMultiplayerMessages)
    {
      MultiplayerReceiveEnemyDied();
      return;
    }
    SendMultiplayerMessage("sendEnemyDiedMessage");
  }
  
  public void MultiplayerReceiveEnemyDied()
  {
    // The opponent's death means this player wins.
    if (multiplayerBase != null)
    {
      multiplayerBase.onMultiplayerReceiveEnemyDied();
    }
    if (playerHealth != null)
    {
      playerHealth.MultiplayerWin();
    }
  }
  
  /// <summary>
  /// Three overloads call the named activity method with no data, a string, or a damage value
  /// truncated to int.
  /// </summary>
  private void SendMultiplayerMessage(string method)
  {
    if (Application.platform == RuntimePlatform.Android)
    {	
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          jo.Call(method);
        }
      }  
    }
  }
  
  public bool IsSessionInitiator()
  {
    return isSessionInitiator;
  }
  
  private void SendMultiplayerMessage(string method, string messageData)
  {
    if (Application.platform == RuntimePlatform.Android)
    {	
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          jo.Call(method, new object[] {messageData});
        }
      }  
    }
  }
  
  private void SendMultiplayerMessage(string method, float damageData)
  {
    if (Application.platform == RuntimePlatform.Android)
    {	
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          // The cast truncates toward zero, e.g. 12.9 becomes 12 and 0.7 becomes 0.
          int damageInt = (int)damageData;
          jo.Call(method, new object[] {damageInt});
        }
      }  
    }
  }
  
    public void StartSensorCalibration()
  {
    if (Application.platform == RuntimePlatform.Android)
    {	
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          jo.Call("startSensorCalibration");
        }
      }  
    }
  }
  
  /// <summary>
  /// The native sensitivity setters forward the value to the activity and do nothing off Android.
  /// </summary>
  public void SetNativePitchSensitivity(float sensitivity)
  {
    if (Application.platform == RuntimePlatform.Android)
    {	
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          jo.Call("setPitchSensitivity", new object[] {sensitivity});
        }
      }  
    }
  }
  
  public void SetNativeRollSensitivity(float sensitivity)
  {
    if (Application.platform == RuntimePlatform.Android)
    {	
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          jo.Call("setRollSensitivity", new object[] {sensitivity});
        }
      }  
    }
  }
  
    public void SetNativeOrientationSensitivity(float sensitivity)
  {
    if (Application.platform == RuntimePlatform.Android)
    {	
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          jo.Call("setOrientationSensitivity", new object[] {sensitivity});
        }
      }  
    }
  }
  
  public void SetNativeOrientationEnabled(bool enabled)
  {
    if (Application.platform == RuntimePlatform.Android)
    {	
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          jo.Call("setOrientationEnabled", new object[] {enabled});
        }
      }  
    }
  }
  
  public int GetDeviceMemoryClass()
  {
    // Returns 0 off Android, which CheckDevice treats as no reading rather than low memory.
    if (Application.platform == RuntimePlatform.Android)
    {  
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          return jo.Call<int>("getMemoryClass");
        }
      }
    }
    return 0;
  }
  
  public float GetDisplayWidthInches()
  {
    // Display size queries return 0 off Android.
    if (Application.platform == RuntimePlatform.Android)
    {  
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          return jo.Call<float>("getDisplayWidthInches");
        }
      }
    }
    return 0.0f;
  }
  
  public float GetDisplayHeightInches()
  {
    if (Application.platform == RuntimePlatform.Android)
    {  
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          return jo.Call<float>("getDisplayHeightInches");
        }
      }
    }
    return 0.0f;
  }
  
  public bool IsXLargeScreen()
  {
    if (Application.platform == RuntimePlatform.Android)
    {  
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          return jo.Call<bool>("isXLargeScreen");
        }
      }
    }
    return false;
  }
  
  public bool IsLowPowerDevice()
  {
    if (Application.platform == RuntimePlatform.Android)
    {  
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          return jo.Call<bool>("isLowPowerDevice");
        }
      }
    }
    return false;
  }

  public float GetDefaultTouchSensitivity()
  {
    // Falls back to 0.5, the same default the setting uses elsewhere.
    if (Application.platform == RuntimePlatform.Android)
    {  
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          return jo.Call<float>("getDefaultTouchSensitivity");
        }
      }
    }
    return 0.5f;
  }
 public bool IsLargeTablet()
  {
    if (Application.platform == RuntimePlatform.Android)
    {  
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          return jo.Call<bool>("isLargeTablet");
        }
      }
    }
    return false;
  }
  public bool IsGyroscopeAvailable()
  {
    if (Application.platform == RuntimePlatform.Android)
    { 
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          return jo.Call<bool>("isGyroscopeAvailable");
        }
      }
    }
    return false;
  }
  
  public bool IsBeta()
  {
    if (Application.platform == RuntimePlatform.Android)
    {  
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          return jo.Call<bool>("isBeta");
        }
      }
    }
    return false;
  }
  
  public String getMarket() 
  {
	// Returns String.Empty off Android.
	if (Application.platform == RuntimePlatform.Android)
	{  
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		if (jc != null)
		{
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			if (jo != null)
			{
				return jo.Call<String>("getMarket");
			}
		}
	}
	return String.Empty;
  }

  public void ShowLoadProgressBarDelayed(bool show)
  {
    // The progress bar call goes out 0.3 seconds later on scaled time.
    StartCoroutine(ShowLoadProgressBarCoroutine(show));
  }
  
  private IEnumerator ShowLoadProgressBarCoroutine(bool show)
  {
    yield return new WaitForSeconds (0.3f);
    ShowLoadProgressBar(show);
  }
  
  public void ShowLoadProgressBar(bool show)
  {
    if (Application.platform == RuntimePlatform.Android)
    { 
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          jo.Call("ShowLoadProgressBar", new object[] {show});
        }
      }
    }
  }
  
  public void onUpdateHighScore()
  {
    Debug.Log("onUpdateHighScore");
    if (Application.platform == RuntimePlatform.Android)
    { 
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          jo.Call("onUpdateHighScore");
        }
      }
    }
  }
  
  public void PostToLeaderboard(string leaderboard, int score)
  {
    Debug.Log("PostToLeaderboard " + leaderboard + ": " + score);
    if (Application.platform == RuntimePlatform.Android)
    { 
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          // Leaderboard id and score go to the activity unchanged; the log line runs on every
          // platform.
          jo.Call("PostToLeaderboard", new object[] {leaderboard, score});
        }
      }
    }
  }
  
  public void UnlockAchievement(string achievementId)
  {
    Debug.Log("Unlock Achievement: " + achievementId);
    if (Application.platform == RuntimePlatform.Android)
    {	
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          // Each call reaches the activity; the one-per-load limit comes from the flags checked by
          // the callers.
          jo.Call("UnlockAchievement", new object[] {achievementId});
        }
      }  
    }
  }
  
  public void OnLevelStart()
  {
    // OnLevelStart and OnLevelEnd bracket the level for the host: Start calls the first, and the
    // return-to-menu path the second.
    if (Application.platform == RuntimePlatform.Android)
    {	
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          jo.Call("onLevelStart");
        }
      }  
    }
  }
  
  public void OnLevelEnd()
  {
    if (Application.platform == RuntimePlatform.Android)
    {	
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          jo.Call("onLevelEnd");
        }
      }  
    }
  }
  
  public void ShowInterstitial()
  {
    Debug.Log("Show Interstitial");
    if (Application.platform == RuntimePlatform.Android)
    {	
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          jo.Call("showInterstitial");
        }
      }  
    }
  }
  
  public void OnShowInterstitial()
  {
    Debug.Log("On Show Interstitial");
  }
  
  public void OnEndInterstitial()
  {
    Debug.Log("On End Interstitial");
  }
   
  private void CheckDevice()
  {
    // E.g. a memory class of 96 marks low memory, while 0 or 128 does not.
    Debug.Log("Check Device");
    lowDeviceMemory = false;
    lowPowerDevice = IsLowPowerDevice();
    if (lowPowerDevice)
    {
      Debug.Log("LPD");
    }
    gyroAvailable = IsGyroscopeAvailable();
    int memoryClass = GetDeviceMemoryClass();
    Debug.Log("Device Memory Class: " + memoryClass);
    if (memoryClass > 0 && memoryClass < 128)
    {
      Debug.Log("Device Has Low Memory");
      lowDeviceMemory = true;
    }
  }
  
  public float GetPitchSensitivity()
  {
    return pitchSensitivity;
  }
  
  public void SetPitchSensitivity (float sensitivity)
  {
    // Each setter stores the field, pushes it to its consumer and persists it, so the order is
    // irrelevant but all three must happen.
    pitchSensitivity = sensitivity;
    if (saveData != null)
    {
      saveData.SetPref("PitchSensitivity", sensitivity);
    }
    if (nativeSensors != null)
    {
      nativeSensors.SetPitchSensitivity(sensitivity);
    }
  }
  
  public float GetRollSensitivity()
  {
    return rollSensitivity;
  }
  
  public void SetRollSensitivity (float sensitivity)
  {
    rollSensitivity = sensitivity;
    if (saveData != null)
    {
      saveData.SetPref("RollSensitivity", sensitivity);
    }
    if (nativeSensors != null)
    {
      nativeSensors.SetRollSensitivity(sensitivity);
    }
  }
  
  public float GetOrientationSensitivity()
  {
    return orientationSensitivity;
  }
  
  public void SetOrientationSensitivity (float sensitivity)
  {
    orientationSensitivity = sensitivity;
    if (saveData != null)
    {
      saveData.SetPref("OrientationSensitivity", sensitivity);
    }
    // Orientation sensitivity goes straight to the activity, not through nativeSensors like the
    // other sensor values.
    SetNativeOrientationSensitivity(sensitivity);
  }
  
  public bool IsOrientationEnabled()
  {
    return orientationEnabled;
  }
  
  public void SetOrientationEnabled (bool enabled)
  {
    orientationEnabled = enabled;
    if (saveData != null)
    {
      saveData.SetPref("OrientationEnabled", enabled);
    }
    if (nativeSensors != null)
    {
      nativeSensors.EnableOrientation(enabled);
    }
  }
  
  public float GetTouchSensitivity()
  {
    return touchSensitivity;
  }
  
  public void SetTouchSensitivity (float sensitivity)
  {
    touchSensitivity = sensitivity;
    if(touchMotion != null)
    {
      touchMotion.SetTouchSensitivity(touchSensitivity);
    }
    if (saveData != null)
    {
      saveData.SetPref("TouchSensitivity", sensitivity);
    }
  }
  
    public float GetSoundVolume()
  {
    return soundVolume;
  }
  
  public void SetSoundVolume (float volume)
  {
    soundVolume = volume;
    // AudioListener.volume is global, so this scales every sound in the scene.
    AudioListener.volume = soundVolume;
    if (saveData != null)
    {
      saveData.SetPref("SoundVolume", volume);
    }
  }
  
  public float GetMusicVolume()
  {
    return musicVolume;
  }
    
  public void SetMusicVolume (float volume)
  {
    musicVolume = volume;
    if (backgroundMusic != null)
    {
      backgroundMusic.SetVolume(musicVolume);
    }
    if (saveData != null)
    {
      saveData.SetPref("MusicVolume", musicVolume);
    }
  }
    
  public float GetDifficulty()
  {
    return difficulty;
  }
    
  public void SetDifficulty (float difficulty)
  {
    this.difficulty = difficulty;
    Debug.Log("Set Difficulty: " + difficulty);
    if(playerHealth != null)
    {
      // Pushed to playerHealth at once and persisted, overriding the value Awake chose until the
      // next load.
      playerHealth.SetDifficulty(difficulty);
    }
    if (saveData != null)
    {
      saveData.SetPref("Difficulty", difficulty);
    }
  }
  
  public float GetDefaultDifficulty()
  {
    // Returns the constant without touching the field, unlike getDefaultDifficulty.
    return DEFAULT_DIFFICULTY;
  }
  public bool IsVibrationsEnabled()
  {
    return vibrationsEnabled;
  }
  
  public void SetVibrationsEnabled(bool enabled)
  {
    vibrationsEnabled = enabled;
    if (saveData != null)
    {
      saveData.SetPref("VibrationsEnabled", enabled);
    }
  }
  
  public bool IsMotionControlsEnabled()
  {
    return motionControlsEnabled;
  } 
  
    public void SetMotionControlsEnabled(bool enabled)
  {
    Debug.Log("Set Motion Controls Enabled: " + enabled);
    motionControlsEnabled = enabled;
    if (nativeSensors != null)
    {
      // Mirrors the Start step that enables or disables motion aiming on nativeSensors.
      nativeSensors.SetMotionAimingEnabled(motionControlsEnabled);
    }
     if (saveData != null)
    {
      saveData.SetPref("MotionControlsEnabled", enabled);
    }
  }
  
  public bool ShowFPS()
  {
    return showFPS;
  }
  
  public void SetShowFPS(bool show)
  {
    showFPS = show;
    if (fpsDisplay != null)
    {
      fpsDisplay.SetActive(showFPS);
    }
    if (saveData != null)
    {
      saveData.SetPref("ShowFPS", show);
    }
  }
  
  private void CheckNativeCodeAvailable()
  {
    // Stays false off Android or if the activity cannot be reached.
    nativeCodeAvailable = false;
    if (Application.platform == RuntimePlatform.Android)
    {  
      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      if (jc != null)
      {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
          nativeCodeAvailable = jo.Call<bool>("nativeCodeAvailable");
        }
      }
    }  
  }
  
  public Analytics getAnalytics()
  {
    return analytics;
  }
  
    public void EnableTouch(bool touchEnabled)
  {
    if (touchMotion != null)
    {
      touchMotion.EnableTouch(touchEnabled);
    }
  }
  
  public void ShowHealthMeter(bool show)
  {
    // Weapon health meter removed
  }
  
 public void PauseDelayed(float delay, bool pause)
  {
    StartCoroutine(PauseDelayedCoroutine(delay, pause));
  }
  
  private IEnumerator PauseDelayedCoroutine(float delay, bool pause)
  {
    yield return new WaitForSeconds (delay);
    PauseGame(pause);
  }
  
  public void PauseGame(bool pause)
  {
    if (pause)
    {
      // A timeScale of 0 also freezes every WaitForSeconds coroutine in this class until the game
      // is unpaused.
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
  private IEnumerator ShowControlButtonInfoScreen()
  {
    // Opens 1.25 seconds after the first frame, following OnFirstUpdate.
    yield return new WaitForSeconds (1.25f);
    if (controlButtonInfoScreen != null)
    {
      controlButtonInfoScreen.showScreen();
    }
  }
  
  public GameObject SpawnObject(GameObject prefab, Vector3 position, Quaternion rotation)
  {
    // Pooling calls pass straight to this component's SpawnController.
    return spawnController.SpawnObject(prefab, position, rotation);
  }
  
  public void RecycleObject(GameObject prefab, GameObject objectToRecycle)
  {
    spawnController.RecycleObject(prefab, objectToRecycle);
  }
  
  public void PreGenerate(GameObject prefab, Vector3 position, Quaternion rotation)
  {
    spawnController.PreGenerate(prefab, position, rotation);
  }

  public bool IsFirstTarget()
  {
    // Raised when the target-object hint opens in Update and lowered by ClearFirstTarget.
    return firstTarget;
  }

  public void ClearFirstTarget()
  {
    firstTarget = false;
  }
  private bool firstTarget = false;
  private Camera mainCamera;
  
  public String GetLevelPartTitle()
  {
    return GetLevelPartTitle(currentLevelPart);
  }
  
  public String GetLevelPartTitle(int levelPart)
  {
    // Parts 1 to 3 map to their inspector names; any other number gives an empty title.
    switch (levelPart)
    {
    case 1:
      return part1Name;
    case 2:
      return part2Name;
    case 3:
      return part3Name;
    default:
      return String.Empty;
    }
  }
  
  public void PlayLevelBackgroundMusic()
  {
    if(backgroundMusic != null)
    {
      backgroundMusic.PlayLevelBackgroundMusic();
    }
  }
  
  public void PlayRewardBackgroundMusic()
  {
    if(backgroundMusic != null)
    {
      backgroundMusic.PlayRewardBackgroundMusic();
    }
  }
  
  public void PlayLevelBackgroundMusic(float delay)
  {
    // The delay overloads pass the delay to BackgroundMusic unchanged.
    if(backgroundMusic != null)
    {
      backgroundMusic.PlayLevelBackgroundMusic(delay);
    }
  }
  
  public void PlayRewardBackgroundMusic(float delay)
  {
    if(backgroundMusic != null)
    {
      backgroundMusic.PlayRewardBackgroundMusic(delay);   
    }
  }
  
  public void StopMusic()
  {
    if(backgroundMusic != null)
    {
      backgroundMusic.Stop();   
    }
  }
  
  public void FadeOutMusic(float fadeTime)
  {
    // No-op when no BackgroundMusic is assigned.
    if(backgroundMusic != null)
    {
      backgroundMusic.FadeOut(fadeTime);   
    }
  }
}
