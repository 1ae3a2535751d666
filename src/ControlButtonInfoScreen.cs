/*
 * Slides an info panel in and out by setting the time of its PanelSlideIn and PanelSlideOut clips
 * by hand, using real time, which Time.timeScale doesn't affect. showScreen and hideScreen only
 * set up state and move screenState; Update then carries it from opening to open, or from closing
 * to closed. A DialogPanel on the panel is marked open, and is checked so this screen won't open
 * over another dialog. On open the GUIController turns touch off and is asked to pause; a close
 * with unPause restores both.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))] 
public class ControlButtonInfoScreen : MonoBehaviour 
{
	public GameObject screenPanel;
	public GameObject screenRoot;
	
	public AudioClip openSound;
	public AudioClip closeSound;
	
	private string ANIM_SLIDE_IN = "PanelSlideIn";
	private string ANIM_SLIDE_OUT = "PanelSlideOut";
	private const int SCREEN_STATE_CLOSED = 0;
	private const int SCREEN_STATE_OPENING = 1;
	private const int SCREEN_STATE_OPEN = 2;
	private const int SCREEN_STATE_CLOSING = 3;
	private const float SLIDE_IN_SPEED = 1f;
	private const float SLIDE_OUT_SPEED = 1f;
	private float SHOW_SCREEN_DELAY = 0.5f;
	
	bool screenVisible = false;
	
	private GameObject gui;
	private GUIController guiController = null;
	private DialogPanel dialogPanel = null;
	private int screenState;
	private float slideInAnimPos;
	private float slideOutAnimPos;
	private float slideInLength;
	private float slideOutLength;
	private float lastTime;
	
	/// <summary>
	/// Set when a pause is requested, so repeated showScreen calls don't request it again; only
	/// hideScreen(true) clears it.
	/// </summary>
	private bool paused = false;
	
	// Use this for initialization
	void Start () 
	{
		// Seeds lastTime so the first frame's delta isn't the whole time since startup.
		lastTime = Time.realtimeSinceStartup;
		
		gui = GameObject.FindGameObjectWithTag("GUI");
		if(gui != null)
		{
			guiController = gui.GetComponent<GUIController>();
		}
		
		if(screenRoot != null)
		{
			screenRoot.SetActive(false);
		}

		if( screenPanel != null && screenPanel.animation != null )
		{
			// A missing clip leaves its length at 0, and showScreen or hideScreen then refuse to
			// run.
			if( screenPanel.animation[ANIM_SLIDE_IN] != null ) slideInLength = screenPanel.animation[ANIM_SLIDE_IN].length;
			if( screenPanel.animation[ANIM_SLIDE_OUT] != null ) slideOutLength = screenPanel.animation[ANIM_SLIDE_OUT].length;
		}
		
		        
        if( screenPanel != null)
        {
        	dialogPanel = screenPanel.GetComponent<DialogPanel>();
        }
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Update our delta
		float deltaTime = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
		
		switch(screenState)
		{
		case SCREEN_STATE_CLOSED:
			break;
		case SCREEN_STATE_OPENING:
			// The pose is set from the position before it advances. With a 0.5 s clip at 60 fps
			// each step adds about 0.0167, so after about 30 frames the clip ends and the state
			// becomes open.
			MoveAnimation(ANIM_SLIDE_IN, slideInAnimPos);
			slideInAnimPos += deltaTime * SLIDE_IN_SPEED;
			if( slideInAnimPos >= slideInLength) 
			{
				slideInAnimPos = 0;
				screenState = SCREEN_STATE_OPEN;
				ClearAnimation(ANIM_SLIDE_IN);
			}
			break;
		case SCREEN_STATE_OPEN:
			break;
		case SCREEN_STATE_CLOSING:
			MoveAnimation(ANIM_SLIDE_OUT, slideOutAnimPos);
			slideOutAnimPos += deltaTime * SLIDE_OUT_SPEED;
			if( slideOutAnimPos >= slideOutLength) 
			{
				slideOutAnimPos = 0;
				screenState = SCREEN_STATE_CLOSED;
				ClearAnimation(ANIM_SLIDE_OUT);
				
				if(screenRoot != null)
				{
					// The root is hidden only after the slide-out finishes, so the panel stays
					// visible while it slides away.
					screenRoot.SetActive(false);
				}
			}
			break;
		}
	}		
	
	public void updateTouchSensitivity() {
		
		float value = UISlider.current.value;
	}
	
	public void showScreen()
	{
		// Another dialog already open on this DialogPanel blocks the screen.
		if(dialogPanel != null && dialogPanel.IsDialogOpen())
		{		
			return;
		}
		if(!screenVisible && screenPanel != null && screenPanel.animation != null && screenPanel.animation[ANIM_SLIDE_IN] != null) 
		{	
			if(dialogPanel != null)
			{
				dialogPanel.SetDialogOpen(true);
			}
			screenVisible = true;
			
			if(screenRoot != null)
			{
				screenRoot.SetActive(true);
			}
			
			if(guiController != null)
			{		
				// Touch is cut off at once, while the pause is requested with the 0.5 s
				// SHOW_SCREEN_DELAY.
				guiController.EnableTouch(false);
	
				if(!paused)
				{
					paused = true;
					guiController.PauseDelayed(SHOW_SCREEN_DELAY, true);
				}
			}
			
			if(openSound != null)
			{
				audio.PlayOneShot(openSound, AudioListener.volume); 
			}
			screenState = SCREEN_STATE_OPENING;
		}	
	}
	public void hideScreen(bool unPause)
	{
		if(screenVisible && screenPanel != null && screenPanel.animation != null && screenPanel.animation[ANIM_SLIDE_OUT] != null) {
			if(dialogPanel != null)
			{
				dialogPanel.SetDialogOpen(false);
			}
			
			screenVisible = false;
			
			// With unPause false the game stays paused, touch stays off and paused stays set.
			if(guiController != null && unPause)
			{
				guiController.EnableTouch(true);
				guiController.PauseGame(false);
				paused = false;
			}
			
			if(closeSound != null)
			{
				audio.PlayOneShot(closeSound, AudioListener.volume); 
			}
			screenState = SCREEN_STATE_CLOSING;
		}	
	}
	
	public void hideScreen()
	{
		hideScreen(true);
	}
	private void MoveAnimation( string clipName, float animationTime )
	{
		if( screenPanel != null && screenPanel.animation != null )
		{
			AnimationState animState = screenPanel.animation[clipName];
			if( animState != null )
			{
				// Speed 0 freezes the clip at the given time so Update alone drives it;
				// ClearAnimation puts the speed back to 1.
				animState.time = animationTime;
				animState.speed = 0;
				screenPanel.animation.Play(clipName);
			}
			else
			{
				Debug.Log( screenPanel.gameObject.name + ": Animation Not Found: " + clipName);
			}
		}
	}
	
	private void ClearAnimation( string clipName )
	{
		if( screenPanel != null && screenPanel.animation != null )
		{
			AnimationState animState = screenPanel.animation[clipName];
			if( animState != null )
			{
				animState.speed = 1;//reset the animation speed.
			}
			else
			{
				Debug.Log( screenPanel.gameObject.name + ": Animation Not Found: " + clipName);
			}
		}
	}

}
