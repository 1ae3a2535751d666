/*
 * Finds the GUI-tagged object at Start and, on OnClick, asks its GUIController to return to the
 * main menu; clicks do nothing if either lookup failed.
 */
using UnityEngine;

public class ReturnToMenuButton : MonoBehaviour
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

    public void OnClick()
    {
        if (guiController != null)
        {
            guiController.ReturnToMainMenu();
        }
    }
}
