using System;
using System.Collections;
using UnityEngine;

/**
	Keeps track of the player's score for the level.
*/
public class ScoreKeeper : MonoBehaviour
{
	public UILabel shadowLabel;			// the shadow UILabel that displays the score (backround)
	private UILabel scoreLabel;			// the UILabel that displays the score (foreground)
	
	private int score = 0;						// the player's current score
	private int displayedScore = 0;				// the displayed score
	private int lastScore = 0;					// the score the count starts from
	
	private const float timeToCountScore = 0.5f;	// time to count up to the new score
	private float scoreCountTime = 0;				// time since the count started
	
	private Hashtable targetsHit = new Hashtable();
		
	/**
		Initialize references.
	 */
	void Start()
	{
		scoreLabel = GetComponent<UILabel>();
		if (scoreLabel != null)
		{
			scoreLabel.text = "$0";
		}
		
		if (shadowLabel != null)
		{
			shadowLabel.text = "$0";
		}
	}
	
	/**
		Update the score labels, counting up from the last score to the current score.
	 */
	void Update()
	{
		if (displayedScore != score)
		{		
			scoreCountTime += Time.deltaTime;
			displayedScore = (int)Mathf.Lerp(lastScore, score, scoreCountTime / timeToCountScore);
			
			string displayedText = "$" + displayedScore;
			if (scoreLabel != null) {
				scoreLabel.text = displayedText;
			}
			if (shadowLabel != null) {
				shadowLabel.text = displayedText;
			}
			
			if (displayedScore == score) {
				lastScore = score;
				scoreCountTime = 0;
			}
		}
	}
	
	/**
		Add to the score
	 */
	public void AddToScore(int amountToAdd)
	{
		lastScore = score;
		score += amountToAdd;
		if (score < 0)
		{
			score = 0;
		}
		
		scoreCountTime = 0;
	}

	/**
		Reset targetType.
	 */
	public void ResetTargetType(TargetObject targetObject)
	{
		if (targetObject != null && targetObject.targetType != String.Empty)
		{
			TargetHitInfo targetHitInfo = (TargetHitInfo)targetsHit[targetObject.targetType];
			if (targetHitInfo != null)
			{
				targetsHit[targetObject.targetType] = null;
			}	
		}
	}
	
	/**
		Calculates the score.
	 */
	public ScoreInfo RecordTargetHitScore(TargetObject targetObject)
	{
		if (targetObject != null)
		{
			// default reward
			int reward = targetObject.reward;
			float slowModifier = 1.0f;
			Color color = Color.green;
			
			// check to see if the target can give 
			// multiple rewards
			if (targetObject.multiHitReward.Length > 0)
			{				
				// start at 1 to repeat the first reward.
				int hitCount = 1;
				
				// check to see if the target type has any hits tracked
				if (targetObject.targetType != String.Empty)
				{
					// see if hit count exists for the target type
					TargetHitInfo targetHitInfo = (TargetHitInfo)targetsHit[targetObject.targetType];
					if (targetHitInfo != null)
					{
						// increment hit count
						hitCount += targetHitInfo.count;
						targetHitInfo.count = hitCount;
						
						// calculate the time between shots
						float timeBetweenShots = Time.time - targetHitInfo.timestamp;
						
						// update the time stamp of the last shot for the next shot
						targetHitInfo.timestamp = Time.time;
						
						// get the reset period for the target
						float resetTime = targetObject.GetResetTime();
						
						// check to see if we should reset the 
						// hit count for target type.
						if (resetTime > 0 && timeBetweenShots >= resetTime)
						{
							// store a new target hit info object with the reset count.
							ResetTargetType(targetObject);
							
							// reset now, we'll take the time of the last shot as
							// the stamp for the first shot of a new sequence.
							hitCount = 1;
							targetsHit[targetObject.targetType] = new TargetHitInfo(hitCount, Time.time);						
						} else {
							// check our quick/slow time modifiers to see if our time intervals
							// are fast or slow.

							if (targetObject.useTimeModifiers)
							{
								if (timeBetweenShots >= targetObject.GetSlowShotTime())
								{
									slowModifier = targetObject.GetSlowShotModifier();
									color = Color.yellow;
								} else if (timeBetweenShots <= targetObject.GetQuickShotTime())
								{
									slowModifier = targetObject.GetQuickShotModifier();	
									color = Color.blue;
								}
							}
						}
					} else {
						// store a new target hit info object with a hit count of 1.
						targetsHit[targetObject.targetType] = new TargetHitInfo(hitCount, Time.time);
					}
				}
				
				// check to see if we shoud reset the targetType, our reset reward count
				// should only fire if we can check our hits by time as well as hit counts
				// because the hit count needs a timestamp reference to know what targets
				// hits count with each other.
				if (targetObject.resetRewardCount > 0 && hitCount >= targetObject.resetRewardCount)
				{
					ResetTargetType(targetObject);
				}
				
				// if we have gone passed the number of rewards we have for 
				// a multi hit, we just repeat the last reward.
				if (hitCount > targetObject.multiHitReward.Length)
				{
					hitCount = targetObject.multiHitReward.Length;
				}
				
				// get the reward for the current number of hits
				reward = targetObject.multiHitReward[hitCount - 1];
			}
			
			// if the reward is greater than 0, do the lame int cast.
			if (reward > 0)
			{
				AddToScore((int)(reward * slowModifier));
			}
			return new ScoreInfo((int)(reward * slowModifier), color);
		}
		return null;
	}
	
	/**
		Gets the current score.
	 */
	public int GetScore()
	{
		return score;
	}

	/**
		Resets the score and displayed score.
	 */
	public void ResetScore()
	{
		score = 0;
		displayedScore = 0;
		lastScore = 0;
		
		if (scoreLabel != null) {
			scoreLabel.text = "$0";
		}
		
		if (shadowLabel != null) {
			shadowLabel.text = "$0";
		}
	}
}
