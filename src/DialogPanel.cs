/*
 * Unity component holding one boolean open flag that callers set and query through two accessors.
 */
using UnityEngine;

public class DialogPanel : MonoBehaviour {
    /// <summary>
    /// Starts false until SetDialogOpen(true) is called.
    /// </summary>
    private bool dialogOpen = false;

	void Start () {
	
	}
	
	void Update () {
	
	}

    public bool IsDialogOpen()
    {
        return this.dialogOpen;
    }

    public void SetDialogOpen(bool dialogOpen)
    {
        this.dialogOpen = dialogOpen;
    }

}
