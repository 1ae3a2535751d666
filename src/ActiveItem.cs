/*
 * Base for items the player can use: ActivateItem is the virtual entry point, and this version
 * plays activationSound, when one is set, through the supplied GUIController.
 */
using UnityEngine;

/// <summary>
/// ActiveItem is the abstract class for actionable items.  It contains the method used to respond to player
/// interaction, and can optionally play a sound upon activation.
/// </summary>
public abstract class ActiveItem : MonoBehaviour 
{	
	/// <summary>
	/// The sound to play when this item is activated (optional).
	/// </summary>
	public AudioClip activationSound;
	
	
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	/// <summary>
	/// Called when the player activates this item.
	/// </summary>
	/// <param name='guiController'>
	/// The current Instance of GUIController.
	/// </param>
	public virtual void ActivateItem(GUIController guiController)
	{
		/* Play activation sound */
		if (activationSound != null)
		{
			// guiController is only dereferenced when a clip is set, so a null controller works
			// for silent items.
			guiController.PlaySound(activationSound);
		}
	}
}
