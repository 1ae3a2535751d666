using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MultiplayerTests
	{
		private static GUIController Match(string role, bool loop = false)
		{
			// Setting the variable to null deletes it, so loop mode from an earlier match does not
			// carry into the next one.
			System.Environment.SetEnvironmentVariable("GAME_LOOP_MULTIPLAYER", loop ? "1" : null);
			Run.Quiet("MultiplayerLevel2");
			GUIController gui = GameObject.FindGameObjectWithTag("GUI").GetComponent<GUIController>();
			Run.Input("wait 1", "send GUI MultiplayerStartGame " + role, "wait 2");
			return gui;
		}

		/// <summary>
		/// Only one of the two enemy objects is active for a role, and that one is the opponent's
		/// avatar.
		/// </summary>
		private static EnemyMultiplayerBase Avatar(GUIController gui) { return (gui.initiatorEnemy.activeSelf ? gui.initiatorEnemy : gui.receiverEnemy).GetComponent<EnemyMultiplayerBase>(); }

		[Fact]
		public void StartingAMatchShowsTheRolesAvatarAndStartPose()
		{
			GUIController gui = Match("SessionReceiver");
			Assert.True(gui.receiverEnemy.activeSelf);
			Assert.False(gui.initiatorEnemy.activeSelf);
			// The receiver starts at z = 24, turned 180 degrees to face the other end.
			Assert.Equal(24f, gui.firstPersonController.transform.position.z, 0);
			Assert.Equal(180f, gui.firstPersonController.transform.eulerAngles.y, 0);
			Assert.Contains("onMultiplayerStartReceived", Run.Output());
			gui = Match("SessionInitiator");
			Assert.True(gui.initiatorEnemy.activeSelf && !gui.receiverEnemy.activeSelf);
		}

		[Fact]
		public void AimMovesShotsCardsAndDeathAreSentToTheActivity()
		{
			GUIController gui = Match("SessionReceiver");
			Run.Output();
			// A 1-degree turn sends no aim update, while a 15-degree turn does.
			Run.Input("orient 1 0 0", "wait 0.5");
			Assert.DoesNotContain("sendUpdateAimMessage", Run.Output());
			Run.Input("orient 15 0 0", "wait 1");
			Assert.Contains("activity: sendUpdateAimMessage(0,0.998", Run.Output());
			// After the 12-second wait, aiming slightly down at the centre hits the opponent.
			Run.Input("wait 12", "orient 0 -1 0", "wait 1.5", "tap 640 360", "wait 0.5");
			Assert.Contains("activity: sendShotHitMessage(1)", Run.Output());
			Run.Input("orient 60 0 0", "wait 1.5", "tap 640 360", "wait 0.5");
			Assert.Contains("activity: sendShotMissedMessage()", Run.Output());
			Transform body = gui.firstPersonController.transform;
			// Holding a touch left of centre moves the body to about x = 2. Holding one right of
			// centre for 1.5 seconds carries it past the start to about x = -2, and the position
			// message then starts with a minus sign.
			Run.Input("touch 0 began 512 30", "wait 1", "touch 0 ended 512 30");
			Assert.InRange(body.position.x, 1.5f, 2.5f);
			Run.Input("touch 0 began 768 30", "wait 1.5", "touch 0 ended 768 30");
			Assert.InRange(body.position.x, -2.5f, -1.5f);
			Assert.Contains("activity: sendUpdatePositionMessage(-", Run.Output());
			// This opens the inventory, taps the second slot, where RewardTests finds dead cards,
			// and presses the item button to throw one.
			Run.Input("orient 0 40 0", "wait 1", "click InventoryButton", "wait 0.1", "tap 1100 297", "wait 0.6", "tap 200 50", "wait 1");
			Assert.Contains("activity: sendThrowCardMessage(fire)", Run.Output());
			// Forty body hits are enough to kill the player, which must then report its own death.
			for (int i = 0; i < 40; i++) Run.Input("send PlayerCamera BodyWasHit");
			Run.Input("wait 0.6");
			Assert.Contains("activity: sendEnemyDiedMessage()", Run.Output());
		}

		[Fact]
		public void IncomingMessagesDriveTheAvatarAndTheLoopAnswersItsOwnSends()
		{
			GUIController gui = Match("SessionInitiator");
			EnemyMultiplayerBase avatar = Avatar(gui);
			PlayerHealth health = gui.firstPersonController.GetComponentsInChildren<PlayerHealth>()[0];
			// The quaternion (0, 0.7071, 0, 0.7071) is a 90-degree turn about y, so the clone that
			// points the aim must face 90 degrees.
			Run.Input("send GUI MultiplayerReceiveEnemyPosition 3,0,12", "send GUI MultiplayerReceiveAimAngle 0,0.7071,0,0.7071", "wait 1");
			Assert.Equal(3f, avatar.moveTarget.position.x);
			Assert.Equal(90f, Commands.Find("TargetRotationPoint(Clone)").transform.eulerAngles.y, 0);
			// An unparsable component leaves the rotation at 0 degrees.
			Run.Input("send GUI MultiplayerReceiveAimAngle 0,abc,0,1", "wait 1");
			Assert.Equal(0f, Commands.Find("TargetRotationPoint(Clone)").transform.eulerAngles.y, 0);
			Run.Input("send GUI MultiplayerReceiveShotHit 2", "wait 0.6");
			// One incoming hit of 2 must leave health at exactly this fraction.
			Assert.Equal(35.333f / 37.333f, health.GetHealthPercentage(), 3);
			Run.Input("send GUI MultiplayerReceiveThrowCard fire", "wait 1");
			Assert.NotNull(Commands.Find("DeadCard"));
			Run.Input("send GUI MultiplayerShowEnemyDead");
			Assert.True(avatar.IsEnemyDead());

			// In loop mode, the game's own sends are answered locally: nothing reaches the
			// activity, and its own shot still wounds the player.
			gui = Match("SessionInitiator", true);
			health = gui.firstPersonController.GetComponentsInChildren<PlayerHealth>()[0];
			Run.Output();
			Run.Input("orient 0 -1 0", "wait 1.5", "tap 640 360", "wait 0.6");
			Assert.DoesNotContain("activity: send", Run.Output());
			Assert.True(health.GetHealthPercentage() < 1);
		}

		[Fact]
		public void DeathOrWinFadesOutAndReturnsToTheMenuAsDoesTheJavaSide()
		{
			GUIController gui = Match("SessionInitiator");
			// On death, the game-over text is partway through its fade at 1.5 seconds. After about
			// 8 seconds in all, the game exits and the menu loads.
			for (int i = 0; i < 40; i++) Run.Input("send PlayerCamera BodyWasHit");
			Run.Input("wait 1.5");
			float alpha = gui.transform.Find("GameOverText").GetComponent<GUIText>().material.color.a;
			Assert.InRange(alpha, 0.2f, 0.9f);
			Run.Input("wait 6.6");
			Assert.Contains("activity: onExitGame()\nscene: Menu loaded", Run.Output());

			gui = Match("SessionInitiator");
			// On a win, the win text is fully opaque by 2.1 seconds, and the menu loads within
			// another 6.
			Run.Input("send GUI MultiplayerReceiveEnemyDied", "wait 2.1");
			Assert.Equal(1f, gui.transform.Find("WinText").GetComponent<GUIText>().material.color.a, 2);
			Run.Input("wait 6");
			Assert.Contains("scene: Menu loaded", Run.Output());

			Match("SessionInitiator");
			// A direct ReturnToMainMenu leaves at once, with the same exit call.
			Run.Input("send PlayerCamera ReturnToMainMenu now", "wait 0.1");
			Assert.Contains("activity: onExitGame()\nscene: Menu loaded", Run.Output());
		}
	}
}
