using System.Collections.Generic;
using UnityEngine;

/**
	Handles the reward screen at the end of the level.
 */
[RequireComponent(typeof (AudioSource))]
public class RewardScreen : MonoBehaviour
{
	
	public GameObject rewardScreenRoot;			// parent of the ui objects
	public GameObject rewardTextObject;			// text object that displays the dollar value
	public GameObject highScoreTextObject;		// text object that displays a high score message.
	public GameObject starsObject;				// stars that are displayed when the player reaches 1+ routes
	public GameObject fireworksObject;			// fireworks animation displayed when the player reaches 3 routes
	public GameObject bystanderObject;			// 3d model that does a victory dance when the player reaches 3 routes
	public GameObject endOfBetaDialogObject;	// the dialog object that appears after the last level (Rematch)
	
	public AudioClip scoreCountSound;			// the sound that gets play counting up to the reward amount
	
	public string levelId;						// the id of the level.

	public int part1TwoStarScore = 4000;		// Level 1 - 2 star score
	public int part1ThreeStarScore = 6000;		// Level 1 - 3 star score
	public int part2TwoStarScore = 5000;		// Level 2 - 2 star score
	public int part2ThreeStarScore = 7000;		// Level 2 - 3 star score
	public int part3TwoStarScore = 6500;		// Level 3 - 2 star score
	public int part3ThreeStarScore = 9000;		// Level 3 - 3 star score
	
	private int numStars = 1;					// the number of stars the player earned.

	private int reward;							// the reward value
	private LabelText rewardText;				// the reward text object
	private LabelText highScoreText;			// the high score message text object
	private Stars stars;						// the stars object
	private Fireworks fireworks;				// the fireworks object
	private EnemyController bystander;			// the 3d bystander model
	private int rewardState;					// the current reward state

	private const int STATE_INIT = 0;				// what it sounds like...
	private const int STATE_COUNT_SCORE = 1;		// the reward label is counting up
	private const int STATE_SCORE_TO_STARS_DELAY = 2;	// pause before showing the stars
	private const int STATE_SHOW_STARS = 3;			// the stars are appearing
	private const int STATE_STARS_TO_BYSTANDER_DELAY = 4;	// pause before showing the fireworks
	private const int STATE_SHOW_FIREWORKS = 5;		// the fireworks appear
	private const int STATE_FINISHED = 6;				// change for update state. 

	private float rewardCountTime;					// keep track of the time since the reward count started
	private const float timeToCountReward = 2.0f;	// time in seconds to count the full reward
	
	private float timeSinceCountSound;				// keep track of time since the count sound played
	private const float countSoundInterval = 0.1f;	// interval for playing the count sound
	
	private float scoreToStarsTime;					// keep track of time since the count finished
	private const float scoreToStarsDelay = 1.0f;	// time to pause after count finishes before showing stars
													// and update the leaderboard
	
	private float scoreToFireworksTime;	// keep track of the time since the stars were placed, used to
										// show the fireworks after the delay

	private const float scoreToFireworksDelay = 0.9f;	// time to pause per star shown before continuing.

	private int displayedReward;					// the current reward amount after counting.
	
	private SaveData saveData;
	private GameObject gui;
	private GUIController guiController;
	
	private int currentHighScore;
	private int currentMaxStars;
	
	private EndOfBetaDialog endOfBetaDialog;
	
	private bool startingNextLevel;
	
	/**
	
		All the various initialization, get references to the objects we will work with.
	
	 */
	void Awake()
	{
		gui = GameObject.FindGameObjectWithTag("GUI");
		if (gui != null) {
			guiController = gui.GetComponent<GUIController>();
		}
		
		if (rewardTextObject != null) {
			rewardText = rewardTextObject.GetComponent<LabelText>();
		}
		
		if (highScoreTextObject != null) {
			highScoreText = highScoreTextObject.GetComponent<LabelText>();
			highScoreTextObject.SetActive(false);
		}
		
		if (starsObject != null) {
			stars = starsObject.GetComponent<Stars>();
		}
		
		if (fireworksObject != null) {
			fireworks = fireworksObject.GetComponent<Fireworks>();
		}
		
		if (bystanderObject != null) {
			bystander = bystanderObject.GetComponent<EnemyController>();
		}
		
		if (endOfBetaDialogObject != null) {
			endOfBetaDialog = endOfBetaDialogObject.GetComponent<EndOfBetaDialog>();
		}
	}
	
	void Start() 
	{
		if (guiController != null) {
			saveData = guiController.GetSaveData();
			if (saveData != null && levelId != null) {
				currentHighScore = saveData.GetLevelHighScore(levelId, guiController.GetCurrentLevelPart());
				currentMaxStars = saveData.GetLevelStars(levelId, guiController.GetCurrentLevelPart());
			}
		}		
	}
	
	/**
		Called once a frame.  Need to count up to the reward amount, 
		as well as quick check the timers to see if we need to animate the stars,
		update the leaderboards, or animate the fireworks.	
	*/	
	void Update()
	{
		// wait at start
		switch (rewardState)
		{			
			case STATE_COUNT_SCORE:

				// increment score time and count score
				rewardCountTime += Time.deltaTime;
				timeSinceCountSound += Time.deltaTime;
				
				displayedReward = (int)Mathf.Lerp(0, reward, rewardCountTime / timeToCountReward);
				
				rewardText.SetText("$" + displayedReward);

				// check to see if we are done counting
				if (rewardCountTime > timeToCountReward)
				{
					rewardState = STATE_SCORE_TO_STARS_DELAY;
				}
				
				// play score count sound at intervals
				if (scoreCountSound != null)
				{
					if (timeSinceCountSound >= countSoundInterval)
					{
						audio.PlayOneShot(scoreCountSound, AudioListener.volume);
						timeSinceCountSound = 0;
					}
				}
			break;
			
			case STATE_SCORE_TO_STARS_DELAY:
				scoreToStarsTime += Time.deltaTime;
				
				if (scoreToStarsTime > scoreToStarsDelay)
				{
					rewardState = STATE_SHOW_STARS;
				}
			break;
			
			case STATE_SHOW_STARS:
				if (stars != null) {
					stars.ShowStars(numStars);
				}
				rewardState = STATE_STARS_TO_BYSTANDER_DELAY;
			break;
			
			case STATE_STARS_TO_BYSTANDER_DELAY:
				scoreToFireworksTime += Time.deltaTime;
				
				if (scoreToFireworksTime > (scoreToFireworksDelay * numStars))
				{
					// first, check to see if we should show the high score message
					if (reward > 0)
					{
						if (highScoreTextObject != null)
						{
							highScoreTextObject.SetActive(true);
							if (highScoreText != null)
							{
								if (reward > currentHighScore)
								{
									highScoreText.SetText("New High Score !");
								} else {
									highScoreText.SetText("High Score: $" + currentHighScore);
								}
							}
						}
					}
					
					rewardState = STATE_FINISHED;
					
					// show the 3d model dialog
					switch (numStars)
					{
						case 1: // sad idle
							if (bystander != null)
							{
								bystander.SadIdle();
							}
						break;
						case 2: // clapping idle
							if (bystander != null)
							{
								bystander.ClapIdle();
							}
						break;
						case 3: // victory idle
							if (bystander != null)
							{
								bystander.VictoryIdle();
							}
							rewardState = STATE_SHOW_FIREWORKS;
						break;
					}
				}
			break;
			
			case STATE_SHOW_FIREWORKS:
				if (fireworks != null)
				{
					fireworks.ShowFireworks(true);
				}
				rewardState = STATE_FINISHED;
			break;
		}
	}
	
	/**
		Shows the reward screen.  Set the amount, maybe get some numbers for stars,
		start the count up state.
	 */
	public void Show(int levelPart, int reward)
	{
		this.reward = reward;
		startingNextLevel = false;
		
		// calculate stars
		int threeStarScore = part1ThreeStarScore;
		int twoStarScore = part1TwoStarScore;
		if (levelPart == 2)
		{
			threeStarScore = part2ThreeStarScore;
			twoStarScore = part2TwoStarScore;			
		} else if (levelPart == 3)
		{
			threeStarScore = part3ThreeStarScore;
			twoStarScore = part3TwoStarScore;			
		}
		
		if (reward >= threeStarScore)
		{
			numStars = 3;
		} else if (reward >= twoStarScore)
		{
			numStars = 2;
		} else {
			numStars = 1;
		}
		
			
		ActivateRewardScreen(true);
		bool isHighScore = reward > currentHighScore;
		
		if (saveData != null && levelId != null && levelId.Length > 0){
			saveData.SaveLevelScore(levelId, guiController.GetCurrentLevelPart(), reward, numStars);
		}
		
		if (isHighScore) { 
			guiController.onUpdateHighScore();
		} 
		
		switch (levelPart)
		{
			case 1:
				guiController.PostToLeaderboard("LEADERBOARD_1", reward);
			break;
			case 2:
				guiController.PostToLeaderboard("LEADERBOARD_2", reward);
			break;
			case 3:
				guiController.PostToLeaderboard("LEADERBOARD_3", reward);
			break;
		}
	}
	
	/**
		Hides the reward screen.
	 */
	public void Hide() {
		Debug.Log("Hide Reward Screen");
		ActivateRewardScreen(false);
	}
	
	private void ActivateRewardScreen(bool activate) {
		if (activate) {
			rewardScreenRoot.SetActive(true);
		}
		
		rewardText.SetText("$0");
		rewardCountTime = 0;
		timeSinceCountSound = 0;
		
		scoreToStarsTime = 0;
		scoreToFireworksTime = 0;
		displayedReward = 0;
		
		timeSinceCountSound = 0;
		scoreToStarsTime = 0;
		scoreToFireworksTime = 0;
		rewardState = STATE_INIT;
		
		if (fireworks != null)
		{
			fireworks.ShowFireworks(false);
		}
		
		if (bystander != null)
		{
			bystander.ResetModelPositionAndRotation();
			bystander.LeaningIdle();
		}
		
		if (activate) {
			// get level high score
			if (saveData != null && levelId != null) {
				currentHighScore = saveData.GetLevelHighScore(levelId, guiController.GetCurrentLevelPart());
				currentMaxStars = saveData.GetLevelStars(levelId, guiController.GetCurrentLevelPart());
			}
			rewardState = STATE_COUNT_SCORE;
	
			// send analytics
			if (guiController != null) {
				Analytics analytics = guiController.getAnalytics();
				if (analytics != null) {
					analytics.recordEvent("AverageScore", Application.loadedLevelName+"_"+guiController.GetLevelPartTitle(), reward);
							
					analytics.recordEvent("LevelComplete", Application.loadedLevelName+"_"+guiController.GetLevelPartTitle(), 
                        numStars + " stars", reward);
							
					analytics.recordOneTimeUserMetric("LevelComplete_" + Application.loadedLevelName+"_"+guiController.GetLevelPartTitle());
				}
			}
		} else {
			// reset the stars objects for next level
			reward = 0;
			numStars = 1;
			
			if (stars != null) {
				stars.Reset();
			}
			
			if (highScoreTextObject != null) {
				highScoreTextObject.SetActive(false);
			}
			
			rewardScreenRoot.SetActive(false);
		}
	}
	
	/**
		Begin the next level.	
	 */
	private void StartNextLevelPart()
	{
		StartCoroutine(ResetStarsDelayed(1.5f));
		
		startingNextLevel = true;
		
		if (guiController != null) {
			guiController.StartNextLevelPart();			
		}
	}
	
	/**
		Delayed call to reset the stars.
	 */
	private System.Collections.IEnumerator ResetStarsDelayed(float delay)
    {
		yield return new WaitForSeconds(delay);
		
		if (stars != null) {
			stars.Reset();
		}
	}
	
	/**
		Handles button click events
	 */
	public void OnButtonClicked(GameObject buttonObject)
	{
		if (!startingNextLevel)
		{
		
			if (buttonObject.name.Equals("RestartButton"))
			{
				if (guiController != null)
				{
					guiController.ReloadLevel();
					
					// analytics
					Analytics analytics = guiController.getAnalytics();
					if (analytics != null) {
						analytics.recordEvent("Reward Screen", "Restart");
					}
				}
				
			} else if (buttonObject.name.Equals("MenuButton"))
			{
				if (guiController != null)
				{
					guiController.ReturnToMainMenu();
					
					// analytics
					Analytics analytics = guiController.getAnalytics();
					if (analytics != null) {
						analytics.recordEvent("Reward Screen", "Quit");
					}
				}
			} else if (buttonObject.name.Equals("ContinueButton"))
			{
				if (guiController != null)
				{
					// last level?
					if (guiController.IsLastLevelPart())
					{
						guiController.SetLevelPart(1); // reset the level part to level 1
						if (endOfBetaDialog != null) {
							endOfBetaDialog.Show();
						} else 
						{
							guiController.ReturnToMainMenu();
						}
					} else {
						StartNextLevelPart();
					}
					
					// analytics
					Analytics analytics = guiController.getAnalytics();
					if (analytics != null) {
						analytics.recordEvent("Reward Screen", "Continue");
					}
				}
			}
		}
	}
}
