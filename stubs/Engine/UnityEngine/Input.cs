// Stand-in for Unity's Input: touches, acceleration, keys, buttons and axes as the host feeds them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		private static readonly List<Touch> current = new List<Touch>();
		private static readonly HashSet<string> down = new HashSet<string>();
		private static readonly HashSet<string> up = new HashSet<string>();
		private static readonly HashSet<string> held = new HashSet<string>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 acceleration { get; set; }
		public static Touch[] touches { get { return current.ToArray(); } }
		public static int touchCount { get { return current.Count; } }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString()); }
		public static bool GetKey(string name) { return held.Contains(name); }
		public static bool GetKeyUp(string name) { return up.Contains(name); }
		public static bool GetButtonDown(string name) { return down.Contains(name); }
		public static bool GetButtonUp(string name) { return up.Contains(name); }

		public static float GetAxis(string name)
		{
			float v;
			// An axis that was never set gives 0, while Unity throws an ArgumentException for an
			// axis not set up in its input manager.
			return axes.TryGetValue(name, out v) ? v : 0f;
		}

		// Host feed: a touch in this frame (a began or moved touch stays held until it ends).
		public static void SetTouch(int fingerId, TouchPhase phase, float x, float y)
		{
			current.RemoveAll(t => t.fingerId == fingerId);
			current.Add(new Touch { fingerId = fingerId, phase = phase, position = new Vector2(x, y) });
		}

		// Host feed: a key or button pressed for one frame, released the next.
		public static void Press(string name)
		{
			down.Add(name);
			held.Add(name);
		}

		public static void SetAxis(string name, float value) { axes[name] = value; }

		internal static void EndFrame()
		{
			foreach (string name in up) held.Remove(name);
			up.Clear();
			foreach (string name in down) up.Add(name);
			down.Clear();
			current.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < current.Count; i++)
			{
				Touch t = current[i];
				if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) t.phase = TouchPhase.Stationary;
				current[i] = t;
			}
		}
	}
}
