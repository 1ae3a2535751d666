/*
 * Keeps a poster hierarchy and reveals it when Show activates wantedPosterRoot; the GUI controller
 * is looked up in Awake.
 */
using UnityEngine;

public class WantedPoster : MonoBehaviour 
{
	public GameObject wantedPosterRoot;
	
	private GameObject gui;
	private GUIController guiController;
	
	private bool activated = false;
	
	// Use this for initialization
	void Awake ()
	{
		gui = GameObject.FindGameObjectWithTag("GUI");
		if (gui != null)
		{
			guiController = gui.GetComponent<GUIController>();
		}
	}
	
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void Show()
	{
		ActivateWantedPoster(true);
	}
	
	private void ActivateWantedPoster(bool activate)
	{
		activated = activate;
		
		wantedPosterRoot.SetActive(activate);
		
	}
}
