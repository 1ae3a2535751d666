using UnityEngine;

/**
	The base class that all rewards extend.
 */
public class RewardController : MonoBehaviour
{

	public int rewardItemCount = 1;			// how many of the reward item to give when collected.
	public InventoryItem inventoryItem;		// the inventory item to give when collected.
	public GameObject rewardModelPrefab;	// the model to display at the target

	public AudioClip rewardFlySound;		// sound played when the reward starts its fly animation.
	public AudioClip rewardHitSound;		// sound played when a reward is hit by a bullet.

	public float modelRotationRate = 100;	// the rate at which the model rotates
	
	private bool autoFly = false;			// whether the reward should automatically start flying when created.
	private bool wasTriggered = false;		// whether the reward has already been hit.
	
	// reward fly animation
	private bool isFlying = false;			// whether the reward should be flying to its target
	private float flyTime = 0;				// starting time for the fly animation
	private GameObject rewardModel = null;	// the reward model
	private Transform rewardFlySource = null;	// source transform for the fly animation
	private Transform rewardFlyTarget = null;	// target transform for the fly animation
	private float rewardFlyDuration = 2.0f;		// the duration of the fly animation
	// end reward fly animation

	private GUIController guiControl;		// reference to the GUIController script.
	
	private RewardController parentController = null;	// reference to the WalkerReward controller.  If not null
									// the reward is a child of a walker, and we should delete it along with the walker.

	/**
		A virtual method for this class.  RewardList will override this to tell itself whether
		it should use the DefaultItem reward if there is a critical attack and the reward does not have
		a critical attack item.
	*/
	public virtual void SetCriticalItem(bool criticalItem)
	{		
	}

	/**
		A virtual method for this class.  RewardList will override this to tell itself whether
		it should always use the DefaultItem reward.
	*/
	public virtual void ShouldUseDefaultItem(bool useDefaultItem)
	{
	}
		
	/**
		Initialize the reward controller.
	*/
	public virtual void Init()
	{
		GameObject guiGameObject = GameObject.FindGameObjectWithTag("GUI");
		if (guiGameObject != null) {
			guiControl = guiGameObject.GetComponent<GUIController>();
		}
		
		GameObject rewardFlyTargetGameObject = GameObject.FindGameObjectWithTag("RewardFlyTarget");
		if (rewardFlyTargetGameObject != null) {
			rewardFlyTarget = rewardFlyTargetGameObject.transform;
		}
		
		if (rewardModelPrefab != null) {
			rewardModel = Object.Instantiate(rewardModelPrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
			rewardModel.transform.parent = gameObject.transform;
		}
		
	}
	
	/**
		Update is called once per frame.  We need it to rotate the model.
	*/
	void Update()
	{
		AnimateModel();
	}

	/**
		Sets the parent controller.  Used by the WalkerRewardController to set itself 
		on it's child reward.
	*/	
	public void SetParentController(RewardController parentController)
	{
		this.parentController = parentController;		
	}
	
	/**
		Rotates the reward model object and, if it is flying, animates it towards the 
		target.
	*/
	public void AnimateModel()
	{
		if (rewardModel != null)
		{
			// rotate
			rewardModel.transform.Rotate(new Vector3(0, Time.deltaTime * modelRotationRate, 0));
			
			// fly towards RewardFlyTarget object
			if (isFlying) {
				float flyTime = Time.time - this.flyTime;
				
				Vector3 newModelPosition = transform.position;
				Quaternion newModelRotation = transform.rotation;
				
				if (flyTime < rewardFlyDuration)
				{
					float percentComplete = flyTime / rewardFlyDuration;

					newModelPosition = Vector3.Lerp(rewardFlySource.position, rewardFlyTarget.position, percentComplete);
					newModelRotation = Quaternion.Euler(0, 180 * percentComplete, 0);					
				} else {
					newModelPosition = rewardFlyTarget.position;
					newModelRotation = Quaternion.identity;
					
					isFlying = false;
				}
				
				transform.position = newModelPosition;
				transform.rotation = newModelRotation;
			}
		}		
	}

	/**
		Gets the reward item that will be given to the player when the animation completes.	
	*/
	public virtual InventoryItem GetRewardItem()
	{
		return inventoryItem;
	}
	
	/**
		Should be called when the reward is hit.
 	*/
	public virtual void Hit()
	{
		if (!autoFly) {
			StartCoroutine(DelayedHit(0.5f));
		}
	}

	/**
		Sets the autoFly flag to true and then calls OnHit() after a short delay.  Should be called when the 
		player obtains the reward, but already had the inventory item.
	*/
	public virtual void AutoHit()
	{
		autoFly = true;
		StartCoroutine(DelayedHit(0.2f));
	}
	
	/**
		A delayed hit method.
	*/	
	private System.Collections.IEnumerator DelayedHit(float delay)
    {
        yield return new WaitForSeconds(delay);
		OnHit();
    }	
	
	/**
		Performs actions when the reward is hit.
 	*/
	public virtual void OnHit()
	{
		// make sure we were not already hit
		if (!wasTriggered)
		{
			wasTriggered = true;
			
			if (!autoFly) {
				if (rewardHitSound != null && guiControl != null) {
					guiControl.PlaySound(rewardHitSound);
				}
			}
			
			ShowRewardFlyAnimation();
		}
	}
	
	/**
		Begins the reward fly animation.
 	*/
	public virtual void ShowRewardFlyAnimation()
	{
		StartCoroutine(RewardAnimation());
	}
	
	/**
		Plays the reward fly (when the reward starts flying) sound.
	*/
	public void PlayRewardFlySound(GUIController guiController) 
	{
		if (rewardFlySound != null && guiController != null) {
			guiController.PlaySound(rewardFlySound);
		}
	}
	
	/**
		Animates the reward towards the target at the player's position, waits for 1 second,
		then sends the reward to the player.	
	*/
	private System.Collections.IEnumerator RewardAnimation()
	{		
		yield return new WaitForSeconds(0.5f);
		if (rewardModel != null) {
			rewardFlySource = this.gameObject.transform;
			
			flyTime = Time.time;
			isFlying = true;
		}
		
		PlayRewardFlySound(guiControl);
		
		yield return new WaitForSeconds(1f);

		InventoryItem inventoryItem = GetRewardItem();
		if (inventoryItem != null && guiControl != null)
		{
			guiControl.AddInventoryItem(inventoryItem, rewardItemCount);
		}
		
		yield return new WaitForSeconds(0.5f);
		if (parentController != null) {
			Destroy(parentController.gameObject);
			parentController = null;
		}
		
		Destroy(gameObject);
	}
}
