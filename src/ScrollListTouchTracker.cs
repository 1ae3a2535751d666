/*
 * Follows one finger over a ScrollList and sorts the gesture into a drag, a horizontal or vertical
 * swipe, or a tap. Positions are turned into fractions of the screen, so the thresholds hold at
 * any resolution. The start point and start time from Began stay stored across frames until the
 * touch ends.
 */
using UnityEngine;

public class ScrollListTouchTracker
{
	private int fingerId;
	private ScrollList scrollList;
	private float swipeStartX;
	private float swipeStartY;
	private float lastXPos;
	private float lastYPos;
	private float minXSwipeLength = 0.03f;
	private float minYSwipeLength = 0.060f;
	private float swipeStartTime;
	private bool swipeStarted;
	private bool strafeStarted;
	
	private HitInfo hitInfo;
	
	public ScrollListTouchTracker(Touch touch, ScrollList scrollList)
	{
		this.fingerId = touch.fingerId;
		this.scrollList = scrollList;
	}
	
	public void UpdateTouch(Touch touch)
	{
		bool handledSwipe = false;
		Vector2 touchPos = touch.position;
		if (scrollList.TouchInScrollList(touchPos))
		{
			// For example, x = 540 on a 1080-wide screen gives 0.5.
			float xPos = (touch.position.x / Screen.width);
			float yPos = (touch.position.y / Screen.height);
			
			if (touch.phase == TouchPhase.Began && !swipeStarted)
			{
				swipeStartX = xPos;
				swipeStartY = yPos;
				lastXPos = xPos;
				lastYPos = yPos;
				swipeStartTime = Time.time;
				swipeStarted = true;
			}
			
			if (swipeStarted)
			{
				if (touch.phase == TouchPhase.Ended)
				{
					float deltaX = (xPos - swipeStartX);
					float deltaY = (yPos - swipeStartY);
					float deltaTime = Time.time - swipeStartTime;
					swipeStarted = false;
					
					// A swipe must end within 0.5 s. For a horizontal swipe, x must move more than
					// 3 % of the width and either outweigh y or keep y under 6 %. With deltaX 0.05
					// and deltaY 0.04 the swipe is horizontal, and the vertical test fails because
					// 0.04 < 0.06.
					if (deltaTime < 0.5f && Mathf.Abs(deltaX) > minXSwipeLength)
					{
						if (Mathf.Abs(deltaX) > Mathf.Abs(deltaY) || Mathf.Abs(deltaY) < minYSwipeLength)
						{
							scrollList.OnHorizontalSwipe(deltaX, deltaY, deltaTime);
							handledSwipe = true;
						}
					}
					if (deltaTime < 0.5f && Mathf.Abs(deltaY) > minYSwipeLength)
					{
						if (Mathf.Abs(deltaY) > Mathf.Abs(deltaX) || Mathf.Abs(deltaX) < minXSwipeLength)
						{
							scrollList.OnVerticalSwipe(deltaX, deltaY, deltaTime);
							handledSwipe = true;
						}
					}
				}
				else if (touch.phase == TouchPhase.Moved)
				{
					float deltaX = (xPos - lastXPos);
					float deltaY = (yPos - lastYPos);
					
					// Y is negated for the drag callback, because screen y grows upward.
					scrollList.OnDrag(deltaX, -deltaY);
					
					lastXPos = xPos;
					lastYPos = yPos;
				}
			}
			
			if (touch.phase == TouchPhase.Ended && !handledSwipe)
			{
				float deltaTime = Time.time - swipeStartTime;
				// A tap is a touch that was not a swipe and lasted between 0.03 s and 0.5 s.
				if (deltaTime > 0.03f && deltaTime < 0.5f)
				{
					scrollList.OnTouch(touchPos);
				}
			}
		}	
		else if (touch.phase == TouchPhase.Ended)
		{
			// Lifting the finger outside the list clears the swipe, so the next Began can start a
			// fresh one.
			swipeStarted = false;
		}
	}
}
