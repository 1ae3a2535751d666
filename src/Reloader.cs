using UnityEngine;

public class Reloader : MonoBehaviour
{    
    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
	}

    void Reload()
    {
        #pragma warning disable 0618
        Application.LoadLevel("Menu");
        #pragma warning restore 0618
    }
}
