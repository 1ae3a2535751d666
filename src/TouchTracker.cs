/*
 * Follows one finger from Began to Ended and classifies its touch as a strafe, a swipe, a drag or
 * a tap. A touch that starts in the strafe zone is steered through TouchMotion.DetectStrafeMotion
 * every frame. Other touches record a start point, a start time and the fire target. Moving the
 * finger drags the camera, and a quick release becomes either a swipe or a shot.
 */
using UnityEngine;

public class TouchTracker
{
	
	private int fingerId;
	private TouchMotion touchMotion;
	
	private float minXSwipeLength = .03F;
	private float minYSwipeLength = .06F;
	
	private float swipeStartX = 0F;
	private float swipeStartY = 0F;
	private float lastXPos = 0F;
	private float lastYPos = 0F;
	private float swipeStartTime = 0F;
	
	private bool swipeStarted = false;
	private bool strafeStarted = false;
	
	/// <summary>
	/// Taken at Began, so a tap fires with the target information from when the finger went down.
	/// </summary>
	private HitInfo hitInfo;
	
	private PlayerFire playerFire;
	
	public TouchTracker(Touch touch, TouchMotion touchMotion, PlayerFire playerFire)
	{
		this.fingerId = touch.fingerId;
		this.touchMotion = touchMotion;
		this.playerFire = playerFire;
	}
	
	public void UpdateTouch(Touch touch)
	{
		bool swipe = false;
		// Positions become screen fractions so that every threshold works the same at any
		// resolution.
		float xPosition = touch.position.x / Screen.width;
		float yPosition = touch.position.y / Screen.height;
		
		if (touch.phase == TouchPhase.Began)
		{
			// Handle strafing!
			if (touchMotion.DetectStrafeMotion(xPosition, yPosition, touch.phase, false))
			{
				strafeStarted = true;
			}
			// Handle firing!
			else if (!touchMotion.IsStrafeButton(xPosition, yPosition))
			{
				if (playerFire != null)
				{
					hitInfo = playerFire.GetHitInfo();
				}
				
				if (!swipeStarted)
				{
					swipeStartX = xPosition;
					swipeStartY = yPosition;
					lastXPos = xPosition;
					lastYPos = yPosition;
					swipeStartTime = Time.time;
				
					swipeStarted = true;
				}
			}
		}
		
		if (swipeStarted)
		{
			// Detect end of swipe
			if (touch.phase == TouchPhase.Ended)
			{
				// Detect horizontal swipe
					
				float deltaX = xPosition - swipeStartX;
				float deltaY = yPosition - swipeStartY;
					
				float deltaTime = Time.time - swipeStartTime;
					
				swipeStarted = false;
				// A swipe must finish within 0.5 s and move more than 3% of the width. It must
				// also be more horizontal than vertical or under 6% of the height: dx 0.1 with dy
				// 0.08 qualifies.
				if (deltaTime < 0.5F)
				{
					if (Mathf.Abs(deltaX) > minXSwipeLength)
					{
						if (Mathf.Abs(deltaX) > Mathf.Abs(deltaY) || (Mathf.Abs(deltaY) < minYSwipeLength))
						{
							// Swipe detected
							touchMotion.HandleHorizontalSwipe(deltaX, deltaY, deltaTime);
							swipe = true;
						}
					}
				}
			}
			// Adjust the camera for multi-touch drags
			else if (touch.phase == TouchPhase.Moved)
			{
				// If we are performing the drag gesture on multiple fingers then
				// increment the value we are adjusting the camera for IF AND ONLY IF 
				// the first touch started touching the ground, AND the swipe was not
				// a strafe!
					
				float xMoveDelta = xPosition - lastXPos;
				float yMoveDelta = yPosition - lastYPos;
					
				// Short-term hack to help with movement, its a rush job so the animation is still a bit jerky.
				touchMotion.AdjustCamera((100.0F * xMoveDelta), (-100.0F * yMoveDelta));
					
				// Updating the last position makes each drag step relative to the previous frame
				// rather than to the swipe start.
				lastXPos = xPosition;
				lastYPos = yPosition;
			}
			else if (touch.phase == TouchPhase.Canceled)
			{
				swipeStarted = false;
			}
		}
		
		// A tap lasts between 0.03 and 0.5 s and is neither a strafe nor a swipe. The check reads
		// strafeStarted before this frame's update, so a finger that ends a strafe never fires.
		if (!strafeStarted && touch.phase == TouchPhase.Ended && !swipe)
		{
			float touchDuration = Time.time - swipeStartTime;
			if (touchDuration > 0.03f && touchDuration < 0.5f)
				touchMotion.HandleTouch(xPosition, yPosition, hitInfo);
		}
		
		
		// Runs every frame, including the Began frame that already called it. On Ended it clears
		// strafeStarted, which leaves the tracker ready for the next touch with this finger id.
		if (!touchMotion.DetectStrafeMotion(xPosition, yPosition, touch.phase, strafeStarted))
		{
			if (strafeStarted)
				touchMotion.StopStrafe();
			strafeStarted = false;
		}
		else
		{
			strafeStarted = true;
		}
	}
}
