/*
 * Plays the boss level through the Run host. Boss() loads it with prefs that mark the one-time
 * screens and every hint in Scenes.Hints as seen; each pref is a tab-split name, type and value.
 * Each test then steps time with wait input and checks the boss, the old boss, the fireball
 * launcher and the blasts. The checks read positions, animator values and the lines
 * Commands.Screen reports.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BossTests
	{
		// The boss level with the once-per-save screens and hints already seen.
		private static void Boss()
		{
			Run.Scene("BossLevel2", new[] { "ControlsButtonInfoShown\tint\t1", "RecenterHelpShown\tint\t1" }.Concat(Scenes.Hints.Select(h => "HintShown-" + h + "\tint\t1")).ToArray());
		}

		private static bool Drawn(Transform model) { return model.GetComponent<CharacterAnimationScript>().isGunDrawn(); }

		[Fact]
		public void TheBossWalksInUnderFireballsThatExplodeOnThePlayerThenDrawsMovesAndShootsAndTheOldBossFollows()
		{
			Boss();
			PlayerHealth health = Run.Find<PlayerHealth>("PlayerCamera");
			Run.Input("wait 1.5");
			EnemyBossBase boss = Run.Find<EnemyBossBase>("BossBase");
			Transform model = boss.GetEnemyModel().transform;
			// After 1.5 s the boss is still walking in, somewhere 9 to 15 m down z, with his gun
			// not yet drawn, while a fireball is already out.
			Assert.InRange(model.position.z, 9f, 15f);
			Assert.False(Drawn(model));
			Assert.NotNull(Commands.Find("Fireball(Clone)"));
			Run.Input("wait 2.5");
			int blasts = Commands.Screen().Count(s => s == "Explosion(Clone) played Explosion");
			Assert.True(blasts > 0);
			// Each explosion costs the player 3 health: the health lost is (1 - percentage) times
			// initial health, so two blasts must come to 6, to two decimals.
			Assert.Equal(3f * blasts, (1 - health.GetHealthPercentage()) * health.GetInitialHealth(), 2);
			Run.Input("wait 2");
			Assert.True(Drawn(model));
			Assert.Equal(8f, model.position.z, 0);
			int waited = 0;
			// Waits a second at a time until the boss is 2 m or more off x = 0, giving up after 30
			// waits, then expects one of his gunshots among the shown lines.
			do Run.Input("wait 1"); while (Mathf.Abs(model.position.x) < 2 && ++waited < 30);
			Assert.Contains("EnemyBoss(Clone) played EnemyGunshot", Commands.Screen());

			// Six hits kill the boss; the player walks on to the yard, where the old boss walks in and draws.
			boss.EnemyHit(6);
			Run.Input("wait 10");
			Assert.Equal(14f, health.transform.position.z, 0);
			Transform old = Run.Find<EnemyOldBossBase>("OldBossBase").GetEnemyModel().transform;
			// Ten seconds after the kill the player stands near z 14 and the old boss near z 22,
			// gun already drawn; precision 0 compares after rounding to whole numbers.
			Assert.Equal(22f, old.position.z, 0);
			Assert.True(Drawn(old));
		}

		[Fact]
		public void TheBossStrafesFacingAPlayerInFrontAndWalksFacingThePlayersSideOnceThePlayerIsThere()
		{
			// His own random choice of target is put off; the test picks his targets instead.
			Boss();
			EnemyBossBase boss = Run.Find<EnemyBossBase>("BossBase");
			boss.minDirectionChangeTime = boss.maxDirectionChangeTime = 1000;
			Run.Input("wait 6");
			Transform model = boss.GetEnemyModel().transform;
			Animator animator = model.GetComponent<Animator>();
			boss.moveTarget.position = boss.leftTarget.position;
			Run.Input("wait 1");
			// A negative StrafeSpeed with zero Speed is a sideways step toward the left target;
			// DeltaAngle maps a yaw of 358 to -2, so facing forward passes from either side of 0.
			Assert.True(animator.GetFloat("StrafeSpeed") < 0);
			Assert.Equal(0f, animator.GetFloat("Speed"));
			Assert.InRange(Mathf.DeltaAngle(0, model.localEulerAngles.y), -2f, 2f);
			// Past 45 degrees off his front the player is at his right side: the player stands 2 m aside.
			Run.Input("wait 8");
			GameObject.FindGameObjectWithTag("player").transform.position += new Vector3(-2, 0, 0);
			boss.moveTarget.position = boss.rightTarget.position;
			Run.Input("wait 1.5");
			Assert.True(animator.GetFloat("Speed") > 0);
			Assert.Equal(0f, animator.GetFloat("StrafeSpeed"));
			Assert.InRange(model.localEulerAngles.y, 88f, 92f);
		}

		[Fact]
		public void TheLauncherThrowsAtItsAlternateTargetWithoutAMainOneAndStaysAsItStood()
		{
			Boss();
			ProjectileController launcher = Run.Find<ProjectileController>("FireballLauncher");
			launcher.Target = null;
			launcher.SetAlternateTarget(GameObject.FindGameObjectWithTag("MainCamera"));
			Run.Input("wait 1.5");
			Assert.NotNull(Commands.Find("Fireball(Clone)"));
			// With only the camera as alternate target it still throws, and neither moves nor
			// turns.
			Assert.Equal(new Vector3(-8, 3, 8), launcher.transform.position);
			Assert.Equal(Vector3.zero, launcher.transform.eulerAngles);
		}

		private static Struck Thing(string tag, Vector3 position) { return Run.Thing(tag, position, new Vector3(0.5f, 0.5f, 0.5f)); }

		[Fact]
		public void AShotFireballExplodesAndTheBlastHitsWhatItTouchesButMissilesForHalfASecond()
		{
			// The launcher is off, so that no blast on the player jolts the aim.
			Boss();
			GameObject launcher = Commands.Find("FireballLauncher");
			launcher.SetActive(false);
			Run.Input("wait 2.5");
			Transform camera = Run.Find<Camera>("PlayerCamera").transform;
			Vector3 ahead = camera.position + camera.forward * 2.5f;
			GameObject fireball = (GameObject)Object.Instantiate(launcher.GetComponent<ProjectileController>().Projectile, ahead, camera.rotation);
			// Tagged objects 1.2 m either side of the fireball, which sits 2.5 m in front of the
			// camera, where a tap at the screen centre shoots.
			Struck cowboy = Thing("cowboyPart", ahead + camera.right * 1.2f), missile = Thing("missile", ahead - camera.right * 1.2f);
			Run.Input("tap 640 360", "wait 0.1");
			Assert.True(fireball == null);
			Assert.Equal(new[] { "WasHit 3" }, cowboy.got);
			Assert.Empty(missile.got);
			Run.Input("wait 0.6");
			// 0.7 s after the shot, a fresh part a metre above the blast point gets nothing.
			Struck late = Thing("cowboyPart", ahead + camera.up);
			Run.Input("wait 0.1");
			Assert.Empty(late.got);
		}
	}
}
