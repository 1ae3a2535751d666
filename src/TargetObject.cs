/*
 * A target the player can shoot. Hit scores it through the ScoreKeeper on the "ScoreText" object,
 * floats its points in the score's colour, and starts its reward (a reward list takes its default
 * item while the player holds a critical attack). Targets of the same targetType
 * share a hit count, so multiHitReward pays more for each further hit within the reset time.
 */
using UnityEngine;

public class TargetObject : MonoBehaviour {
	public string targetType = "";				// targets of one type count their hits together.
	public int reward = 0;						// points for a hit when there is no multiHitReward.
	public int[] multiHitReward = new int[0];	// points for the first, second, ... hit of the type.
	public int resetRewardCount = 0;			// hits after which the count starts again, 0 never.
	public bool useTimeModifiers = false;		// whether quick and slow shots change the points.
	public float resetTime = 0;					// seconds between hits after which the count starts again, 0 never.
	public float slowShotTime = 2.0f;
	public float slowShotModifier = 0.5f;
	public float quickShotTime = 0.5f;
	public float quickShotModifier = 2.0f;
	public Transform pointsTextPrefab;			// the floating points text, with a PointsText.
	public RewardController rewardController;	// the reward the hit gives, if any.
	
	private ScoreKeeper scoreKeeper;
	private GUIController guiController;
	
	void Start () {
		GameObject gui = GameObject.FindGameObjectWithTag("GUI");
		if (gui != null) {
			guiController = gui.GetComponent<GUIController>();
		}
		GameObject scoreText = GameObject.FindGameObjectWithTag("ScoreText");
		if (scoreText != null) {
			scoreKeeper = scoreText.GetComponent<ScoreKeeper>();
		}
	}
	
	public float GetResetTime() {
		return resetTime;
	}
	
	public float GetSlowShotTime() {
		return slowShotTime;
	}
	
	public float GetSlowShotModifier() {
		return slowShotModifier;
	}
	
	public float GetQuickShotTime() {
		return quickShotTime;
	}
	
	public float GetQuickShotModifier() {
		return quickShotModifier;
	}
	
	public void Hit() {
		if (scoreKeeper != null) {
			ScoreInfo scoreInfo = scoreKeeper.RecordTargetHitScore(this);
			if (scoreInfo != null && scoreInfo.points > 0 && pointsTextPrefab != null) {
				Transform pointsText = Instantiate(pointsTextPrefab, transform.position, Quaternion.identity) as Transform;
				PointsText text = pointsText.GetComponent<PointsText>();
				if (text != null) {
					text.ShowText("$" + scoreInfo.points, scoreInfo.scoreColor, transform);
				}
			}
		}
		if (rewardController != null) {
			if (guiController != null) {
				rewardController.SetCriticalItem(guiController.HasCriticalAttack());
			}
			rewardController.Init();
			rewardController.Hit();
			rewardController = null;
		}
	}
	
	public void ResetTargetType() {
		if (scoreKeeper != null) {
			scoreKeeper.ResetTargetType(this);
		}
	}
}
