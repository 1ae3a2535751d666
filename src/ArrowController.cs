/*
 * Keeps one ArrowState for each of the eight white and red direction arrows and ticks them all
 * every frame, so blinking arrows toggle on their own. Callers choose an arrow with the public
 * index constants and turn it on, off or blinking. Those constants are also the array slots, so
 * they must stay in 0..7 and match the assignments in Start.
 */
using UnityEngine;
 
 public class ArrowController : MonoBehaviour {
 	public const int RIGHT_ARROW_WHITE = 0;
 	public const int LEFT_ARROW_WHITE = 1;
 	public const int UP_ARROW_WHITE = 2;
 	public const int DOWN_ARROW_WHITE = 3;
 	public const int RIGHT_ARROW_RED = 4;
 	public const int LEFT_ARROW_RED = 5;
 	public const int UP_ARROW_RED = 6;
 	public const int DOWN_ARROW_RED = 7;
 	public const int NUM_ARROWS = 8;
 	
 	// What PlayerMovement points with: the white up and down arrows show the turn to the next
 	// target; the red ones blink towards the next enemy (left, right, above, below the view).
 	public const int POINT_UP = UP_ARROW_WHITE;
 	public const int POINT_DOWN = DOWN_ARROW_WHITE;
 	public const int POINT_UP_LEFT = LEFT_ARROW_RED;
 	public const int POINT_UP_RIGHT = RIGHT_ARROW_RED;
 	public const int POINT_RIGHT = UP_ARROW_RED;
 	public const int POINT_LEFT = DOWN_ARROW_RED;
 	
 	public Transform rightArrowWhite;
 	public Transform leftArrowWhite;
 	public Transform upArrowWhite;
 	public Transform downArrowWhite;
 	public Transform rightArrowRed;
 	public Transform leftArrowRed;
 	public Transform upArrowRed;
 	public Transform downArrowRed;
 	
 	/// <summary>
 	/// Indexed by the constants above and filled in Start, so every slot is null until Start has
 	/// run.
 	/// </summary>
 	private ArrowState[] arrowStates = new ArrowState[NUM_ARROWS];
 
 	// Use this for initialization
 	void Start () {
 		arrowStates[RIGHT_ARROW_WHITE] = new ArrowState(rightArrowWhite);
 		arrowStates[LEFT_ARROW_WHITE] = new ArrowState(leftArrowWhite);
 		arrowStates[UP_ARROW_WHITE] = new ArrowState(upArrowWhite);
 		arrowStates[DOWN_ARROW_WHITE] = new ArrowState(downArrowWhite);
 		arrowStates[RIGHT_ARROW_RED] = new ArrowState(rightArrowRed);
 		arrowStates[LEFT_ARROW_RED] = new ArrowState(leftArrowRed);
 		arrowStates[UP_ARROW_RED] = new ArrowState(upArrowRed);
 		arrowStates[DOWN_ARROW_RED] = new ArrowState(downArrowRed);
 	}
 	
 	// Update is called once per frame
 	void Update () {
 		// Every state gets the same deltaTime, so arrows that started blinking together stay in
 		// step.
 		foreach(ArrowState s in arrowStates)
 		{
 			if(s != null)
 			{
 				s.UpdateState(Time.deltaTime);
 			}
 		}
 	}
 	
 	/// <summary>
 	/// Sets the arrow's GUITexture alpha to 0.5 and keeps its RGB.
 	/// </summary>
 	void SetArrowColor(Transform arrow)
 	{
 		GUITexture guiTexture = arrow.GetComponent<GUITexture>();
 		
 		if(guiTexture != null)
 		{
 			Debug.Log("Set GUI Texture Color");
 			Color c = guiTexture.color;
 			guiTexture.color = new Color(c.r,c.g,c.b,0.5f);
 		}
 	}
 	
 	public void TurnArrowOn(int arrow)
 	{
 		// Indices of NUM_ARROWS or higher are ignored.
 		if(arrow < NUM_ARROWS)
 		{
 			arrowStates[arrow].TurnOn();
 		}
 	}
 	
 	public void TurnArrowOff(int arrow)
 	{
 		if(arrow < NUM_ARROWS)
 		{
 			arrowStates[arrow].TurnOff();
 		}
 	}
 	
 	public void StartArrowBlink(int arrow)
 	{
 		if(arrow < NUM_ARROWS)
 		{
 			arrowStates[arrow].StartBlink();
 		}
 	}
 	
 	public bool IsArrowOff(int arrow)
 	{
 		if(arrow < NUM_ARROWS)
 		{
 			return arrowStates[arrow].IsOff();
 		}
 		// Indices of NUM_ARROWS or higher report the arrow as off.
 		return true;
 	}
 	
 	
 
 }
