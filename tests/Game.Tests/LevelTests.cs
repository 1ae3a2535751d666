using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LevelTests
	{
		// The story level with the once-per-save screens already seen, unless prefs say otherwise.
		private static LevelRig Level(params string[] prefs)
		{
			Run.Scene("DDDLevel3", new[] { "ControlsButtonInfoShown\tint\t1", "RecenterHelpShown\tint\t1" }.Concat(prefs).ToArray());
			return Rig();
		}

		private static LevelRig Rig()
		{
			LevelRig rig = new LevelRig();
			rig.gui = GameObject.FindGameObjectWithTag("GUI");
			rig.guiController = rig.gui.GetComponent<GUIController>();
			rig.camera = GameObject.FindGameObjectWithTag("MainCamera");
			rig.body = rig.camera.transform.parent.gameObject;
			return rig;
		}

		private static bool Shows(string text) { return Commands.Screen().Contains(text); }

		[Fact]
		public void TheLevelStartsAtTheSavedPartWithItsServicesTitleAndHud()
		{
			LevelRig rig = Level("LevelPart\tint\t2");
			Run.Input("wait 0.1");
			Assert.True(rig.guiController.scorePanel.alpha < 0.2f);
			Assert.True(Shows("PartNumber: Part 2"));
			Assert.True(Shows("PartTitle: Death Alley"));
			Run.Input("wait 2.4");
			string output = Run.Output();
			foreach (string call in new[] { "nativeCodeAvailable()", "isLowPowerDevice()", "isGyroscopeAvailable()", "getMemoryClass()", "onStartGame(False)", "onLevelStart()", "ShowLoadProgressBar(False)", "recordOneTimeUserMetric(MT-Part2Start)" })
			{
				Assert.Contains("activity: " + call, output);
			}
			Assert.Equal(1f, rig.guiController.scorePanel.alpha);
			Assert.Equal(100f, rig.body.transform.position.x, 1);
			Assert.Equal(2, rig.guiController.GetCurrentLevelPart());

			// A saved part past the last starts part 1, and says so.
			Level("LevelPart\tint\t4");
			Run.Input("wait 0.1");
			Assert.True(Shows("PartNumber: Part 1"));
			Assert.Contains("LevelLoaded_DDDLevel3_Good Intentions", Run.Output());
		}

		[Fact]
		public void TimedHintsShowOncePerSave()
		{
			Level();
			Run.Input("wait 4.4");
			Assert.False(Shows("DialogText: Follow the arrow to find the way"));
			Run.Input("wait 0.2");
			Assert.True(Shows("DialogText: Follow the arrow to find the way"));
			Assert.Equal(1, PlayerPrefs.GetInt("HintShown-HINT_FOLLOW_ARROW", 0));
			Run.Input("click DialogOkButton", "wait 3.5");
			Assert.True(Shows("DialogText: Shoot the targets for rewards"));
			Run.Input("click DialogOkButton");
			EngineLoop.LoadScene("DDDLevel3");
			Run.Input("wait 9");
			Assert.False(Shows("DialogOkButton") || EngineLoop.Live<DialogController>().First().IsDialogShowing());
		}

		[Fact]
		public void TheBodyRidesTheRailTurnsToEachTargetAndTheLastEndsThePart()
		{
			LevelRig rig = Level("HintShown-HINT_FOLLOW_ARROW\tint\t1", "HintShown-HINT_TARGET_OBJECTS\tint\t1");
			Transform arrow = rig.camera.transform.Find("NavigationArrow");
			Run.Input("wait 9");
			Assert.True(rig.body.transform.position.z < 3);
			Assert.Equal(270f, arrow.localEulerAngles.z, 0);
			Run.Input("wait 5");
			Assert.Equal(12f, rig.body.transform.position.z, 0);
			Assert.Equal(315f, arrow.localEulerAngles.z, 0);
			Run.Input("wait 11");
			Assert.DoesNotContain("Level Complete", Run.Output());
			Assert.InRange(rig.body.transform.eulerAngles.y, 40f, 60f);
			Run.Input("wait 3");
			Assert.Contains("Level Complete", Run.Output());
			Run.Input("wait 2.5");
			Assert.True(Shows("Music sounds RewardMusic"));
		}
	}
}
