using UnityEngine;

/**
	Saves the user's data.
 */
public class SaveData : MonoBehaviour
{
	public const string PREF_TUTORIAL_VIEWED = "TutorialViewed";
	public const string PREF_TARGET_PRACTICE_PLAYED = "TargetPracticePlayed";
	public const string PREF_FIRST_LEVEL_PLAYED = "FirstLevelPlayed";
	public const string PREF_FIRST_LEVEL_WON = "FirstLevelWon";
	
	public const string PREF_VIBRATIONS_ENABLED = "VibrationsEnabled";
	
	public const string PREF_SOUND_VOLUME = "SoundVolume";
	public const string PREF_MUSIC_VOLUME = "MusicVolume";
	
	public const string PREF_DIFFICULTY = "Difficulty";
	public const string PREF_SHOW_FPS = "ShowFPS";
	
	public const string PREF_TOUCH_SENSITIVITY = "TouchSensitivity";
	public const string PREF_PITCH_SENSITIVITY = "PitchSensitivity";
	public const string PREF_ROLL_SENSITIVITY = "RollSensitivity";
	public const string PREF_ORIENTATION_SENSITIVITY = "OrientationSensitivity";
	
	public const string PREF_ORIENTATION_ENABLED = "OrientationEnabled";
	public const string PREF_MOTION_CONTROLS_ENABLED = "MotionControlsEnabled";
	
	public const string PREF_CONTROLS_BUTTON_INFO_SHOWN = "ControlsButtonInfoShown";
	public const string PREF_SWIPE_RIGHT_HINT_SHOWN = "SwipeRightHintShown";
	public const string PREF_RECENTER_HELP_SHOWN = "RecenterHelpShown";
	public const string PREF_DEAD_CARD_USED = "DeadCardUsed";
	
	public const string PREF_BONUS_TARGET_ACHIEVEMENT = "BonusTargetAchievement";
	public const string PREF_DEFEAT_GHOUL_ACHIEVEMENT = "DefeatGhoulAchievement";
	public const string PREF_DEFEAT_SKELETON_ACHIEVEMENT = "DefeatSkeletonAchievement";
	public const string PREF_DEFEAT_HANGEDMAN_ACHIEVEMENT = "DefeatHangedmanAchievement";
	public const string PREF_DEFEAT_COFFIN_TOP_ACHIEVEMENT = "DefeatCoffinTopAchievement";

	public const string PREF_LEVEL_PART = "LevelPart";
	public const string PREF_HIGH_SCORE = "HighScore-";
	public const string PREF_STARS = "NumStars-";
	
	public const string HINT_SAVE_PREFIX = "HintShown-";                                                                         
	private string[] HINTS = new string[]{"HINT_DEAD_CARDS", 
		"HINT_FOLLOW_ARROW", 
		"HINT_INNOCENTS",
		"HINT_RELOAD", 
		"HINT_SKELETONS", 
		"HINT_SPECIAL_ATTACKS", 
		"HINT_STRAFE_ARROWS", 
		"HINT_TARGET_OBJECTS", 
		"HINT_TARGET_PRACTICE", 
		"HINT_TIN_CAN"};
	
	/**
		Called after all the Awake() functions are called.
	*/
	void Start()
	{
	}
	
	/**
		Called once a frame.
	*/
	void Update()
	{
	}
	
	/**
		Set a float pref.
	 */
	public void SetPref(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}
	
	/**
		Get a float pref.
	 */
	public float GetPref(string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(key, defaultValue);
	}
	
	/**
		Set an int pref.
	 */
	public void SetPref(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}
	
	/**
		Get an int pref.
	 */
	public int GetPref(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}
	
	/**
		Set a boolean pref.
	 */
	public void SetPref(string key, bool value)
	{
		// save booleans as ints
		if (value) {
			PlayerPrefs.SetInt(key, 1);
		} else {
			PlayerPrefs.SetInt(key, 0);	
		}
	}
	
	/**
		Get a boolean pref.
	 */
	public bool GetPref(string key, bool defaultValue)
	{
		int defValue = 0;
		if (defaultValue)
		{
			defValue = 1;
		}
		
		int value = PlayerPrefs.GetInt(key, defValue);
		if (value == 0)
		{
			return false;
		}
		
		return true;
	}
	
	/**
		Set a string pref.
	 */
	public void SetPref(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}
	
	/**
		Get a string pref.
	 */
	public string GetPref(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}
	
	/**
		Check if a key exists;
	 */
	public bool HasPref(string key)
	{
		return PlayerPrefs.HasKey(key);
	}
	
	/**
		Delete a pref
 	*/
	public void DeletePref(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}
	
	/**
		Save the prefs
 	*/
	public void SavePrefs()
	{
		PlayerPrefs.Save();
	}
	
	/**
		Reset the tutorial
	 */
	public void ResetTutorial()
	{
		// reset tutorial prefs
		SetPref(PREF_TUTORIAL_VIEWED, false);
		
		SetPref(PREF_CONTROLS_BUTTON_INFO_SHOWN, false);
		SetPref(PREF_SWIPE_RIGHT_HINT_SHOWN, false);
		SetPref(PREF_RECENTER_HELP_SHOWN, false);
		SetPref(PREF_DEAD_CARD_USED, false);
		
		foreach (string hintKey in HINTS)
		{
			SetPref(HINT_SAVE_PREFIX + hintKey, false);
		}
		
		SavePrefs();
	}
	
	/**
		Saves the player's score and stars.
	 */
	public void SaveLevelScore(string levelId, int levelPart, int score, int numStars)
	{
		// mark setting as won
		SetPref(PREF_FIRST_LEVEL_WON, true);
		
		// check score
		int currentScore = GetLevelHighScore(levelId, levelPart);
		if (score > currentScore) 
		{
			SetPref(PREF_HIGH_SCORE + levelId + levelPart, score);
		}
		
		int currentMaxStars = GetLevelStars(levelId, levelPart);
		if (numStars > currentMaxStars)
		{
			SetPref(PREF_STARS + levelId + levelPart, numStars);
		}
		
		SavePrefs();
	}
	
	/**
		Gets the high score for a specific level.
	 */
	public int GetLevelHighScore(string levelId, int levelPart)
	{
		return PlayerPrefs.GetInt(PREF_HIGH_SCORE + levelId + levelPart, 0);
	}
	
	/**
		Gets the num stars a level.
	 */
	public int GetLevelStars(string levelId, int levelPart)
	{
		return PlayerPrefs.GetInt(PREF_STARS + levelId + levelPart, 0);
	}
	
	/**
		Get the current level part we are playing.
	 */
	public int GetLevelPart()
	{
		return GetPref(PREF_LEVEL_PART, 1);
	}
	
	/**
		Sets the current level part.
	 */
	public void SetLevelPart(int levelPart)
	{
		SetPref(PREF_LEVEL_PART, levelPart);
		PlayerPrefs.Save();
	}
}
