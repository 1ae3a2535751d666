// Stand-in for Unity's player loop: the scene registry, loading, the lifecycle messages, SendMessage, Invoke, coroutines and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// What the host uses to drive the engine: register scenes, load one, run frames.
	public static class EngineLoop
	{
		public const float FrameTime = 1f / 30f;

		public static readonly List<string> sceneNames = new List<string>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		private static readonly List<Coroutine> routines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		internal static bool loading;
		private static string pendingLevel;
		public static int frameCount;
		public static bool quitRequested;

		internal sealed class Pending
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float time;
			internal Pending(MonoBehaviour owner, string method, float time) { this.owner = owner; this.method = method; this.time = time; }
		}

		public static void RegisterScene(string name, Action setup)
		{
			if (!scenes.ContainsKey(name)) sceneNames.Add(name);
			scenes[name] = setup;
		}

		// Loads a scene now: tears the current one down, runs its setup, then wakes its objects.
		public static void LoadScene(string name)
		{
			Action setup;
			if (!scenes.TryGetValue(name, out setup))
			{
				Debug.LogError("Level '" + name + "' has no scene setup; the current scene stays");
				return;
			}
			foreach (GameObject go in objects.ToList()) go.DestroyNow();
			objects.Clear();
			invokes.Clear();
			routines.Clear();
			destroys.Clear();
			Physics.Reset();
			loading = true;
			try { setup(); }
			finally { loading = false; }
			Application.loadedLevelName = name;
			Application.loadedLevel = sceneNames.IndexOf(name);
			Console.WriteLine("scene: " + name + " loaded");
			foreach (GameObject go in objects.ToList())
			{
				if (go.InScene && go.activeInHierarchy) Awaken(go);
			}
		}

		internal static void RequestLevel(string name) { pendingLevel = name; }

		// Runs one frame of FrameTime seconds.
		public static void Step()
		{
			Time.Advance(FrameTime);
			frameCount++;
			foreach (Behaviour b in Live<Behaviour>())
			{
				if (b.awoken && !b.started && b.enabled && b.owner.activeInHierarchy)
				{
					b.started = true;
					Call(b, "Start", null, false);
				}
			}
			if (Time.deltaTime > 0)
			{
				// FixedUpdate and the physics step run once per frame with the frame's delta,
				// where Unity runs them zero or more times a frame at its fixed timestep.
				foreach (Behaviour b in Running()) Call(b, "FixedUpdate", null, false);
				Physics.Step(Time.deltaTime);
			}
			foreach (Behaviour b in Running()) Call(b, "Update", null, false);
			foreach (Pending p in invokes.ToList())
			{
				if (p.time > Time.time + 1e-5f) continue;
				invokes.Remove(p);
				if (p.owner != null) Call(p.owner, p.method, null, false);
			}
			foreach (Coroutine c in routines.ToList())
			{
				if (c.owner.destroyed) c.done = true;
				if (c.done || c.steppedFrame == frameCount) continue;
				if (c.waitFor != null && !c.waitFor.done) continue;
				if (c.resumeAt > Time.time + 1e-5f) continue;
				Advance(c);
			}
			routines.RemoveAll(c => c.done);
			// No LateUpdate is sent in this loop; Unity sends it to enabled behaviours each frame
			// after Update.
			foreach (Animation a in Live<Animation>()) a.Step(Time.deltaTime);
			foreach (Animator a in Live<Animator>()) a.Step(Time.deltaTime);
			// Sent to every running behaviour each frame, while Unity sends OnAnimatorIK only to
			// scripts beside an Animator whose layer has IK pass enabled.
			foreach (Behaviour b in Running()) Call(b, "OnAnimatorIK", null, false);
			// Called once per frame, where Unity may call OnGUI several times a frame, once for
			// each GUI event.
			foreach (Behaviour b in Running()) Call(b, "OnGUI", null, false);
			GUI.EndFrame();
			foreach (KeyValuePair<Object, float> d in destroys.ToList())
			{
				if (d.Value > Time.time + 1e-5f) continue;
				destroys.Remove(d);
				d.Key.DestroyNow();
			}
			Input.EndFrame();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
		}

		internal static IEnumerable<T> Live<T>() where T : Component
		{
			return objects.Where(o => o.InScene && o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
		}

		private static IEnumerable<Behaviour> Running()
		{
			return Live<Behaviour>().Where(b => b.started && b.enabled && !b.destroyed && b.owner.activeInHierarchy);
		}

		internal static void Awaken(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToList()) AwakeComponent(c);
			foreach (Transform child in go.transform.children.ToList()) Awaken(child.gameObject);
		}

		internal static void AwakeComponent(Component c)
		{
			if (c.awoken || c.destroyed || !c.owner.activeInHierarchy) return;
			c.awoken = true;
			Call(c, "Awake", null, false);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		// The message methods of a type by name, from the type towards its bases, private ones too.
		private static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo[] found;
			if (!methodCache.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					list.AddRange(t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
				}
				methodCache[key] = found = list.ToArray();
			}
			return found;
		}

		// Picks the method for a message: one parameter that takes the argument, else no parameter (the argument is dropped).
		private static MethodInfo Pick(Type type, string name, object value, bool hasValue)
		{
			MethodInfo[] methods = Methods(type, name);
			if (hasValue)
			{
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
				}
			}
			return methods.FirstOrDefault(m => m.GetParameters().Length == 0);
		}

		internal static bool Has(Component c, string name) { return Methods(c.GetType(), name).Length > 0; }

		// Calls a message method; an exception is logged and the frame goes on, as in Unity.
		internal static object Call(Component c, string name, object value, bool hasValue)
		{
			if (c == null || c.destroyed) return null;
			MethodInfo m = Pick(c.GetType(), name, value, hasValue);
			if (m == null)
			{
				if (Has(c, name)) Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name);
				return null;
			}
			try
			{
				return m.Invoke(c, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + c.GetType().Name + "." + name + "\n" + e.InnerException.StackTrace);
				return null;
			}
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if (go == null || !go.activeInHierarchy) return;
			bool received = false;
			foreach (Component c in go.components.ToList())
			{
				// Disabled behaviours are skipped here, while Unity's SendMessage also reaches
				// disabled scripts on an active object.
				if (c.destroyed || (c is Behaviour && !((Behaviour)c).enabled) || !Has(c, name)) continue;
				received = true;
				// a message method that is a coroutine runs as one
				IEnumerator routine = Call(c, name, value, hasValue) as IEnumerator;
				if (routine != null && c is MonoBehaviour) Start((MonoBehaviour)c, routine);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			routines.Add(c);
			Advance(c);
			return c;
		}

		private static void Advance(Coroutine c)
		{
			c.steppedFrame = frameCount;
			c.waitFor = null;
			c.resumeAt = 0;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogError(e.GetType().Name + ": " + e.Message + " in coroutine of " + c.owner.GetType().Name + "\n" + e.StackTrace);
				more = false;
			}
			if (!more)
			{
				c.done = true;
				return;
			}
			object current = c.routine.Current;
			if (current is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)current).seconds;
			else if (current is Coroutine) c.waitFor = (Coroutine)current;
			else if (current is IEnumerator) c.waitFor = Start(c.owner, (IEnumerator)current);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in routines) c.done |= ReferenceEquals(c.owner, owner);
		}

		internal static void StopCoroutines(GameObject go)
		{
			foreach (Coroutine c in routines)
			{
				for (Transform t = c.owner.owner.transform; t != null; t = t.parent)
				{
					if (t.gameObject == go) c.done = true;
				}
			}
		}
	}
}
