/*
 * Checks the screen shown at the end of a story part: score count-up, stars, bystander pose,
 * fireworks, the saved best, and where each button leads. Story loads the level with the quiet
 * prefs plus any extra ones and returns the player's health component, whose LevelComplete opens
 * the screen directly. Pose turns the bystander animator's current state hash back into a name by
 * hashing each known pose with its "Base Layer." prefix, and First throws if none matches. The
 * saved prefs are checked as "key = value" lines through PlayerPrefs.Lines.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RewardScreenTests
	{
		// The story level past its once-per-save screens and first hints, at a saved part, with more prefs.
		private static PlayerHealth Story(params string[] prefs)
		{
			Run.Quiet("DDDLevel3", prefs);
			Run.Input("wait 2.5");
			return GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerHealth>();
		}

		private static bool Shows(string text) { return Commands.Screen().Contains(text); }

		private static string Pose()
		{
			int hash = Commands.Find("BystanderModel").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash;
			// The candidates are listed in the order the star test indexes them, from one star to
			// three: SadIdle, ClapIdle, VictoryIdle.
			return new[] { "Idle", "LeaningIdle", "SadIdle", "ClapIdle", "VictoryIdle" }.First(p => Animator.StringToHash("Base Layer." + p) == hash);
		}

		[Fact]
		public void APartsEndCountsUpTheScoreAwardsStarsPosesTheBystanderFiresFireworksAndContinuesWhereThePlayerStands()
		{
			Story();
			// A score of 6500 added before the part ends is what the screen later counts up to and
			// saves.
			Run.Find<ScoreKeeper>("ScoreText").AddToScore(6500);
			string log = "";
			// This polls for up to 40 seconds in 0.1-second steps. It keeps the output it reads,
			// because each read clears the captured text.
			for (int i = 0; i < 400 && !log.Contains("Level Complete"); i++)
			{
				Run.Input("wait 0.1");
				log += Run.Output();
			}
			Run.Input("wait 2.1");
			Assert.Equal("LeaningIdle", Pose());
			string output = Run.Output();
			Assert.Contains("activity: onUpdateHighScore()", output);
			Assert.Contains("activity: PostToLeaderboard(LEADERBOARD_1, 6500)", output);
			// An empty Except means both lines are present. The key suffix is the level name
			// followed by the part number, so DDDLevel31 is part 1.
			Assert.Empty(new[] { "HighScore-DDDLevel31 = 6500", "NumStars-DDDLevel31 = 3" }.Except(PlayerPrefs.Lines()));
			Run.Input("wait 1");
			// Substring(13) strips "RewardText: $". One second into the count-up the shown amount
			// must be between 2500 and 4000, not yet at 6500.
			string counted = Commands.Screen().First(s => s.StartsWith("RewardText: $"));
			Assert.InRange(int.Parse(counted.Substring(13)), 2500, 4000);
			Run.Input("wait 2.2");
			List<string> shown = Commands.Screen();
			Assert.Contains("RewardText: $6500", shown);
			Assert.Contains("Star1 plays StarFlyInFromRight", shown);
			Run.Input("wait 2.1");
			Assert.Contains("Star3 plays StarFlyInFromLeft", Commands.Screen());
			// The new-high-score text waits until after the third star, arriving together with the
			// fireworks and the victory pose.
			Assert.False(Shows("HighScoreText: New High Score !"));
			Run.Input("wait 0.8");
			shown = Commands.Screen();
			Assert.Contains("HighScoreText: New High Score !", shown);
			Assert.Contains("Fireworks played Fireworks", shown);
			Assert.Equal("VictoryIdle", Pose());

			// Continue advances LevelPart to 2, shows the next part's title, and keeps the player
			// at the same x instead of moving them back.
			float x = GameObject.FindGameObjectWithTag("player").transform.position.x;
			Run.Input("click ContinueButton", "wait 2.1");
			Assert.False(Shows("RewardText: $6500"));
			Assert.Equal(2, PlayerPrefs.GetInt("LevelPart", 0));
			Run.Input("wait 1");
			Assert.True(Shows("PartTitle: Death Alley"));
			Assert.Equal(x, GameObject.FindGameObjectWithTag("player").transform.position.x, 1);
		}

		[Fact]
		public void StarsFollowThePartsThresholdsAndPickTheBystandersPoseWithFireworksOnlyForThree()
		{
			Story();
			RewardScreen screen = Run.Find<RewardScreen>("RewardScreen");
			// Each case is {part, score, expected stars}. For part 1, 3999 gets one star, 4000
			// gets two, and 6000 gets three.
			int[][] cases = { new[] { 1, 3999, 1 }, new[] { 1, 4000, 2 }, new[] { 1, 6000, 3 } };
			foreach (int[] c in cases)
			{
				screen.Show(c[0], c[1]);
				Assert.Contains(c[2] + " stars, " + c[1] + ")", Run.Output());
				// This drops earlier screen events so the fireworks check sees only this case's.
				Commands.Screen();
				Run.Input("wait 6");
				// The pose index is the star count minus one, and only three stars fire fireworks.
				Assert.Equal(new[] { "SadIdle", "ClapIdle", "VictoryIdle" }[c[2] - 1], Pose());
				Assert.Equal(c[2] == 3, Commands.Screen().Contains("Fireworks played Fireworks"));
			}
			// Zero stars plays no fly-in and no star animation.
			Run.Find<Stars>("Stars").ShowStars(0);
			Run.Input("wait 0.5");
			Assert.DoesNotContain(Commands.Screen(), s => s.Contains(" plays StarFly") || s == "Stars played Star");
		}

		[Fact]
		public void TheBestIsSavedOnlyWhenHigherAndEachPartIsJudgedByItsOwnBest()
		{
			// With a saved best of 5000 for part 1, a score of 4500 sends no high-score update,
			// keeps the old best, and shows it.
			PlayerHealth player = Story("HighScore-DDDLevel31\tint\t5000", "NumStars-DDDLevel31\tint\t3");
			player.LevelComplete(4500);
			Run.Input("wait 2.1");
			Assert.DoesNotContain("onUpdateHighScore", Run.Output());
			Run.Input("wait 6");
			Assert.True(Shows("HighScoreText: High Score: $5000"));
			Assert.Empty(new[] { "HighScore-DDDLevel31 = 5000", "NumStars-DDDLevel31 = 3" }.Except(PlayerPrefs.Lines()));

			Run.Input("click ContinueButton", "wait 2.1");
			// Part 2 has no saved best, so even 800 is a new high score. It is posted to the
			// second leaderboard and earns one star.
			player.LevelComplete(800);
			Run.Input("wait 2.1");
			string output = Run.Output();
			Assert.Contains("activity: onUpdateHighScore()", output);
			Assert.Contains("activity: PostToLeaderboard(LEADERBOARD_2, 800)", output);
			List<string> seen = new List<string>();
			// Six seconds of screen lines are gathered, and the only fly-in among them is the
			// first star's.
			for (int i = 0; i < 60; i++)
			{
				Run.Input("wait 0.1");
				seen.AddRange(Commands.Screen());
			}
			Assert.Equal(new[] { "Star1 plays StarFlyInFromRight" }, seen.Where(s => s.Contains(" plays StarFly")).Distinct());
			Assert.True(Shows("HighScoreText: New High Score !"));
			Assert.Empty(new[] { "HighScore-DDDLevel32 = 800", "NumStars-DDDLevel32 = 1" }.Except(PlayerPrefs.Lines()));
		}

		[Fact]
		public void AfterTheLastPartContinueStartsOverWithTheEndOfBetaOrTheMenuAndTheOtherButtonsRestartOrLeave()
		{
			// After part 3, Continue shows the end-of-beta text, resets LevelPart to 1, and loads
			// no scene.
			Story("LevelPart\tint\t3").LevelComplete(100);
			Run.Input("wait 2.1");
			Run.Output();
			Run.Input("click ContinueButton", "wait 3.1");
			Assert.True(Shows("EndOfBetaText: Thanks for playing the beta!"));
			Assert.Equal(1, PlayerPrefs.GetInt("LevelPart", 0));
			Assert.DoesNotContain("scene:", Run.Output());

			// This variant clears the reward screen's end-of-beta dialog, and without it Continue
			// loads the menu.
			EngineLoop.RegisterScene("NoBetaDialog", () => Scenes.Level().guiController.rewardScreenObject.GetComponent<RewardScreen>().endOfBetaDialogObject = null);
			Run.Scene("NoBetaDialog", "ControlsButtonInfoShown\tint\t1", "LevelPart\tint\t3");
			Run.Input("wait 1");
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerHealth>().LevelComplete(100);
			Run.Input("wait 2.1", "click ContinueButton", "wait 3.1");
			Assert.Contains("scene: Menu loaded", Run.Output());

			// Restart reloads the story level and Menu loads the menu.
			foreach (string[] pick in new[] { new[] { "RestartButton", "DDDLevel3" }, new[] { "MenuButton", "Menu" } })
			{
				Story().LevelComplete(100);
				Run.Input("wait 2.1", "click " + pick[0], "wait 3.1");
				Assert.Contains("scene: " + pick[1] + " loaded", Run.Output());
			}
		}
	}
}
