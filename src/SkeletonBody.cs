using UnityEngine;

public class SkeletonBody : MonoBehaviour
{
	private GameObject gui;
	private GUIController guiController;
	
	// Use this for initialization
	void Start ()
	{
		gui = GameObject.FindGameObjectWithTag("GUI");
		if (gui != null)
		{
			guiController = gui.GetComponent<GUIController>();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void WasHit (DamageInfo damageInfo)
	{
		if (damageInfo.damageEffect != null)
		{
			Object.Instantiate(damageInfo.damageEffect, damageInfo.hitPoint, transform.rotation);
		}
		
		// Only show the dialog once
		if (guiController != null && !guiController.DialogShown("HINT_SKELETONS"))
		{
			guiController.ShowHintDialog("HINT_SKELETONS");
		}
	}
}
