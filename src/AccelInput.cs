/*
 * Turns device tilt into rotation every frame. Forward and back tilt sets a pitch angle that
 * glides toward a target and is written to the local x angle, while sideways tilt spins the object
 * about y. Pitch state carries across frames in the fields below.
 */
using UnityEngine;

public class AccelInput : MonoBehaviour 
{
		public GUIText sensorInputText;
	
		public float XSpeed;
		public float YSpeed;
		public float ZSpeed;
	
		/* How much must the accelerometer value change on the x axis to trigger a movement?  Higher values will require a greater amount of the device to be moved. */
		public float minXChange = 0.1f;
		public float minYChange = 0.1f;
		public float minZChange = 0.1f;
		
		public float maxXRotation = 60.0f;
	
		/* This adjusts the dampening of the pitch change so that it "glides" nicely rather than jerks unnaturally. Lower numbers will glide more quickly, while higher numbers will be slower. */
		public float PitchDampen = 10.0f;
		
		/* The adjusts the amount the device must be pitched before triggering a camera change.  Use this to keep the device from jumping back and forth between angles.  Value is in # of degrees. */
		public float minPitchChange = 5.0f;
		
		/// <summary>
		/// Makes the first pitch frame adopt the current tilt, so the view doesn't glide in from
		/// zero.
		/// </summary>
		private bool initPitchSet = false;
		
		/// <summary>
		/// currentPitch is the smoothed pitch in degrees that is actually applied; targetPitch is
		/// the last tilt reading accepted as a goal.
		/// </summary>
		private float currentPitch;
		private float targetPitch;
	
		// Use this for initialization
		void Start () 
		{
	
		}
		
		// Update is called once per frame
		void Update () 
		{
			Vector3 accel = new Vector3(0, 0, 0);
			
			accel.z = (Input.acceleration.z * -1);
			accel.x = Input.acceleration.x;
		
			float XRotation = 0;
			float YRotation = 0;
			float ZRotation = 0;
			
			/* X-axis rotation (pitch) */
			if (XSpeed != 0)
			{					
				// Maps z acceleration from -1..1 to -90..90 degrees; with z negated above, a raw z
				// of -0.5 gives 45.
				float newPitch = accel.z * 90;  
			
 				if (!initPitchSet)
 				{
 					currentPitch = newPitch;
 					targetPitch = currentPitch;
 					initPitchSet = true;
 				}
 			
			
				float currentPitchAngle = gameObject.transform.localEulerAngles.x;
				float pitchChange = (newPitch - currentPitch);
			
				/* Setting a target pitch that is different from the actual pitch gives us the gliding effect (combined with the calculation below) */
  				if (Mathf.Abs(pitchChange) >= minPitchChange)
 				{
					targetPitch = newPitch;
				} 
  				
  				if (targetPitch != (currentPitchAngle))
 				{
					// Moves a 1/PitchDampen share of the remaining gap per frame: with target 45,
					// current 35 and PitchDampen 10, current becomes 36.
					currentPitch += (targetPitch - currentPitch) / PitchDampen;	
					
					if (currentPitch > 90)
						currentPitch = 90;
					else if (currentPitch < -90)
						currentPitch = -90;
					
 					gameObject.transform.localEulerAngles = new Vector3(currentPitch, 
 				                      									gameObject.transform.localEulerAngles.y, 
 				                      									gameObject.transform.localEulerAngles.z);
 					
 					if (sensorInputText != null)
 					{	
 						sensorInputText.guiText.text = newPitch + "," + currentPitchAngle + "," + (pitchChange) + "," + currentPitch;
 					}
 				} 
			}
			
			
			/* Y-axis rotation */
			if (YSpeed != 0)
			{
				// Sideways tilt beyond minYChange rotates the object by accel.x * YSpeed degrees
				// per frame, e.g. 0.3 * 2 = 0.6.
				if ((accel.x > minYChange) || (accel.x < -1 * minYChange))
				{
					YRotation = (accel.x) * YSpeed;
				}
			}
			
		
			if (XRotation != 0 || YRotation != 0 || ZRotation != 0)
				transform.Rotate(new Vector3(XRotation, YRotation, ZRotation));
			
		}
}
