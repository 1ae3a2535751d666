 /*
  * Drives one arrow's visibility through a small state machine: off and on are steady, while
  * blinking alternates between blink_on and blink_off every BLINK_TIME seconds through
  * UpdateState. The arrow is shown or hidden by activating its GameObject, and with a null arrow
  * only the state is tracked.
  */
 using UnityEngine;
 
 public class ArrowState {
 	public enum State{
 		off = 0,
 		blink_on = 1,
 		blink_off = 2, 
 		on = 3
 	}
 	
 	const float BLINK_TIME = 0.5f;
 	
 	/// <summary>
 	/// Defaults to off, value 0, until a method sets it.
 	/// </summary>
 	State arrowState;
 	Transform arrow;
 	float timeSinceBlinkChange;
 	bool isOn;
 
 	public ArrowState(Transform arrow)
 	{
 		this.arrow = arrow;
 	}
 	
 	public State GetState()
 	{
 		return arrowState;
 	}
 	
 	public void TurnOff()
 	{
 		arrowState = State.off;
 		timeSinceBlinkChange = 0f;
 		
 		isOn = false;
 		
 		if(arrow != null)
 		{
 			arrow.gameObject.SetActive(false);
 		}
 	}
 	
 	public void TurnOn()
 	{
 		arrowState = State.on;
 		timeSinceBlinkChange = 0f;
 		
 		isOn = true;

 		if(arrow != null)
 		{
 			arrow.gameObject.SetActive(true);
 		}
 	}
 	
 	/// <summary>
 	/// Blinking starts visible, so the first toggle hides the arrow 0.5 s later.
 	/// </summary>
 	public void StartBlink()
 	{
 		arrowState = State.blink_on;
 		timeSinceBlinkChange = 0f;
 		
 		isOn = true;

 		if(arrow != null)
 		{
 			arrow.gameObject.SetActive(true);
 		}
 	}
 	
 	public bool IsOn()
 	{
 		return isOn;
 	}
 	
 	public bool IsOff()
 	{
 		return arrowState == State.off;
 	}
 	
 	/// <summary>
 	/// Flips only the blink states, each 0.5 s: half a second visible, then half a second hidden.
 	/// In the on and off states the timer just resets.
 	/// </summary>
 	public void UpdateState(float deltaTime)
 	{
 		timeSinceBlinkChange += deltaTime;
 		
 		if(timeSinceBlinkChange >= BLINK_TIME)
 		{
 			timeSinceBlinkChange = 0f;

 			switch(arrowState)
 			{
 				case State.blink_on:
 					arrowState = State.blink_off;
 					isOn = false;
 		
		 			if(arrow != null)
		 			{
			 			arrow.gameObject.SetActive(false);
			 		}
	 				break;
	 			case State.blink_off:
	 				arrowState = State.blink_on;
	 				isOn = true;

		 			if(arrow != null)
		 			{
			 			arrow.gameObject.SetActive(true);
			 		}
	 				break;
	 		}
 		}	
 	}
 }
