// Stand-in for Unity's Time, Screen, Debug and Application.
using System;

namespace UnityEngine
{
	public static class Time
	{
		private static float scale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get { return scale; } set { scale = value; } }

		internal static void Advance(float frame)
		{
			deltaTime = frame * scale;
			time += deltaTime;
			realtimeSinceStartup += frame;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 in this stub, unlike Unity, which reports the real screen.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
	}

	public enum RuntimePlatform { Android = 11 }

	public static class Application
	{
		/// <summary>
		/// Always Android here; Unity reports the running platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel { get; internal set; }

		public static void LoadLevel(string name) { EngineLoop.RequestLevel(name); }

		public static void LoadLevel(int index)
		{
			if (index >= 0 && index < EngineLoop.sceneNames.Count) EngineLoop.RequestLevel(EngineLoop.sceneNames[index]);
			else Debug.LogError("Level " + index + " is not in the build");
		}

		public static void Quit()
		{
			EngineLoop.quitRequested = true;
			PlayerPrefs.Save();
		}
	}
}
