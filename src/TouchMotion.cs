/*
 * Turns per-finger input from TouchTracker objects into strafing, camera turning and firing.
 * Update decays the swipe-driven camera velocity into the X offset, then passes each current touch
 * to a tracker kept per finger id. Trackers call back into DetectStrafeMotion,
 * HandleHorizontalSwipe, AdjustCamera and HandleTouch. All strafe state lives here, so every
 * finger shares one strafe direction and speed. Positions everywhere are screen fractions from 0
 * to 1, with y measured from the bottom.
 */
using UnityEngine;

public class TouchMotion : MonoBehaviour
{
    public float Speed = 2f;
	
	public float minXSwipeLength = .03F;
	public float minYSwipeLength = .06F;
	
	public float minY;
	public float maxY;
	public GUIText touchscreenIndicator;
	public GameObject firstPersonController;
		
	/// <summary>
	/// Multiplied by frame time to give the Lerp factor. Any frame of 0.025 seconds or longer jumps
	/// straight to the target speed, and at 60 fps about two-thirds of the remaining gap closes
	/// each frame.
	/// </summary>
	private const float STRAFE_SPEED_SMOOTHER = 40.0F;
	/// <summary>
	/// Touches with finger ids of 20 or more are ignored.
	/// </summary>
	private const int MAX_TOUCHES = 20;
	/// <summary>
	/// The limit on cameraAdjustVelocity in either direction.
	/// </summary>
	private float maxSwipeSpeed = 200.0F;
	
	/// <summary>
	/// Set once a finger has gone past a taper point toward the screen edge; only then does moving
	/// back toward the centre scale the speed down. A fresh Began touch clears it, so a first touch
	/// inside the taper zone gets full speed.
	/// </summary>
	private bool taperStrafing = false;
	private CharacterController controller;
	private PlayerMovement playerMovement;
	private PlayerFire playerFire;
	
	private bool swipeStarted = false;
	private float swipeStartX = 0F;
	private float swipeStartY = 0F;
	private float swipeStartTime = 0F;
	
	private float lastXPos = 0F;
	private float lastYPos = 0F;
	
	// Keep track of the camera offsets caused by multi-touch drags
	private float currentCameraAdjust = 0.0F;
	private float currentCameraYAdjust = 0.0F;
	// This movement is a bit janky, can smoother with a better sense of momentum
	private float cameraAdjustVelocity = 0.0F;
	
	private int currentTouchCount = 0;
	
	private int swipeTouchIndex = 0;
	
	// Sensitivity for strafing according to where the touch is on the ground
	private float maxMovementTouchY = 0.1F;
	// Don't allow any strafe buttons to be pressed when the hint dialog was showing
	private bool hintDialogVisible = false;
	/// <summary>
	/// While the hint dialog shows, touches above 60% of the screen height are dropped.
	/// </summary>
	private float maxHintDialogTouchY = 0.6F;
	
	private float minLeftTouchX = 0.35F;			// anything below this is not strafing
	private float leftTouchXTaperPoint = 0.45F;		// where the taper starts
	private float maxLeftTouchX = 0.48F;			// DEFAULT max speed if past taper point				
	
	/// <summary>
	/// Both stop points sit at the screen centre: a running strafe is zeroed only when the finger
	/// crosses back over it.
	/// </summary>
	private float strafeLeftStopTouchX = 0.5F;		// anything below this doesn't stop strafing
	private float strafeRightStopTouchX = 0.5F;		// anything above this doesn't stop strafing
	
	private float minRightTouchX = 0.52F;			// DEFAULT max speed if past taper point		
	private float rightTouchXTaperPoint = 0.55F;	// where the taper starts
	private float maxRightTouchX = 0.65F;			// anything more than this is not strafing
	
	private float lastStrafeSpeedModifier = 1.0F;	// Save the last strafe value, so that we don't needlessly call strafe when it doesn't change
	
	//  Strafing! left and right
	private PlayerMovement.StrafeDirection strafeDirection;
	
	/// <summary>
	/// Indexed by fingerId. A tracker is created the first time an id appears and is reused for
	/// every later touch with that id.
	/// </summary>
	private TouchTracker[] trackers;
	
	/// <summary>
	/// Signed: negative is left and positive is right, with a magnitude from 0 to 1.
	/// </summary>
	private float strafeSpeedModifier = 0F;			// how much to strafe, directionless
	private float targetStrafeSpeedModifier = 0F;	// the target strafe value we are smoothing towards
	
	private GameObject gui;
	private GUIController guiController;
	
	private bool touchEnabled = true;
	
	private float touchSensitivity = 0.5F;
	
	public bool vibrateOnStrafe = true;

	/// <summary>
	/// Latches after the first strafe so the analytics metric is recorded once per component
	/// instance.
	/// </summary>
	private bool strafeButtonPressed = false;
	
    // Use this for initialization
    void Start()
    {
		
		gui = GameObject.FindGameObjectWithTag("GUI");
		if (gui != null)
		{
			guiController = gui.GetComponent<GUIController>();
		}
		
        controller = (CharacterController) GetComponent("CharacterController");
        playerFire = GetComponent<PlayerFire>();
		
		if (playerFire == null)
		{
			Debug.Log("PlayerFire not found");
		}
		
        playerMovement = firstPersonController.GetComponent<PlayerMovement>();
		
		trackers = new TouchTracker[MAX_TOUCHES];
    }
	
	// Update is called once per frame
	void Update()
	{	
		hintDialogVisible = false;
		if (guiController != null && guiController.IsHintDialogShowing())
		{
			hintDialogVisible = true;
		}
		
		
		// Read and update based on the acceleration
		if (cameraAdjustVelocity > 0.01F || cameraAdjustVelocity < -0.01F)
		{
			// Adjust the camera, and smooth out the velo
			currentCameraAdjust = currentCameraAdjust + (cameraAdjustVelocity * Time.deltaTime);
			// Exponential decay: with deltaTime 0.02, a velocity of 200 adds 4 to the offset and
			// drops to 188. Once its size is 0.01 or less it stops being applied.
			cameraAdjustVelocity = cameraAdjustVelocity - (cameraAdjustVelocity * (3f * Time.deltaTime));
		}
		
		// Only update if the GUI is visible and there are active touches
		// Also make sure touch is enabled (when pop up menus are up)
		if (Input.touchCount > 0 && guiController.IsGUIVisible() && touchEnabled)
		{
			// finger stuff
			Touch[] touches = Input.touches;
				
			foreach (Touch touch in touches)
			{
				// If the hint dialog is visible
				if (hintDialogVisible)
				{
					// skip this touch, we don't want to allow strafe if hint dialog was visible
					if (((touch.position.y / Screen.height) > maxHintDialogTouchY))
						continue;
				}
				
				if (touch.fingerId < MAX_TOUCHES)
				{
					TouchTracker tracker = trackers[touch.fingerId];
					// Trackers are never removed, so each tracker has to reset its own state when
					// its touch ends.
					if (tracker == null)
					{
						tracker = new TouchTracker(touch, this, playerFire);
						trackers[touch.fingerId] = tracker;
					}
					if (tracker != null)
					{
						tracker.UpdateTouch(touch);
					}
				}
			}

		}
	}
	
	// Checks to see if the strafe motion is allowed
	private bool StrafeButtonsEnabled()
	{
		if (playerMovement != null)
			return playerMovement.StrafeEnabled();
		
		return false;
	}
	
	/* 
	 * Detects if the touch is on the ground and performing a strafe. Returns 
	 * true if the touch is on the ground, false otherwise
	 */
	public bool IsStrafeButton(float touchX, float touchY)
	{
		// True for the bottom 10% of the screen between 35% and 65% of its width, and only while
		// PlayerMovement allows strafing.
		if (StrafeButtonsEnabled() &&
			touchY <= maxMovementTouchY && 
			touchX >= minLeftTouchX && touchX <= maxRightTouchX)
		{
			return true;
		}
		
		return false;
	}
	
	/* 
	 * Detects if the touch is on the ground and performing a strafe. Returns 
	 * true if the touch is on the ground, false otherwise
	 */
	public bool DetectStrafeMotion(float touchX, float touchY, TouchPhase touchPhase, bool strafeStarted)
	{
		bool strafeDetected = false;
			
		bool dodgeLeftReady = false;
		bool dodgeRightReady = false;
		if (guiController != null)
		{
			dodgeLeftReady = guiController.IsDodgeLeftEnabled();
			dodgeRightReady = guiController.IsDodgeRightEnabled();
		}
			
		// Once a strafe has started the height limit no longer applies, so the finger can drift up
		// the screen and still steer.
		if (StrafeButtonsEnabled() &&
			(touchY <= maxMovementTouchY || strafeStarted) && 
			(touchX >= minLeftTouchX && touchX <= maxRightTouchX))
		{
			strafeDetected = true;
			
			if (!strafeButtonPressed && guiController != null)
			{ 
				Analytics analytics = guiController.getAnalytics();
				if (analytics != null)
				{ 	
					
					analytics.recordOneTimeUserMetric("StrafeButtonPressed");
				}
			}
			
			strafeButtonPressed = true;
				
			// Kept so that Strafe is called only when the direction changes or PlayerMovement has
			// stopped strafing.
			PlayerMovement.StrafeDirection lastDirection = strafeDirection;
				
			if (touchPhase == TouchPhase.Ended)
			{
				targetStrafeSpeedModifier = 0F;
			}
			else if (touchPhase == TouchPhase.Began && touchX <= strafeLeftStopTouchX && dodgeLeftReady)
			{
				// A new touch anywhere left of centre gives full left speed at once, even in the
				// middle dead zone, and clears tapering.
				taperStrafing = false;
				strafeDetected = true;
				targetStrafeSpeedModifier = -1.0F;
			}
			else if (touchX <= maxLeftTouchX && dodgeLeftReady)
			{
				// Left of 0.48 means full speed. Between the taper point 0.45 and 0.48, once
				// tapering is armed, the speed scales with the distance to 0.48: x 0.465 gives
				// -(0.48-0.465)/0.03 = -0.5.
				targetStrafeSpeedModifier = -1.0F;
				strafeDetected = true;
					
				if (touchX >= leftTouchXTaperPoint)
				{
					
					if (taperStrafing)
					{
						targetStrafeSpeedModifier = -1.0F * ((maxLeftTouchX - touchX) / (maxLeftTouchX - leftTouchXTaperPoint));
					}
				}
				else
				{
					// Reaching past the taper point arms the scaling for later moves back toward
					// the centre.
					taperStrafing = true;
				}
			}
			else if (touchPhase == TouchPhase.Began && touchX > strafeRightStopTouchX && dodgeRightReady)
			{	
				// Mirrors the left case: a new touch right of centre gives full right speed.
				taperStrafing = false;
				strafeDetected = true;
				targetStrafeSpeedModifier = 1.0F;
			}
			else if (touchX >= minRightTouchX && dodgeRightReady)
			{
				// Right
				targetStrafeSpeedModifier = 1.0F;
				strafeDetected = true;
				
				if (touchX <= rightTouchXTaperPoint)
				{
					
					if (taperStrafing)
					{
						// Scales from 0 at 0.52 to 1 at 0.55; for example, x 0.535 gives 0.5.
						targetStrafeSpeedModifier = (touchX - minRightTouchX) / (rightTouchXTaperPoint - minRightTouchX);
					}
				}
				else
				{
					taperStrafing = true;
				}
			}
			else
			{
				// This is the dead zone between 0.48 and 0.52, or a side whose dodge is not ready.
				// The current speed holds until the finger crosses the centre against the current
				// direction.
				strafeDetected = true;
				
				// we need to know the direction we were strafing
				
				if (strafeDirection == PlayerMovement.StrafeDirection.left  && touchX >= strafeLeftStopTouchX)
					targetStrafeSpeedModifier = 0.0F;
				else if (strafeDirection == PlayerMovement.StrafeDirection.right && touchX <= strafeRightStopTouchX)
					targetStrafeSpeedModifier = 0.0F;
			}
				
			// Smoothing of the strafe speed		
			strafeSpeedModifier = Mathf.Lerp(strafeSpeedModifier, targetStrafeSpeedModifier, Time.deltaTime * STRAFE_SPEED_SMOOTHER);
			
			// Direction comes from the smoothed value, so it flips only after the Lerp crosses
			// zero.
			if (strafeSpeedModifier > 0F)
			{
				strafeDirection = PlayerMovement.StrafeDirection.right;
			}
			else if (strafeSpeedModifier < 0F)
			{
				strafeDirection = PlayerMovement.StrafeDirection.left;
			}
			else
			{
				strafeDirection = PlayerMovement.StrafeDirection.none;
			}
			
			// ACTUALLY call strafe if we need a call to strafe
			if (strafeDirection != lastDirection || ((strafeDirection != PlayerMovement.StrafeDirection.none) && !playerMovement.WillStrafe()))
			{
				// PlayerMovement receives the unsigned speed, and the direction carries the sign.
				playerMovement.Strafe(strafeDirection, Mathf.Abs(strafeSpeedModifier));
				
				lastDirection = strafeDirection;
				lastStrafeSpeedModifier = strafeSpeedModifier;
				
				// trigger GUI if we are switched either left or right
				if (guiController != null)
				{
					if (strafeDirection == PlayerMovement.StrafeDirection.left)
					{
						guiController.BrightenDodgeLeftButton(true);
						guiController.BrightenDodgeRightButton(false);
						
						StrafeVibration();
					}
					else if (strafeDirection == PlayerMovement.StrafeDirection.right)
					{
						guiController.BrightenDodgeLeftButton(false);
						guiController.BrightenDodgeRightButton(true);
						
						StrafeVibration();
					}
					else
					{
						guiController.BrightenDodgeLeftButton(false);
						guiController.BrightenDodgeRightButton(false);
					}
				}
			}
			else if (strafeSpeedModifier != lastStrafeSpeedModifier)
			{
				// While strafing on in the same direction, only the speed is passed on, and only
				// when it has changed.
				playerMovement.SetStrafeSpeedModifier(Mathf.Abs(strafeSpeedModifier));
				lastStrafeSpeedModifier = strafeSpeedModifier;
			}
		}
		else if (StrafeButtonsEnabled() && (touchY <= maxMovementTouchY || strafeStarted))
		{
			strafeDetected = strafeStarted;
		}
		
		// A started strafe always ends with its finger: whichever branch ran above, all speeds are
		// zeroed and PlayerMovement is told to stop.
		if (strafeStarted && touchPhase == TouchPhase.Ended)
		{
			strafeDetected = false;
			targetStrafeSpeedModifier = 0F;
			strafeSpeedModifier = 0F;
			strafeDirection = PlayerMovement.StrafeDirection.none;
			playerMovement.Strafe(strafeDirection, 1.0F);
			
			guiController.BrightenDodgeLeftButton(false);
			guiController.BrightenDodgeRightButton(false);
		}
		
		return strafeDetected;
	}
	
	// Stop strafing
	public void StopStrafe()
	{
		// Strafe is called only if a strafe was actually running.
		PlayerMovement.StrafeDirection lastDirection = strafeDirection;
		
		// Stop by default
		strafeDirection = PlayerMovement.StrafeDirection.none;
		
		if (strafeDirection != lastDirection && playerMovement != null)
		{
			playerMovement.Strafe(strafeDirection, 1.0F);
		}
		
		guiController.BrightenDodgeLeftButton(false);
		guiController.BrightenDodgeRightButton(false);
	}
	
	public void HandleTouch(float touchX, float touchY, HitInfo hitInfo)
	{
		if (playerFire != null)
		{
			playerFire.HandleTouch(touchX, touchY, hitInfo);
		}
	}
	
	void FixedUpdate()
	{
	}
	
	public void HandleHorizontalSwipe(float deltaX, float deltaY, float deltaTime)
	{
		// deltaX is a fraction of screen width, so a swipe across a fifth of the screen adds 80.
		// The total is clamped to ±200, and Update turns it into a gliding camera offset.
		cameraAdjustVelocity = cameraAdjustVelocity + (400.0F * deltaX);
		
		if (cameraAdjustVelocity > maxSwipeSpeed)
		{
			cameraAdjustVelocity = maxSwipeSpeed;
		}
		else if (cameraAdjustVelocity < (-1.0F * maxSwipeSpeed))
		{
			cameraAdjustVelocity = (-1.0F * maxSwipeSpeed);
		}
		
	}
	
	public void SetCameraAdjust(float cameraXAdjust, float cameraYAdjust)
	{
		// Overwrites both offsets; any swipe velocity still decaying keeps adding to the new X
		// value.
		currentCameraAdjust = cameraXAdjust;
		currentCameraYAdjust = cameraYAdjust;
	}
	
	// Adjust the camera left and right and look up and down, this
	// value is in pixels
	public void AdjustCamera(float xAdjustAmount, float yAdjustAmount)
	{
		// Tried multiplying by Time.deltaTime here, but result made movement too smooth..
		currentCameraAdjust = currentCameraAdjust + (xAdjustAmount * (touchSensitivity + 0.7F));
		// The multiplier runs from 0.7 to 1.7 for sensitivities 0 to 1. With the tracker's scale
		// of 100, a drag across a tenth of the screen at sensitivity 0.5 shifts the offset by 12.
		currentCameraYAdjust = currentCameraYAdjust + (yAdjustAmount * (touchSensitivity + 0.7F));
	}
	
	public float GetCameraAdjust()
	{
		return currentCameraAdjust;
	}
	
	public float GetCameraYAdjust()
	{
		return currentCameraYAdjust;
	}
	
	// vibrate the phone as we strafe!! if it's turned on
	private void StrafeVibration()
	{
		// Vibrates only when it is enabled both here and in the GUI settings. The Java class is
		// called statically and disposed by the using block.
		if (vibrateOnStrafe && guiController != null && guiController.IsVibrationsEnabled())
		{
			using(AndroidJavaClass obj = new AndroidJavaClass("com.midenor.device.Vibrate"))
			{
				if (obj != null)
				{
					obj.CallStatic("vibrateStrafe");
				}
			}
		}
	}
	
	// Enable slash disable touch motion
	public void EnableTouch(bool touchEnabled)
	{
		// While touch is disabled, Update ignores all touches, but camera velocity still decays.
		this.touchEnabled = touchEnabled;
	}
	
	// Set the touch sensitivity anywhere from 0 - 1
	public void SetTouchSensitivity(float sensitivity)
	{
		this.touchSensitivity = sensitivity;
	}

}
