/*
 * Bundles the dialog text and images entered in the inspector into a PopupDialogData during Awake,
 * so the data exists before any Start runs. SetDialogData swaps in another data object and copies
 * its fields back into the public fields. The shown flag lives in the data object, so it follows
 * whichever data was set last.
 */
using UnityEngine;


public class PopupDialog : MonoBehaviour
{
    public string id;
    public string title;
    public string messageText;
    public string messageText2;

    public Texture imageTexture1;
    public Texture imageTexture2;

    private PopupDialogData dialogData;

    // Use this for initialization
    void Awake()
    {
        dialogData = new PopupDialogData(id, title, messageText, messageText2, imageTexture1, imageTexture2);
        if (dialogData == null)
        {
            Debug.Log("Null Data");
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public PopupDialogData GetDialogData()
    {
        return dialogData;
    }

    /// <summary>
    /// The argument must not be null, because its fields are read straight away.
    /// </summary>
    public void SetDialogData(PopupDialogData dialogData)
    {
        this.dialogData = dialogData;
        id = dialogData.id;
        title = dialogData.title;
        messageText = dialogData.messageText;
        messageText2 = dialogData.messageText2;
        imageTexture1 = dialogData.imageTexture1;
        imageTexture2 = dialogData.imageTexture2;
    }

    public void SetMessageShown(bool messageShown)
    {
        if (dialogData != null)
        {
            dialogData.messageShown = messageShown;
        }
    }

    /// <summary>
    /// Reports false whenever there is no data object.
    /// </summary>
    public bool WasMessageShown()
    {
        if (dialogData != null)
        {
            return dialogData.messageShown;
        }
        return false;
    }
}
