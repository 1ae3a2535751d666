/*
 * Tracks one finger by fingerId and turns its Touch updates into MenuController calls: a start on
 * Began, per-move deltas on Moved, and on Ended the offset and duration measured from a rolling
 * start point. Positions are fractions of the screen size.
 */
using UnityEngine;

public class MenuTouchTracker {

	// Max time motion to encompass
	const float MAX_MOTION_TIME = 0.3f;
	
	int fingerId;
	MenuController menuController;
	
	// Swipe stuff
	float swipeStartX;
	float swipeStartY;
	float swipeStartTime;
	bool swipeStarted = false;
	
	float minXSwipeLength = 0.03f;
	float minYSwipeLength = 0.06f;
	float lastXPos;
	float lastYPos;
	
	// Motion stuff
	
	float motionStartTime;
	float nextMotionStartTime;
	float motionStartX;
	float motionStartY;
	float nextMotionStartX;
	float nextMotionStartY;
	bool motionActive;
	
	public MenuTouchTracker(Touch touch, MenuController menuController) {
		fingerId = touch.fingerId;
		this.menuController = menuController;
	}
	
	public void UpdateTouch(Touch touch) {
		float touchPositionX = touch.position.x / Screen.width;
		float touchPositionY = touch.position.y / Screen.height;
		
		// Motion stuff
		if (motionActive) {
			// Every MAX_MOTION_TIME the pending sample becomes the start and the current position
			// the new pending sample; e.g. a touch beginning at 0.0 s rolls at 0.31 and 0.62 s, so
			// ending at 0.7 s reports 0.39 s measured from the 0.31 s position.
			if ((Time.time - nextMotionStartTime) > MAX_MOTION_TIME) {
				// switch to new motion start
				motionStartTime = nextMotionStartTime;
				motionStartX = nextMotionStartX;
				motionStartY = nextMotionStartY;
				nextMotionStartTime = Time.time;
				nextMotionStartX = touchPositionX;
				nextMotionStartY = touchPositionY;
			}			
		}
		
	    // Began sets both start samples and the last position to the current point.
	    if (touch.phase == TouchPhase.Began) {
			
			motionStartTime = Time.time;
			nextMotionStartTime = motionStartTime;
			motionStartX = touchPositionX;
			motionStartY = touchPositionY;
			nextMotionStartX = touchPositionX;
			nextMotionStartY = touchPositionY;
			
			// On Began Register, set main game component to warn of touch
			lastXPos = touchPositionX;
			lastYPos = touchPositionY;
			
			menuController.HandleTouchStarted(fingerId);
			motionActive = true;
		}
		
		if (touch.phase == TouchPhase.Ended) {
			// On Ended, motion stuff
			menuController.HandleTouchEnded(fingerId, touchPositionX - motionStartX, touchPositionY - motionStartY, Time.time-motionStartTime);

			motionActive = false;
		}
		
		// On moved, motion stuff
		if (touch.phase == TouchPhase.Moved) {							
			// Moved reports the change since the previous Moved or Began sample, not since the
			// start.
			float xMovement = touchPositionX - lastXPos;
			float yMovement = touchPositionY - lastYPos;
			
			menuController.HandleTouchMovement(fingerId, xMovement, yMovement);
			
			lastXPos = touchPositionX;
			lastYPos = touchPositionY;
		}
	}
}
