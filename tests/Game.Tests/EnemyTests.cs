/*
 * Exercises enemies in the story level. Story loads a saved part through Run.Quiet and returns the
 * player's health from the main camera. Helpers find an enemy base by object name, read the
 * model's arm layer as Aim or Holster, and kill through a 5-point body hit. Tests step time with
 * wait input, sometimes change an enemy's aim error, spawn point or death effect, and check spawn
 * spots, sounds and text shown, payouts, messenger reports and wave counts.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Notes what the object messenger relays.
	public class Listener : ObjectMessageInterface
	{
		public List<string> heard = new List<string>();
		/// <summary>
		/// Each relayed message is kept as transmitter name and code, such as "GunmanBase 1".
		/// </summary>
		public void OnObjectMessage(GameObject transmitter, int messageCode, string messageString) { heard.Add(transmitter.name + " " + messageCode); }
	}

	public class EnemyTests
	{
		private static PlayerHealth Story(int part)
		{
			Run.Quiet("DDDLevel3", "LevelPart\tint\t" + part);
			return GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerHealth>();
		}

		private static EnemyBase Base(string name) { return Commands.Find(name).GetComponent<EnemyBase>(); }

		private static string ArmState(EnemyController enemy)
		{
			// Layer 1 holds the arm states; every state but RightArm.Aim reads as Holster.
			int hash = enemy.enemyModel.GetComponent<Animator>().GetCurrentAnimatorStateInfo(1).nameHash;
			return hash == Animator.StringToHash("RightArm.Aim") ? "Aim" : "Holster";
		}

		/// <summary>
		/// A 5-point body hit, which these tests treat as a kill.
		/// </summary>
		private static void Kill(string baseName) { Base(baseName).GetEnemyController().BodyWasHit(new DamageInfo(5)); }

		private static bool Shows(string text) { return Commands.Screen().Contains(text); }

		[Fact]
		public void TheGunmanAppearsAtItsBaseDrawsAndShootsHittingOrMissingThePlayer()
		{
			PlayerHealth health = Story(2);
			EnemyBase gunman = Base("GunmanBase");
			// No enemy has spawned before the first wait.
			Assert.Null(gunman.GetEnemyController());
			// A base given its own spawn point spawns its enemy there.
			Transform spot = Scenes.Obj("BystanderSpot").transform;
			spot.position = new Vector3(98, 0, 10);
			// Moves the spot to (98, 0, 10) and makes it the bystander base's spawn point.
			Base("BystanderBase").basePosition = spot;
			Run.Input("wait 0.5");
			EnemyController enemy = gunman.GetEnemyController();
			// The gunman comes up at (100, 0, 13), holstered, and by 4 s in he has played his
			// activation sound and aims.
			Assert.Equal(new Vector3(100, 0, 13), enemy.enemyModel.transform.position);
			Assert.Equal(spot.position, Base("BystanderBase").GetEnemyController().enemyModel.transform.position);
			Assert.Equal("Holster", ArmState(enemy));
			Run.Input("wait 3.5");
			Assert.Contains("EnemyThug(Clone) played EnemyActivate", Commands.Screen());
			Assert.Equal("Aim", ArmState(enemy));
			// Zero aim error lands a shot on the player within 3 s; an error of 20 misses, which
			// the player hears as a ricochet.
			enemy.aimError = 0;
			Run.Input("wait 3");
			Assert.True(health.GetHealthPercentage() < 1);
			enemy.aimError = 20;
			Commands.Screen();
			Run.Input("wait 4");
			Assert.Contains(Commands.Screen(), s => s.StartsWith("PlayerCamera played Ricochet"));
		}

		[Fact]
		public void AQuickHeadShotKillScoresItsBonusHealsByOrbsAndIsReported()
		{
			PlayerHealth health = Story(2);
			Listener listener = new Listener();
			Run.Input("wait 0.1");
			ObjectMessenger.GetObjectMessenger().RegisterReceiver(listener, Commands.Find("GunmanBase"));
			// Aims at the gunman and shoots him at the screen centre after 4.3 s, then takes two
			// body hits so that the orb healing checked below has health to restore.
			Run.Input("wait 0.1", "orient 0 -6.32 0", "wait 4.3", "tap 640 360", "send PlayerCamera BodyWasHit", "send PlayerCamera BodyWasHit", "wait 0.6");
			Assert.True(Shows("PointsText(Clone): Head Shot!\n$250"));
			Assert.True(Shows("ScoreText: $250"));
			Assert.Contains("activity: UnlockAchievement(ACHIEVEMENT_2)", Run.Output());
			Assert.Equal(1, GameObject.FindGameObjectWithTag("GUI").GetComponent<GUIController>().GetEnemiesKilled());
			float hurt = health.GetHealthPercentage();
			Run.Input("wait 2.5");
			Assert.True(health.GetHealthPercentage() > hurt);
			// The messenger relayed exactly one code-1 message, from the gunman's base.
			Assert.Equal(new[] { "GunmanBase 1" }, listener.heard);

			// An enemy with no death effect is reported at once.
			EnemyController strafer = Base("StraferBase").GetEnemyController();
			// Polls every 0.1 s, up to 10 s, until the strafer aims.
			for (int i = 0; i < 100 && ArmState(strafer) != "Aim"; i++) Run.Input("wait 0.1");
			ObjectMessenger.GetObjectMessenger().RegisterReceiver(listener, Commands.Find("StraferBase"));
			strafer.deathEffect = null;
			Kill("StraferBase");
			Run.Input("wait 0.1");
			Assert.Equal(new[] { "GunmanBase 1", "StraferBase 1" }, listener.heard);
		}

		[Fact]
		public void ShootingABystanderWhoNeverDrawsCostsAndHints()
		{
			Story(2);
			// Aims at the bystander and shoots at 4.5 s: the shot costs $100, brings a hint, and
			// leaves him alive.
			Run.Input("wait 0.1", "orient -35.5 -2.02 0", "wait 4.4", "tap 640 360", "wait 0.1");
			Assert.True(Shows("PointsText(Clone): Innocent!\n-$100"));
			Assert.True(Shows("DialogText: Don't shoot a cowboy who hasn't drawn"));
			Assert.False(Base("BystanderBase").GetEnemyController().IsDead());
		}

		[Fact]
		public void AKillPaysByTheTimeSinceTheDraw()
		{
			Story(2);
			Run.Input("wait 4");
			Kill("GunmanBase");
			EnemyController walker = Base("WalkerBase").GetEnemyController();
			EnemyController strafer = Base("StraferBase").GetEnemyController();
			for (int i = 0; i < 100 && ArmState(walker) != "Aim"; i++) Run.Input("wait 0.1");
			Assert.Equal("Aim", ArmState(walker));
			// Killed 3 s after drawing, the walker pays $100; the strafer, killed 5.1 s after
			// drawing, pays $50.
			Run.Input("wait 3");
			walker.BodyWasHit(new DamageInfo(5));
			Assert.True(Shows("PointsText(Clone): Reward\n$100"));
			for (int i = 0; i < 100 && ArmState(strafer) != "Aim"; i++) Run.Input("wait 0.1");
			Assert.Equal("Aim", ArmState(strafer));
			Run.Input("wait 5.1");
			strafer.BodyWasHit(new DamageInfo(5));
			Assert.True(Shows("PointsText(Clone): Reward\n$50"));
		}

		[Fact]
		public void TheDownArrowMarksTheNextEnemyWhileThePlayerWaits()
		{
			Story(2);
			Run.Input("wait 4.5");
			// The arrow hangs under PointsTextPos on the gunman's model and leaves it once he
			// dies.
			Transform gunmanText = Base("GunmanBase").GetEnemyController().enemyModel.transform.Find("PointsTextPos");
			Assert.Equal("DownArrow(Clone)", gunmanText.GetChild(0).name);
			Kill("GunmanBase");
			Run.Input("wait 0.1");
			Assert.Equal(0, gunmanText.childCount);
			Run.Input("wait 6");
			// Six seconds on, exactly one arrow is live again.
			Assert.Single(EngineLoop.Live<Transform>(), t => t.name == "DownArrow(Clone)");
		}

		[Fact]
		public void WalkerStopsAndHandsOnStraferPacesChargerClawsAndThePoolRecyclesTheBystander()
		{
			Story(2);
			Run.Input("wait 4");
			Kill("GunmanBase");
			EnemyController bystander = Base("BystanderBase").GetEnemyController();
			Transform strafer = Base("StraferBase").GetEnemyController().enemyModel.transform;
			float left = 100, right = 0;
			// Over 60 steps of 0.2 s, 12 s in all, tracks how far left and right the strafer gets;
			// he must reach 94.5 or less and 97.5 or more.
			for (int i = 0; i < 60; i++)
			{
				Run.Input("wait 0.2");
				left = Mathf.Abs(strafer.position.x) < left ? strafer.position.x : left;
				right = strafer.position.x > right ? strafer.position.x : right;
			}
			Assert.True(left <= 94.5f && right >= 97.5f);
			// The walker stops near z 23.7, rounded to a whole, and his cover base has spawned its
			// enemy.
			Assert.Equal(23.7f, Base("WalkerBase").GetEnemyController().enemyModel.transform.position.z, 0);
			Assert.NotNull(Base("WalkerCoverBase").GetEnemyController());
			Kill("WalkerBase");
			Kill("StraferBase");
			Run.Input("wait 3");
			Commands.Screen();
			Run.Input("wait 5");
			// The charger's controller is the very object the bystander had, reused by the pool.
			Assert.Same(bystander, Base("ChargerBase").GetEnemyController());
			List<string> shown = Commands.Screen();
			Assert.Contains("EnemyThug(Clone) played Claws", shown);
			Assert.Contains(shown, s => s.StartsWith("PlayerCamera played Hit"));
		}

		[Fact]
		public void AnEnemyGivenAWalkAfterAChargeWalks()
		{
			Story(2);
			Run.Input("wait 0.5");
			GameObject model = Base("GunmanBase").GetEnemyController().enemyModel;
			Animator anim = model.GetComponent<Animator>();
			anim.AddState(0, "Base Layer.Charge", "Charge"); // the charge state of the controller, on top of the others
			CharacterAnimationScript body = model.GetComponent<CharacterAnimationScript>();
			// Charge(1) enters the Charge state added above; Move(0.5) must then leave it for
			// Locomotion.
			body.Charge(1);
			Run.Input("wait 0.5");
			Assert.Equal(Animator.StringToHash("Base Layer.Charge"), anim.GetCurrentAnimatorStateInfo(0).nameHash);
			body.Move(0.5f);
			Run.Input("wait 0.5");
			Assert.Equal(Animator.StringToHash("Base Layer.Locomotion"), anim.GetCurrentAnimatorStateInfo(0).nameHash);
		}

		[Fact]
		public void WavesFillUpToTheirLimitRefillAsEnemiesDieThenHandOnWhileTheRailWaits()
		{
			Story(3);
			Randomizer wave = Commands.Find("Wave").GetComponent<Randomizer>();
			Run.Input("wait 8");
			// Eight seconds in, two wave members are active, by the wave's count and by its active
			// children.
			Assert.Equal(2, wave.GetActiveObjects());
			Assert.Equal(2, Commands.Find("Wave").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
			Kill("SkeletonBase");
			for (int killed = 0; killed < 3; killed++)
			{
				// Picks the first wave child that has spawned, is alive and is not innocent.
				EnemyBase member = EngineLoop.Live<EnemyBase>().First(b => b.transform.parent == wave.transform && !b.IsEnemyDead() && b.GetEnemyController() != null && !b.IsInnocent());
				member.GetEnemyController().BodyWasHit(new DamageInfo(5));
				Run.Input("wait 3");
				// Expected active count: 2 after the first kill as the wave refills, then 1 after
				// the second and 0 after the third.
				Assert.Equal(killed < 1 ? 2 : 2 - killed, wave.GetActiveObjects());
			}
			Assert.NotNull(Commands.Find("WaveBase4"));
			Assert.False(wave.AllEnemiesDead());
			// The rail holds the camera at z 11 while WaveBase4 lives; killing it lets the camera
			// move past 13.
			Assert.Equal(11f, GameObject.FindGameObjectWithTag("MainCamera").transform.position.z, 0);
			Run.Input("wait 2");
			Kill("WaveBase4");
			Run.Input("wait 5");
			Assert.True(GameObject.FindGameObjectWithTag("MainCamera").transform.position.z > 13);
		}

		[Fact]
		public void TheCoffinShakesThenOpensOnItsSkeletonAndTheDecoyHintsAtSkeletons()
		{
			Story(3);
			// At 2.6 s the coffin shakes with no skeleton yet; 2 s later it opens and the
			// skeleton, not innocent, has spawned.
			Run.Input("wait 2.6");
			List<string> shown = Commands.Screen();
			Assert.Contains("Coffin played CoffinShake", shown);
			Assert.Null(Base("SkeletonBase").GetEnemyController());
			Run.Input("wait 2");
			Assert.Contains("Coffin played CoffinOpen", Commands.Screen());
			Assert.NotNull(Base("SkeletonBase").GetEnemyController());
			Assert.False(Base("SkeletonBase").IsInnocent());
			// The skeleton falls before its card, and the wave shoots wide, so no blast or hit jolts the aim.
			Kill("SkeletonBase");
			foreach (EnemyController enemy in EngineLoop.Live<EnemyController>()) enemy.aimError = 50;
			// Aims, waits and shoots at the screen centre; the hit brings the skeleton hint.
			Run.Input("wait 2", "orient 44.1 -0.1 0", "wait 1.5", "tap 640 360", "wait 0.1");
			Assert.True(Shows("DialogText: Skeletons are already dead: save your bullets"));
		}
	}
}
