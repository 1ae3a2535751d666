/*
 * Plays the target-practice range: scoring through the score keeper, reward climbing and reset
 * rules, tin cans, the bottle, bullet holes, and the run from the menu to the reward screen.
 * Practice loads the range with the Seen prefs and returns the main camera. Shoot aims by
 * correcting the phone tilt against the camera's actual pitch and then taps the centre. Respawned
 * waits for a destroyed object and finds its replacement by name, and Flashes checks that the
 * replacement sits in place and blinks its model. Some tests call RecordTargetHitScore directly to
 * control the timing between hits exactly.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TargetPracticeTests
	{
		/// <summary>
		/// These are the once-per-save screens and range hints marked as seen, so play starts
		/// without dialogs.
		/// </summary>
		private static readonly string[] Seen = { "ControlsButtonInfoShown\tint\t1", "RecenterHelpShown\tint\t1", "HintShown-HINT_TARGET_PRACTICE\tint\t1", "HintShown-HINT_TIN_CAN\tint\t1" };

		// The range with the once-per-save screens and hints already seen, waiting at its first post.
		private static Transform Practice()
		{
			Run.Scene("TargetPractice", Seen);
			Run.Input("wait 2.5");
			return GameObject.FindGameObjectWithTag("MainCamera").transform;
		}

		private static bool Shows(string text) { return Commands.Screen().Contains(text); }

		// Tilts the phone until the camera looks at the point (each shot's kick lifts the aim), then taps.
		private static void Shoot(Transform camera, Vector3 point)
		{
			Vector3 d = point - camera.position;
			// Yaw and pitch in degrees come from the offset to the point. For example, 3 right, 1
			// up and 20 ahead give yaw atan2(3, 20) ≈ 8.53 and pitch −atan2(1, 20.22) ≈ −2.83,
			// where a negative pitch looks up.
			double yaw = Math.Atan2(d.x, d.z) * 180 / Math.PI, pitch = -Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * 180 / Math.PI, tilt = pitch;
			for (int i = 0; i < 3; i++)
			{
				// Invariant formatting keeps a dot as the decimal separator in the command
				// whatever the culture.
				Run.Input(FormattableString.Invariant($"orient {yaw} {tilt / 1.1} 0"), "wait 0.4");
				float x = camera.localEulerAngles.x;
				// The camera's x angle is wrapped into −180..180 before the gap is added. For
				// example, a wanted −2.83 against a read 357, which wraps to −3, adds 0.17 to the
				// tilt.
				tilt += pitch - (x > 180 ? x - 360 : x);
			}
			Run.Input("tap 640 360");
		}

		// The copy that takes the place of an object once it is gone.
		private static GameObject Respawned(GameObject gone, string name)
		{
			// A destroyed object compares equal to null, so this waits up to ten seconds for it to
			// go.
			for (int i = 0; i < 100 && gone != null; i++) Run.Input("wait 0.1");
			return Commands.Find(name);
		}

		// A fresh copy appears at its place and flashes its model.
		private static void Flashes(GameObject copy, string model, Vector3 place)
		{
			Assert.True((copy.transform.position - place).magnitude < 0.1f);
			Renderer renderer = copy.transform.Find(model).renderer;
			// The model is hidden 0.17 seconds in and visible again 0.9 seconds later.
			Run.Input("wait 0.17");
			Assert.False(renderer.enabled);
			Run.Input("wait 0.9");
			Assert.True(renderer.enabled);
		}

		[Fact]
		public void AShotBoardScoresItsRewardThroughTheScoreKeeperAndFloatsItInGreen()
		{
			Transform camera = Practice();
			Shoot(camera, Commands.Find("Board1").transform.position);
			Assert.True(Shows("PointsText(Clone): $100"));
			// An ordinary hit floats its points in green.
			Assert.Equal(Color.green, Run.Find<MeshRenderer>("PointsText(Clone)").material.color);
			Run.Input("wait 0.6");
			Assert.True(Shows("ScoreText: $100"));
		}

		[Fact]
		public void HitsOfATypeClimbItsRewardsRepeatTheLastAndStartOverAfterTheResetCountOrTime()
		{
			Practice();
			ScoreKeeper keeper = Run.Find<ScoreKeeper>("ScoreText");
			TargetObject[] boards = { Run.Find<TargetObject>("Board1"), Run.Find<TargetObject>("Board2") };
			int[] paid = new int[7];
			for (int i = 0; i < 7; i++)
			{
				// Hits come one second apart on two boards of the same type, except that the last
				// comes after 3.2 seconds.
				Run.Input(i == 6 ? "wait 3.2" : "wait 1");
				paid[i] = keeper.RecordTargetHitScore(boards[i % 2]).points;
			}
			// The reward climbs 100, 200, 300 and repeats 300. The sixth hit starts over after the
			// reset count, and the seventh starts over after the long gap. The total is 1400.
			Assert.Equal(new[] { 100, 200, 300, 300, 300, 100, 100 }, paid);
			Assert.Equal(1400, keeper.GetScore());
		}

		[Fact]
		public void QuickHitsPayDoubleInBlueSlowOnesHalfInYellowAndASingleRewardTargetPaysFlat()
		{
			Practice();
			ScoreKeeper keeper = Run.Find<ScoreKeeper>("ScoreText");
			TargetObject board = Run.Find<TargetObject>("Board1");
			ScoreInfo first = keeper.RecordTargetHitScore(board);
			Run.Input("wait 0.4");
			ScoreInfo quick = keeper.RecordTargetHitScore(board);
			Run.Input("wait 2.2");
			ScoreInfo slow = keeper.RecordTargetHitScore(board);
			// A hit 0.4 seconds after the last doubles the climbed 200 to 400 in blue. One 2.2
			// seconds later halves the climbed 300 to 150 in yellow.
			Assert.Equal(new[] { 100, 400, 150 }, new[] { first.points, quick.points, slow.points });
			Assert.Equal(new[] { Color.green, Color.blue, Color.yellow }, new[] { first.scoreColor, quick.scoreColor, slow.scoreColor });
			TargetObject bottle = Run.Find<TargetObject>("Bottle(Clone)");
			// The bottle pays a flat 250, even for a quick second hit.
			Assert.Equal(250, keeper.RecordTargetHitScore(bottle).points);
			Run.Input("wait 0.2");
			Assert.Equal(250, keeper.RecordTargetHitScore(bottle).points);
		}

		[Fact]
		public void AHitLaunchesATinCanWithASpinAndItRespawnsFlashingAfterItLands()
		{
			Transform camera = Practice();
			GameObject can = Commands.Find("TinCan1(Clone)");
			Shoot(camera, can.transform.position);
			// A shot launches the can upward faster than 3 and sets it spinning. It clanks on
			// landing and then respawns at its starting point.
			Assert.True(can.GetComponent<Rigidbody>().velocity.y > 3);
			Run.Input("wait 0.3");
			Assert.True(can.transform.position.y > 1);
			Assert.NotEqual(new Vector3(), can.transform.eulerAngles);
			Assert.Contains("TinCan1(Clone) played CanHit", Commands.Screen());
			Run.Input("wait 1.5");
			Assert.Contains("TinCan1(Clone) played CanClank", Commands.Screen());
			Flashes(Respawned(can, "TinCan1(Clone)"), "CanModel", new Vector3(3, 0.85f, 20));
		}

		[Fact]
		public void AnExplosionLaunchesACanAndHitsInFlightPayMoreUntilItLands()
		{
			Practice();
			ScoreKeeper keeper = Run.Find<ScoreKeeper>("ScoreText");
			GameObject can = Commands.Find("TinCan1(Clone)");
			// A bare trigger box with an ExplosionController stands in for an explosion at the
			// can. No "Failed to call" line means every message it sends found a receiver.
			GameObject blast = Scenes.Obj("Explosion");
			blast.transform.position = can.transform.position;
			blast.Add<BoxCollider>(b => b.isTrigger = true);
			blast.Add<ExplosionController>();
			Run.Input("wait 0.1");
			Assert.True(can.GetComponent<Rigidbody>().velocity.y > 2);
			Assert.DoesNotContain("Failed to call", Run.Output());
			can.SendMessage("Hit");
			can.SendMessage("Hit");
			// Two hits while the can is in flight total 150.
			Assert.Equal(150, keeper.GetScore());
			Run.Input("wait 7");
			// Seven seconds later the launched can is gone. A hit on its replacement adds only 50,
			// for 200.
			Assert.True(can == null);
			Commands.Find("TinCan1(Clone)").SendMessage("Hit");
			Assert.Equal(200, keeper.GetScore());
		}

		[Fact]
		public void TheBottleRespawnsFlashingWhereItDropsFromAndAShotLeavesAHoleAndSplintersOnABoard()
		{
			Transform camera = Practice();
			// The bottle's replacement appears up at (0, 6, 25), the point it drops from.
			Flashes(Respawned(Commands.Find("Bottle(Clone)"), "Bottle(Clone)"), "BottleModel", new Vector3(0, 6, 25));

			Vector3 board = Commands.Find("Board2").transform.position;
			Shoot(camera, board);
			Transform hole = Commands.Find("BulletHole(Clone)").transform;
			// The bullet hole sits on the board's face at z = 19.85, within half a unit of the
			// board's centre, with its up axis pointing back along −z.
			Assert.Equal(19.85f, hole.position.z, 2);
			Assert.True((hole.position - board).magnitude < 0.5f);
			Assert.Equal(-1f, hole.up.z, 2);
			Assert.NotNull(Commands.Find("BulletHitEffect(Clone)"));
			Assert.Equal(100, Run.Find<ScoreKeeper>("ScoreText").GetScore());
		}

		[Fact]
		public void TheMenusTargetPracticePlaysTheRangeToThePartsEndAndItsRewardScreen()
		{
			// With the range's hints and the tutorial seen, picking Target Practice from the menu
			// loads the range and shows its first part title.
			Run.Scene("Menu", Seen.Concat(new[] { "TutorialViewed\tint\t1" }).ToArray());
			Run.Input("wait 2", "click Target Practice", "wait 4.5");
			Assert.Contains("scene: TargetPractice loaded", Run.Output());
			Assert.True(Shows("PartTitle: Tin Cans"));
			Transform body = GameObject.FindGameObjectWithTag("player").transform;
			// The body reaches z = 3 after 14 seconds. By 12 seconds later the part is complete,
			// with the body at z = 5.
			Run.Input("wait 14");
			Assert.Equal(3f, body.position.z, 0);
			Run.Input("wait 12");
			Assert.Contains("Level Complete", Run.Output());
			Assert.Equal(5f, body.position.z, 0);
			Run.Input("wait 2.1");
			// The reward screen then plays its music and shows $0, since nothing was shot.
			Assert.True(Shows("Music sounds RewardMusic"));
			Assert.True(Shows("RewardText: $0"));
		}
	}
}
