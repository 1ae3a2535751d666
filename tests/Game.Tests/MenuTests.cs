/*
 * Drives the menu scene through the host's scripted input lines ("wait", "touch", "click",
 * "swipe", "key", "send", "gui") and checks two streams: the activity and scene lines printed to
 * the console, read with Run.Output, and the visible labels and played animations, read with
 * Commands.Screen. Each test starts from a fresh prefs file, either through Run.Scene or through
 * the local Menu helper, which also marks the tutorial as viewed and registers empty level scenes
 * so a pick can load them. Titles and PanelTimes read the panel state that the scroll tests
 * compare before and after input. Run.Output clears what it returns, so a bare call between steps
 * drops earlier lines and later asserts see only what came after it.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MenuTests
	{
		[Fact]
		public void MenuOpensWithItsServicesTransitionMusicPanelsAndSavedSettings()
		{
			// The saved volume and touch prefs here are the values the asserts below must find
			// applied, and TutorialViewed is left unset.
			Run.Scene("Menu", "SoundVolume\tfloat\t0.4", "TouchSensitivity\tfloat\t0.7");
			Run.Input("wait 0.2");
			// One snapshot is taken, so every start call below is checked against the same 0.2
			// seconds of output.
			string start = Run.Output();
			foreach (string call in new[] { "onMainMenuStart()", "isLargeTablet()", "isBeta()", "ShouldShowLeaderboard()", "ShouldShowAchievements()", "UpdateHighScores()", "recordScreenViewAnalytics(MainMenu)" })
			{
				Assert.Contains("activity: " + call, start);
			}
			Assert.Contains("Coffin plays open", Commands.Screen());
			Assert.Contains("FaderPanel plays fadeIn", Commands.Screen());
			// The music has not started 0.2 seconds after load but has started by 0.4 seconds,
			// which pins its delayed start.
			Assert.DoesNotContain("BackgroundMusic sounds MenuMusic", Commands.Screen());
			Run.Input("wait 0.2");
			Assert.Contains("BackgroundMusic sounds MenuMusic", Commands.Screen());
			Assert.Equal(0.4f, AudioListener.volume, 3);
			// The music source plays at its own 0.8 scaled by the saved sound volume, so 0.8 × 0.4
			// = 0.32.
			Assert.Equal(0.8f * 0.4f, Run.Find<AudioSource>("BackgroundMusic").volume, 3);
			Assert.Equal(0.7f, Run.Find<MenuController>("MenuController").GetTouchSensitivity(), 3);
			Run.Input("wait 2");
			// After two seconds the intro has settled and the first five panels show these titles
			// in screen order.
			Assert.Equal(new[] { "Target Practice", "Single Player", "Multiplayer", "Boss Battle", "Challenges" }, Titles().Take(5));
		}

		private static string[] Titles()
		{
			// Substring(12) strips the 12-character prefix "TitleLabel: " and leaves only the
			// title.
			return Commands.Screen().Where(s => s.StartsWith("TitleLabel: ")).Select(t => t.Substring(12)).ToArray();
		}

		private static float[] PanelTimes()
		{
			// The tests treat each live panel's MenuPanelForward animation time as its scroll
			// position, so a drag or snap shows up as a change in this time.
			return EngineLoop.Live<MenuPanel>().Select(p => p.animation["MenuPanelForward"].time).ToArray();
		}

		// The menu with the tutorial seen, and blank levels to load.
		private static void Menu(params string[] prefs)
		{
			// TutorialViewed is appended after the caller's prefs, so a first pick goes straight
			// to its level instead of the controls tutorial.
			Run.Scene("Menu", prefs.Concat(new[] { "TutorialViewed\tint\t1" }).ToArray());
			// These empty builders are registered after the scene loads, and a pick of each level
			// then prints its "scene: … loaded" line, which is all these tests check.
			foreach (string level in new[] { "DDDLevel3", "TargetPractice", "MultiplayerLevel2", "BossLevel2" }) EngineLoop.RegisterScene(level, () => { });
		}

		[Fact]
		public void DraggingScrollsThePanelsSnapsThemAndRecyclesThoseBeyondTheVisibleFive()
		{
			Menu();
			Run.Input("wait 2");
			float[] before = PanelTimes();
			// A slow 40-pixel upward drag held for half a second must move the first panel forward
			// by more than 0.01 of animation time.
			Run.Input("touch 0 began 640 600", "touch 0 moved 640 590", "touch 0 moved 640 560", "wait 0.5");
			float[] moved = PanelTimes();
			Assert.True(moved[0] > before[0] + 0.01f);
			Run.Input("touch 0 ended 640 560", "wait 3");
			// After release and three seconds, every panel time is a multiple of 0.5, so each has
			// snapped to a whole slot, for example 1.0 rather than 1.13.
			foreach (float t in PanelTimes()) Assert.Equal(0f, t % 0.5f, 2);
			// A fast 300-pixel upward swipe scrolls two slots. Titles still returns exactly five
			// labels, so the panels that left the top came back carrying the next titles.
			Run.Input("swipe 640 600 640 300 0.3", "wait 3");
			Assert.Equal(new[] { "Multiplayer", "Boss Battle", "Challenges", "Showdown", "Ghost Town" }, Titles());
		}

		[Fact]
		public void ClickingAPanelAfterTheIntroLoadsItsLevelAndALockedOneShowsComingSoon()
		{
			Menu();
			// The click at 0.5 seconds falls inside the intro and must produce no MenuSelection
			// record.
			Run.Input("wait 0.5", "click Single Player", "wait 1.5");
			Assert.DoesNotContain("MenuSelection", Run.Output());
			Run.Input("click Single Player", "wait 3");
			// A Single Player pick marks the first level as played and starts it at part 1.
			Assert.Equal(1, PlayerPrefs.GetInt("FirstLevelPlayed", 0));
			Assert.Equal(1, PlayerPrefs.GetInt("LevelPart", 0));
			Assert.Contains("WantedText: WANTED", Commands.Screen());
			Assert.Contains("activity: recordAnalytics(MenuSelection, MM_SINGLE_PLAYER)", Run.Output());
			// The scene must not load within 3.9 seconds of the click but must load by 4.1
			// seconds, with the progress bar shown just before.
			Run.Input("wait 0.9");
			Assert.DoesNotContain("scene:", Run.Output());
			Run.Input("wait 0.2");
			Assert.Contains("activity: ShowLoadProgressBar(True)\nscene: DDDLevel3 loaded", Run.Output());

			// Each pair is a panel title and the scene it loads. Only the Target Practice pick
			// sets TargetPracticePlayed.
			foreach (string[] pick in new[] { new[] { "Target Practice", "TargetPractice" }, new[] { "Multiplayer", "MultiplayerLevel2" }, new[] { "Boss Battle", "BossLevel2" } })
			{
				Menu();
				// The 4.1-second wait covers the load delay measured above.
				Run.Input("wait 2", "click " + pick[0], "wait 4.1");
				Assert.Contains("scene: " + pick[1] + " loaded", Run.Output());
				Assert.Equal(pick[1] == "TargetPractice" ? 1 : 0, PlayerPrefs.GetInt("TargetPracticePlayed", 0));
			}

			Menu();
			Run.Input("wait 2");
			// This discards earlier output so that the scene check after the Challenges click sees
			// only that click's effects.
			Run.Output();
			Run.Input("click Challenges", "wait 5");
			Assert.Contains("DialogTitle: Coming Soon", Commands.Screen());
			Assert.DoesNotContain("scene:", Run.Output());
		}

		[Fact]
		public void APlayedFirstLevelKeepsSinglePlayerFirst()
		{
			// With FirstLevelPlayed already set, Single Player stays first instead of Target
			// Practice, which leads in the first test's order.
			Menu("FirstLevelPlayed\tint\t1");
			Run.Input("wait 2");
			Assert.Equal("Single Player", Titles()[0]);
		}

		[Fact]
		public void TheFirstPickRunsTheControlsTutorialThenLoadsAndHelpReturnsToTheMenu()
		{
			// Without TutorialViewed, the first pick runs the controls tutorial before its level.
			Run.Scene("Menu");
			EngineLoop.RegisterScene("TargetPractice", () => { });
			Run.Input("wait 2", "click Target Practice", "wait 0.5");
			Assert.Contains("MenuCamera plays CameraMenuToControls", Commands.Screen());
			Assert.Contains("ControlsMotionText: Tilt the phone to aim", Commands.Screen());
			// Each tap advances the tutorial to its next text. The fourth tap ends it and saves
			// TutorialViewed.
			foreach (string text in new[] { "ControlsTouchText: Drag to look around", "ControlsFireText: Tap to fire", "ControlsReloadText: Tip the phone down to reload" })
			{
				Run.Input("touch 0 began 100 100", "touch 0 ended 100 100");
				Assert.Contains(text, Commands.Screen());
			}
			Run.Input("touch 0 began 100 100", "touch 0 ended 100 100");
			Assert.Equal(1, PlayerPrefs.GetInt("TutorialViewed", 0));
			Run.Input("wait 4.1");
			Assert.Contains("scene: TargetPractice loaded", Run.Output());

			Menu();
			// Help replays the same tutorial screens. Four taps step through them and send the
			// camera back to the menu, where a pick loads a level again.
			Run.Input("wait 2", "click HelpButton", "wait 0.1");
			Assert.Contains("activity: recordScreenViewAnalytics(HelpScreen)", Run.Output());
			for (int i = 0; i < 4; i++) Run.Input("touch 0 began 100 100", "touch 0 ended 100 100");
			Assert.Contains("MenuCamera plays CameraControlsToMenu", Commands.Screen());
			Run.Input("wait 2", "click Boss Battle", "wait 4.1");
			Assert.Contains("scene: BossLevel2 loaded", Run.Output());
		}

		[Fact]
		public void OptionsSaveSoundVibrationAndTouchAndResetTheTutorial()
		{
			Menu("HintShown-HINT_RELOAD\tint\t1", "DeadCardUsed\tint\t1");
			Run.Input("wait 2", "click OptionsButton", "wait 0.6");
			Assert.True(Commands.Find("OptionsWindow").activeInHierarchy);
			// While the options window is open, a swipe must leave every panel time unchanged.
			float[] before = PanelTimes();
			Run.Input("swipe 640 600 640 300 0.3", "wait 1");
			Assert.Equal(before, PanelTimes());
			Run.Input("slider VolumeSlider 0.3", "toggle VibrationToggle false", "slider TouchSlider 0.9");
			Assert.Equal(0.3f, AudioListener.volume, 3);
			Assert.Equal(0.8f * 0.3f, Run.Find<AudioSource>("BackgroundMusic").volume, 3);
			Run.Input("click ResetTutorialButton");
			Assert.Contains("DialogTitle: Tutorial Reset", Commands.Screen());
			Run.Input("click DialogOkButton", "click OptionsCloseButton", "wait 1.1");
			OptionsDialog options = EngineLoop.Live<OptionsDialog>().First();
			Assert.False(options.dialogPanel.activeInHierarchy);
			// With a default of 1, a key missing from the prefs fails the check, so each key must
			// actually be stored as 0.
			foreach (string key in new[] { "TutorialViewed", "ControlsButtonInfoShown", "SwipeRightHintShown", "RecenterHelpShown", "DeadCardUsed", "HintShown-HINT_RELOAD", "VibrationsEnabled" })
			{
				Assert.Equal(0, PlayerPrefs.GetInt(key, 1));
			}

			// The host saves at its end; the next run reads the file.
			PlayerPrefs.Save();
			// Save and Load stand in for a restart. Setting the volume to 1 first means the
			// reloaded menu must restore 0.3 from prefs on its own.
			PlayerPrefs.Load();
			AudioListener.volume = 1;
			EngineLoop.LoadScene("Menu");
			Run.Input("wait 0.1");
			Assert.Equal(0.3f, AudioListener.volume, 3);
			options = EngineLoop.Live<OptionsDialog>().First();
			Assert.Equal(0.9f, options.touchSlider.value, 3);
			Assert.False(options.vibrationToggle.value);
		}

		[Fact]
		public void ServiceButtonsBackKeyAndBannerCallbacksReachTheActivity()
		{
			Menu();
			// The two service buttons each show their screen and record a screen view, and Escape
			// reaches the activity as a back press.
			Run.Input("wait 2", "click LeaderboardButton", "click AchievementsButton", "key Escape");
			string output = Run.Output();
			Assert.Contains("activity: ShowLeaderboard()\nactivity: recordScreenViewAnalytics(LeaderboardScreen)", output);
			Assert.Contains("activity: ShowAchievements()\nactivity: recordScreenViewAnalytics(AchievementsScreen)", output);
			Assert.Contains("activity: onUnityBackPressed()", output);
			// An expanded banner pauses the game by setting timeScale to 0, and minimizing it
			// restores 1.
			Run.Input("send MenuController OnBannerExpanded");
			Assert.Equal(0f, Time.timeScale);
			Run.Input("send MenuController OnBannerMinimized");
			Assert.Equal(1f, Time.timeScale);
			Assert.Contains("On Banner Minimized", Run.Output());
		}

		[Fact]
		public void TheLevelMusicFadesInToItsVolume()
		{
			Run.Quiet("DDDLevel3");
			Run.Input("wait 1");
			BackgroundMusic music = Run.Find<BackgroundMusic>("Music");
			// The fade runs for one second: halfway through the volume is between 0.1 and 0.2, and
			// after 1.1 seconds it holds 0.7 × 0.45 = 0.315.
			music.PlayFadeIn(1);
			Run.Input("wait 0.5");
			Assert.InRange(music.audio.volume, 0.1f, 0.2f);
			Run.Input("wait 0.6");
			Assert.Equal(0.7f * 0.45f, music.audio.volume, 3);
		}

		[Fact]
		public void AQuickVerticalSwipeOverTheInventoryListSelectsNothing()
		{
			Run.Quiet("DDDLevel3");
			// This aim and tap is the one RewardTests uses to win explosive bullets. The waits let
			// the reward reach the inventory before it opens.
			Run.Input("wait 1", "orient -12 -0.7 0", "wait 1.5", "tap 640 360", "wait 2", "orient 0 0 0", "wait 1", "click InventoryButton", "wait 0.1");
			// Reading the screen here drops earlier play events, so the check after the swipe sees
			// only what the swipe caused.
			Commands.Screen();
			// The swipe ends at 1100,397, the spot where a tap selects the first item, yet a
			// 0.2-second drag there must not select it or close the inventory.
			Run.Input("swipe 1100 250 1100 397 0.2", "wait 0.6");
			Assert.DoesNotContain("GUI played Select", Commands.Screen());
			Assert.True(GameObject.FindGameObjectWithTag("GUI").GetComponent<GUIController>().IsInventoryOpen());
		}

		[Fact]
		public void TheIMGUIMenuButtonsLoadTheirLevels()
		{
			Menu();
			// The "gui" command presses the immediate-mode button with that label, and the press
			// must load the level without the two-second intro wait.
			Run.Input("wait 0.1", "gui Boss Battle", "wait 0.1");
			Assert.Contains("scene: BossLevel2 loaded", Run.Output());
		}
	}
}
