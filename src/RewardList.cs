using UnityEngine;

/**
	The reward controller that allows multiple rewards to be selected, checked,
	or prioritized.
 */ 
public class RewardList : RewardController
{
	public RewardController[] rewardItems;	// array of reward prefabs to create.  There should always be a 
											// reward that can be given.
	
	public RewardController defaultItem;	// the default reward item.  If the player already has the object
											// and a critical item, use the DefaultItem.
	
	private RewardController rewardItem;	// the chosen reward prefab.
	private GameObject rewardItemObject;	// the reward prefab object
	
	private bool wasAutoHit = false;		// if AutoHit() is called, and the reward item is not yet initialized,
											// we flag it so we can do an AutoHit when the item is instantiated.
	
	private bool useDefaultItem = false;	// override the reward item & use the default because the player has an item already
	private bool criticalItem = false;		// the player is using the critical attack

	
	/**
		Sets whether the sprite is using a critical item.  The critical item is almost always 
		what the player wants in a reward.  But if they player is using a critical item, and
		the critical is chosen (from random selection) then we'll just give them the reward
		they already have.
	 */
	public override void SetCriticalItem(bool criticalItem)
	{
		this.criticalItem = criticalItem;
	}
	
	/**
		Sets the useDefaultItem flag.
	 */
	public override void ShouldUseDefaultItem(bool useDefaultItem)
	{
		this.useDefaultItem = useDefaultItem;
	}
	
	/**
		Initializes the object and randomly chooses the reward..
	 */
	public override void Init()
	{
		// randomly select a reward
		rewardItem = rewardItems[Random.Range(0, rewardItems.Length)];
		
		if (rewardItem != null) {
		
			// if using a critical attack and the reward item does not have a critical attack item,
			// just choose the DefaultItem reward.
			if (criticalItem && rewardItem.inventoryItem != null && !rewardItem.inventoryItem.criticalAttack) {
				useDefaultItem = true;
			}
			
			// if we are told to use the default item, regardless of the reward type,
			// choose it. 
			if (useDefaultItem) {
				if (defaultItem != null) {
					rewardItem = defaultItem;
				}
			}
			
			
			if (rewardItem == null) {
				Debug.Log("Reward Item is null");
			}
			
			// instantiate the reward object and init
			rewardItemObject = Object.Instantiate(rewardItem.gameObject, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
			rewardItem = rewardItemObject.GetComponent<RewardController>();
			if (rewardItem != null) {
				rewardItem.Init();
				
				// if we were told to do an auto hit while 
				// the reward was waiting to init, do it now
				if (wasAutoHit) {
					wasAutoHit = false;
					rewardItem.AutoHit();
				}
			} else {
				Debug.Log("No Reward Item");
			}
		}

	}
	
	/**
		Update is called once per frame.
 	*/
	void Update ()
	{
	}

	/**
		Gets the selected reward item.	
	 */
	public override InventoryItem GetRewardItem()
	{
		if (rewardItem != null) {
			return rewardItem.GetRewardItem();
		}
		
		return null;
	}
	
	/**
		Hits the reward item.
	 */
	public override void Hit()
	{
		if (rewardItem != null) {
			rewardItem.Hit();
		}
	}
	
	/**
		If the reward item is not yet instantiated, this object flags a autoHit.
	 */
	public override void AutoHit()
	{
		if (rewardItem != null) {
			rewardItem.AutoHit();
		} else {
			wasAutoHit = true;
		}		
	}	
}
