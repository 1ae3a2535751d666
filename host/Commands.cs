// The host's input commands: each line feeds input to the engine stand-in or runs frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AndroidStandIn;
using UnityEngine;

namespace Host
{
	public static class Commands
	{
		private static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		// Runs frames for this many seconds of game time.
		public static void Wait(float seconds)
		{
			int frames = (int)Math.Round(seconds / EngineLoop.FrameTime);
			for (int i = 0; i < frames && !EngineLoop.quitRequested; i++) EngineLoop.Step();
		}

		// Runs one command line; false when the run should end.
		public static bool Run(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) return true;
			string[] a = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string rest = line.Substring(a[0].Length).Trim();
			switch (a[0])
			{
				case "quit":
					return false;
				case "wait":
					Wait(F(a[1]));
					break;
				case "touch":
					Input.SetTouch(int.Parse(a[1]), Phase(a[2]), F(a[3]), F(a[4]));
					EngineLoop.Step();
					break;
				case "tap":
					Input.SetTouch(0, TouchPhase.Began, F(a[1]), F(a[2]));
					Wait(0.1f);
					Input.SetTouch(0, TouchPhase.Ended, F(a[1]), F(a[2]));
					EngineLoop.Step();
					break;
				case "swipe":
					Swipe(F(a[1]), F(a[2]), F(a[3]), F(a[4]), F(a[5]));
					break;
				case "tilt":
					Input.acceleration = new Vector3(F(a[1]), F(a[2]), F(a[3]));
					break;
				case "orient":
					NativeSensors.Azimuth = F(a[1]);
					NativeSensors.Pitch = F(a[2]);
					NativeSensors.Roll = F(a[3]);
					break;
				case "key":
				case "button":
					Input.Press(a[1]);
					EngineLoop.Step();
					break;
				case "axis":
					Input.SetAxis(a[1], F(a[2]));
					break;
				case "click":
					Click(rest);
					break;
				case "slider":
					Find(a[1])?.GetComponent<UIProgressBar>().value = F(a[2]);
					break;
				case "toggle":
					Find(a[1])?.GetComponent<UIToggle>().value = bool.Parse(a[2]);
					break;
				case "gui":
					GUI.Press(rest);
					EngineLoop.Step();
					break;
				case "send":
					GameObject target = Find(a[1]);
					if (target == null) break;
					if (a.Length > 3) target.SendMessage(a[2], string.Join(" ", a.Skip(3)));
					else target.SendMessage(a[2]);
					break;
				case "screen":
					foreach (string shown in Screen()) Console.WriteLine(shown);
					break;
				case "prefs":
					foreach (string pref in PlayerPrefs.Lines()) Console.WriteLine(pref);
					break;
				default:
					Console.WriteLine("unknown command: " + line);
					break;
			}
			return !EngineLoop.quitRequested;
		}

		private static TouchPhase Phase(string name)
		{
			return name == "began" ? TouchPhase.Began : name == "moved" ? TouchPhase.Moved : TouchPhase.Ended;
		}

		private static void Swipe(float x1, float y1, float x2, float y2, float seconds)
		{
			Input.SetTouch(0, TouchPhase.Began, x1, y1);
			EngineLoop.Step();
			int frames = Math.Max(1, (int)Math.Round(seconds / EngineLoop.FrameTime));
			for (int i = 1; i <= frames; i++)
			{
				Input.SetTouch(0, TouchPhase.Moved, x1 + (x2 - x1) * i / frames, y1 + (y2 - y1) * i / frames);
				EngineLoop.Step();
			}
			Input.SetTouch(0, TouchPhase.Ended, x2, y2);
			EngineLoop.Step();
		}

		private static IEnumerable<GameObject> Active()
		{
			return EngineLoop.objects.Where(o => o.InScene && o.activeInHierarchy).ToList();
		}

		// The active object of that name in the scene.
		public static GameObject Find(string name)
		{
			GameObject found = Active().FirstOrDefault(o => o.name == name);
			if (found == null) Console.WriteLine("no active object " + name);
			return found;
		}

		// NGUI's click: OnClick sent to the object (or to the clickable object that shows that label text), which runs the delegates the scene wired to it.
		public static void Click(string name)
		{
			GameObject target = Active().FirstOrDefault(o => o.name == name);
			if (target == null)
			{
				UILabel label = Active().SelectMany(o => o.components.OfType<UILabel>()).FirstOrDefault(l => l.text == name);
				for (Transform t = label != null ? label.transform : null; t != null && target == null; t = t.parent)
				{
					if (t.gameObject.components.Any(c => EngineLoop.Has(c, "OnClick"))) target = t.gameObject;
				}
			}
			if (target == null)
			{
				Console.WriteLine("no active object " + name);
				return;
			}
			EngineLoop.Send(target, "OnClick", null, false, SendMessageOptions.DontRequireReceiver);
		}

		// NGUI draws a widget only while it and the panels above it have some alpha.
		private static bool Visible(Component c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				if (t.gameObject.components.OfType<UIRect>().Any(r => r.alpha <= 0)) return false;
			}
			return true;
		}

		// What the player sees and hears: the text of every active UILabel, GUIText and TextMesh, the clips that play, the music and the sounds played since the last look.
		public static List<string> Screen()
		{
			List<string> shown = new List<string>();
			foreach (GameObject o in Active())
			{
				foreach (Component c in o.components)
				{
					string text = c is UILabel ? ((UILabel)c).text : c is GUIText ? ((GUIText)c).text : c is TextMesh ? ((TextMesh)c).text : null;
					if (!string.IsNullOrEmpty(text) && Visible(c)) shown.Add(o.name + ": " + text);
					if (c is Animation)
					{
						foreach (AnimationState s in (Animation)c)
						{
							if (s.playing) shown.Add(o.name + " plays " + s.name);
						}
					}
					if (c is AudioSource)
					{
						AudioSource source = (AudioSource)c;
						if (source.isPlaying) shown.Add(o.name + " sounds " + source.clip.name);
						shown.AddRange(source.oneShots.Select(clip => o.name + " played " + clip));
						source.oneShots.Clear();
					}
				}
			}
			return shown;
		}
	}
}
