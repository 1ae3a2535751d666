// The start: registers the scenes, loads "Menu" (or the level named as first argument) and runs the input commands read from standard input.
using System;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Scenes.Register();
			PlayerPrefs.Load();
			EngineLoop.LoadScene(args.Length > 0 ? args[0] : "Menu");
			string line;
			while (!EngineLoop.quitRequested && (line = Console.ReadLine()) != null)
			{
				if (!Commands.Run(line)) break;
			}
			PlayerPrefs.Save();
			return 0;
		}
	}
}
