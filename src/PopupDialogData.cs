/*
 * Holds the data for one popup dialog: its identifier, title, two message texts, two images, and
 * whether it has been shown. The parameterless constructor leaves every field at its default, and
 * the other constructor leaves messageShown false.
 */
using UnityEngine;


public class PopupDialogData
{
    public string id;
    public string title;
    public string messageText;
    public string messageText2;

    public Texture imageTexture1;
    public Texture imageTexture2;

    public bool messageShown;

    public PopupDialogData()
    {
    }

    public PopupDialogData(string id, string title, string messageText, string messageText2, 
                           Texture imageTexture1, Texture imageTexture2)
    {
        this.id = id;
        this.title = title;
        this.messageText = messageText;
        this.messageText2 = messageText2;
        this.imageTexture1 = imageTexture1;
        this.imageTexture2 = imageTexture2;
    }    
}
