/*
 * Plays part 1 of the story level, shooting reward targets from fixed aims, and follows the
 * rewards into the inventory, the item button, and the dead cards. Street loads the level with the
 * quiet prefs and returns the GUI controller. Item finds an inventory entry by id and throws if
 * there is none. A shot is an "orient" line that turns the phone, a wait for the camera to settle,
 * and a tap at the screen centre, 640,360.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RewardTests
	{
		// Waiting at part 1's start, facing the street where the reward targets stand.
		private static GUIController Street()
		{
			Run.Quiet("DDDLevel3");
			Run.Input("wait 1");
			return GameObject.FindGameObjectWithTag("GUI").GetComponent<GUIController>();
		}

		private static InventoryItem Item(GUIController gui, string id) { return gui.inventoryController.inventoryItems.First(i => i.itemId == id); }

		private static bool Shows(string text) { return Commands.Screen().Contains(text); }

		[Fact]
		public void AShotTargetScoresAndItsRewardFliesIntoTheInventory()
		{
			GUIController gui = Street();
			// This aim hits the target whose reward is explosive bullets, and it scores $100.
			Run.Input("orient -12 -0.7 0", "wait 1.5", "tap 640 360", "wait 0.1");
			Assert.True(Shows("TargetPointsText(Clone): $100"));
			Transform model = Commands.Find("ExplosiveBulletsModel(Clone)").transform;
			Vector3 flyTarget = Commands.Find("RewardFlyTarget").transform.position;
			// Measured from the hit, the reward model must close more than half its distance to
			// the fly target within about two seconds, by which time it is counted in the
			// inventory.
			float start = Vector3.Distance(model.position, flyTarget);
			Run.Input("wait 0.5");
			Assert.Contains("GUI played RewardHit", Commands.Screen());
			Run.Input("wait 1.6");
			Assert.True(Vector3.Distance(model.position, flyTarget) < start / 2);
			Assert.Equal(1, Item(gui, "ExplosiveBullets").itemCount);
			Assert.True(Shows("ItemCount: 1"));
			Assert.True(Shows("ScoreText: $100"));
		}

		[Fact]
		public void ACardRewardAddsADeadCardTurnsOnTheCardsButtonAndHintsOnce()
		{
			GUIController gui = Street();
			// This aim hits the target whose reward is a dead card. That adds a card, enables the
			// cards button, and shows its hint once, saving the hint flag.
			Run.Input("orient -8.5 -0.52 0", "wait 1.5", "tap 640 360", "wait 2.2");
			Assert.Equal(1, gui.GetCardController().CardCount());
			Assert.Equal(1, Item(gui, "DeadCards").itemCount);
			Assert.True(gui.IsCardsButtonEnabled());
			Assert.True(Shows("DialogText: Dead cards call down lightning"));
			Assert.Equal(1, PlayerPrefs.GetInt("HintShown-HINT_DEAD_CARDS", 0));
			// A card whose symbol shape is not in the atlas still counts, though an error is
			// printed.
			gui.GetCardController().AddCard("A", "Club");
			Assert.Contains("ERROR: Symbol shape 'Club' is not defined in atlas.", Run.Output());
			Assert.Equal(2, gui.GetCardController().CardCount());
		}

		[Fact]
		public void TheInventoryOpensSelectsAnItemAndTheItemButtonLoadsSpecialBulletsUntilTheyRunOut()
		{
			GUIController gui = Street();
			Run.Input("orient -12 -0.7 0", "wait 1.5", "tap 640 360", "wait 2", "orient 0 0 0", "wait 1");
			// A box tagged as a cowboy part is placed in the line of fire to record the damage
			// each shot delivers.
			Struck thing = Run.Thing("cowboyPart", new Vector3(0, 0.8f, 9), new Vector3(4, 6, 1));
			Run.Input("click InventoryButton", "wait 0.1");
			Assert.True(gui.IsInventoryOpen());
			Assert.True(Shows("ExplosiveBulletsCount: 1"));
			Commands.Screen();
			// A tap at 1100,397 selects the first slot and closes the inventory.
			Run.Input("tap 1100 397", "wait 0.6");
			Assert.Contains("GUI played Select", Commands.Screen());
			Assert.False(gui.IsInventoryOpen());
			// A tap at 200,50 is the item button, and it loads six explosive bullets.
			Run.Input("tap 200 50", "wait 0.1");
			Assert.True(Shows("ItemName: Explosive Bullets"));
			Assert.True(Shows("BulletCount: 6"));
			Assert.True(gui.bulletCounter.explosiveBulletModel.activeSelf);
			for (int i = 0; i < 7; i++) Run.Input("tap 640 360", "wait 0.5");
			// Six explosive shots deal 3 each, and the seventh falls back to a normal shot dealing
			// 1. The bullet counter hides once they run out.
			Assert.Equal(new[] { "WasHit 3", "WasHit 3", "WasHit 3", "WasHit 3", "WasHit 3", "WasHit 3", "WasHit 1" }, thing.got);
			Assert.False(gui.bulletCounter.gameObject.activeSelf);
		}

		[Fact]
		public void ADeadCardThrownAtTheAimPointCallsLightningThenATrackingFireball()
		{
			GUIController gui = Street();
			// This dismisses the card hint and turns 20 degrees to the side before the throw.
			Run.Input("orient -8.5 -0.52 0", "wait 1.5", "tap 640 360", "wait 2.2", "click DialogOkButton", "orient 0 20 0", "wait 1");
			// A tap at 1100,297 selects the second slot, the dead cards.
			Run.Input("click InventoryButton", "wait 0.1", "tap 1100 297", "wait 0.6");
			Commands.Screen();
			Run.Input("tap 200 50", "wait 0.1");
			Assert.Contains("Deck played CardThrow", Commands.Screen());
			Assert.Equal(1, PlayerPrefs.GetInt("DeadCardUsed", 0));
			// Lightning is active within 0.45 seconds of the throw, and a fireball plays within
			// another half second.
			Run.Input("wait 0.45");
			Assert.True(gui.GetCardController().Lightning.activeSelf);
			Run.Input("wait 0.5");
			Assert.Contains(Commands.Screen(), s => s == "Fireball(Clone) played Fireball");
		}

		[Fact]
		public void AnEnemyCardReceivedAgainAtTheSamePlaceIsThrownAgain()
		{
			CardController cards = Street().GetCardController();
			// Receiving the enemy card at the same index twice must throw it both times, not only
			// the first.
			for (int i = 0; i < 2; i++)
			{
				Commands.Screen();
				cards.ReceiveEnemyCard(0);
				Run.Input("wait 0.4");
				Assert.Contains("Deck played CardThrow", Commands.Screen());
				Run.Input("wait 2.5");
			}
		}

		[Fact]
		public void AKilledEnemysOrbGrowsInBeforeItFlies()
		{
			// This starts at part 2, where a gunman stands.
			Run.Quiet("DDDLevel3", "LevelPart\tint\t2");
			Run.Input("wait 4");
			Run.Find<EnemyBase>("GunmanBase").GetEnemyController().BodyWasHit(new DamageInfo(5));
			// This polls for up to four seconds for the orb. Still under half scale 0.2 seconds
			// after it appears shows it growing in before it flies.
			for (int i = 0; i < 40 && Commands.Find("OrbModel") == null; i++) Run.Input("wait 0.1");
			Run.Input("wait 0.2");
			Assert.InRange(Commands.Find("OrbModel").transform.localScale.x, 0.1f, 0.5f);
		}

		[Fact]
		public void AnEnemyWithCardsThrowsADeadCardThenAFireballBarrageHitsThePlayer()
		{
			// This starts at part 3, where an enemy holds cards, with the listed hints already
			// seen.
			Run.Scene("DDDLevel3", "ControlsButtonInfoShown\tint\t1", "RecenterHelpShown\tint\t1", "HintShown-HINT_FOLLOW_ARROW\tint\t1", "LevelPart\tint\t3");
			PlayerHealth health = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerHealth>();
			// This polls for up to eight seconds for the enemy's card to show.
			for (int i = 0; i < 80 && !Shows("CardText(Clone): A"); i++) Run.Input("wait 0.1");
			Assert.True(Shows("CardText(Clone): A"));
			Run.Input("wait 0.6");
			Assert.Contains("Deck played Thunder", Commands.Screen());
			Run.Input("wait 4");
			Assert.Contains(Commands.Screen(), s => s == "Explosion(Clone) played Explosion");
			Assert.True(health.GetHealthPercentage() < 1);
			// The skeleton that threw the card survives the barrage.
			Assert.False(Run.Find<EnemyBase>("SkeletonBase").IsEnemyDead());
		}
	}
}
