// Test helper: a fresh prefs file, the host's scenes, console output captured, and the host's input commands.
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public static class Run
	{
		private static StringWriter output;

		// A level past its once-per-save screens and first hints.
		public static void Quiet(string name, params string[] prefs)
		{
			Scene(name, new[] { "ControlsButtonInfoShown\tint\t1", "RecenterHelpShown\tint\t1", "HintShown-HINT_FOLLOW_ARROW\tint\t1", "HintShown-HINT_TARGET_OBJECTS\tint\t1" }.Concat(prefs).ToArray());
		}

		// Loads a scene with the given prefs lines (key<TAB>int|float|string<TAB>value) and captures what it prints.
		public static void Scene(string name, params string[] prefs)
		{
			string file = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".prefs");
			File.WriteAllLines(file, prefs);
			Environment.SetEnvironmentVariable("GAME_PREFS", file);
			PlayerPrefs.Load();
			Time.timeScale = 1;
			AndroidStandIn.NativeSensors.Azimuth = AndroidStandIn.NativeSensors.Pitch = AndroidStandIn.NativeSensors.Roll = 0;
			EngineLoop.quitRequested = false;
			output = new StringWriter();
			Console.SetOut(output);
			Scenes.Register();
			EngineLoop.RegisterScene("Empty", () => { });
			EngineLoop.LoadScene(name);
		}

		public static void Input(params string[] lines)
		{
			foreach (string line in lines) Commands.Run(line);
		}

		// What was printed since the last call.
		public static string Output()
		{
			string text = output.ToString();
			output.GetStringBuilder().Clear();
			return text;
		}

		// A box of a tag, of that size, that notes what it is told.
		public static Struck Thing(string tag, Vector3 position, Vector3 size)
		{
			GameObject thing = Scenes.Obj(tag, null, tag);
			thing.Add<BoxCollider>().size = size;
			thing.transform.position = position;
			return thing.Add<Struck>();
		}

		public static T Find<T>(string name) where T : Component
		{
			return Commands.Find(name).GetComponent<T>();
		}
	}
}
