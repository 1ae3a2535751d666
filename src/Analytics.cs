/*
 * Forwards analytics calls to the Android activity hosting the Unity player. Awake asks that
 * activity once whether native analytics are present and caches the answer. Each record method
 * returns at once unless that flag is set and the platform is Android. Otherwise it looks up
 * UnityPlayer.currentActivity and calls a Java method by name with the given arguments.
 */
using UnityEngine;

public class Analytics : MonoBehaviour 
{
	/// <summary>
	/// Stays false until Awake runs, so record calls made earlier are dropped without error.
	/// </summary>
	private bool nativeCodeAvailable;
	
	// Use this for initialization
	void Awake () 
	{
		// Done in Awake rather than Start so the flag is set before other components' Start
		// methods can record anything.
		CheckNativeCodeAvailable();
		
	}
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void recordScreenView(string screenName)
	{
		if (nativeCodeAvailable == false)
			return;
		
		//Analytics only currently supported on Android version
		if (Application.platform == RuntimePlatform.Android)
		{
			// UnityPlayer is the Java class of Unity's Android player; its static currentActivity
			// field holds the running activity.
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			
            if (jc != null)
			{
				AndroidJavaObject playerActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
					
                if (playerActivity != null)
				{
					// Resolved by name on the Java side, so the activity must define
					// recordScreenViewAnalytics taking one string.
					playerActivity.Call ("recordScreenViewAnalytics", screenName);
					playerActivity.Dispose();
				}
				jc.Dispose();
			}
		} 
	}
	
	public void recordEvent(string category, string action)
	{
		if (nativeCodeAvailable == false)
			return;
		
		//Analytics only currently supported on Android version
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			
            if (jc != null)
			{
				AndroidJavaObject playerActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
					
                if (playerActivity != null)
				{
					// Every recordEvent overload calls the same Java name, recordAnalytics, with
					// two to four arguments, so the activity needs a matching overload for each
					// argument list used.
					playerActivity.Call ("recordAnalytics", category, action);
					playerActivity.Dispose();
				}
				jc.Dispose();
			}
		} 
	}
	
	public void recordEvent(string category, string action, string label)
	{
		if (nativeCodeAvailable == false)
			return;
		
		//Analytics only currently supported on Android version
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			
            if (jc != null)
			{
				AndroidJavaObject playerActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
					
                if (playerActivity != null)
				{
					playerActivity.Call ("recordAnalytics", category, action, label);
					playerActivity.Dispose();
				}
				jc.Dispose();
			}
		} 
	}
	
	public void recordEvent(string category, string action, int value)
	{
		if (nativeCodeAvailable == false)
			return;
		
		//Analytics only currently supported on Android version
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			
            if (jc != null)
			{
				AndroidJavaObject playerActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
					
                if (playerActivity != null)
				{
					// The int goes across as a Java int, so the Java overload must take (String,
					// String, int).
					playerActivity.Call ("recordAnalytics", category, action, value);
					playerActivity.Dispose();
				}
				jc.Dispose();
			}
		} 
	}

	public void recordEvent(string category, string action, string label, int value)
	{
		if (nativeCodeAvailable == false)
			return;
		
		//Analytics only currently supported on Android version
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			
            if (jc != null)
			{
				AndroidJavaObject playerActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
					
                if (playerActivity != null)
				{
					playerActivity.Call ("recordAnalytics", category, action, label, value);
					playerActivity.Dispose();
				}
				jc.Dispose();
			}
		} 
	}
	
	public void recordOneTimeUserMetric(string action)
	{
		if (nativeCodeAvailable == false)
			return;
		
		//Analytics only currently supported on Android version
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			
            if (jc != null)
			{
				AndroidJavaObject playerActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
					
                if (playerActivity != null)
				{
					// Whether the metric is kept to one time is left to the Java side; nothing
					// here tracks repeats.
					playerActivity.Call ("recordOneTimeUserMetric", action);
					playerActivity.Dispose();
				}
				jc.Dispose();
			}
		} 
		
	}
	
	/// <summary>
	/// Resets the flag to false first and sets it only from the activity's answer, so on other
	/// platforms, or without an activity, analytics stay off.
	/// </summary>
	private void CheckNativeCodeAvailable()
	{
		nativeCodeAvailable = false;
		
		//Analytics only currently supported on Android version
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			
            if (jc != null)
			{
				AndroidJavaObject playerActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
					
                if (playerActivity != null)
				{
					nativeCodeAvailable = playerActivity.Call<bool>("nativeCodeAvailable");
					playerActivity.Dispose();
				}
				jc.Dispose();
			}
		} 
	}
	
}
