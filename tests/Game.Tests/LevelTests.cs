/*
 * Plays the story level from the player's side. Level loads it through Run.Scene with the one-time
 * control info and recenter help marked seen plus any extra prefs, and Rig gathers the GUI, its
 * controller, the main camera and the camera's parent body; Ready also marks the first hints seen
 * and waits 2.5 s. Tests then script input such as orient, touch, tap, swipe, key, click, slider,
 * toggle and send, and check shown text, the activity calls in Run.Output, PlayerPrefs lines and
 * transforms. Struck objects placed by Run.Thing record the hit messages they receive.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Something in the line of fire that notes what the shot tells it.
	public class Struck : MonoBehaviour
	{
		/// <summary>
		/// Messages in the order they arrive; the handlers are private, so only a message sent by
		/// name reaches them.
		/// </summary>
		public System.Collections.Generic.List<string> got = new System.Collections.Generic.List<string>();
		private void Hit() { got.Add("Hit"); }
		private void BulletHit(RaycastHit hit) { got.Add("BulletHit"); }
		private void WasHit(DamageInfo damage) { got.Add("WasHit " + damage.damageAmount); }
	}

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
			// The body is the camera's parent: the body's position is checked against the rail,
			// the camera's angles against the aim.
			rig.body = rig.camera.transform.parent.gameObject;
			return rig;
		}

		private static bool Shows(string text) { return Commands.Screen().Contains(text); }

		[Fact]
		public void TheLevelStartsAtTheSavedPartWithItsServicesTitleAndHud()
		{
			LevelRig rig = Level("LevelPart\tint\t2");
			Run.Input("wait 0.1");
			// The score panel starts nearly transparent and is fully shown by 2.5 s.
			Assert.True(rig.guiController.scorePanel.alpha < 0.2f);
			Assert.True(Shows("PartNumber: Part 2"));
			Assert.True(Shows("PartTitle: Death Alley"));
			Run.Input("wait 2.4");
			string output = Run.Output();
			foreach (string call in new[] { "nativeCodeAvailable()", "isLowPowerDevice()", "isGyroscopeAvailable()", "getMemoryClass()", "onStartGame(False)", "onLevelStart()", "ShowLoadProgressBar(False)" })
			{
				Assert.Contains("activity: " + call, output);
			}
			Assert.Equal(1f, rig.guiController.scorePanel.alpha);
			// Part 2 starts the body at x 100, to one decimal.
			Assert.Equal(100f, rig.body.transform.position.x, 1);
			Assert.Equal(2, rig.guiController.GetCurrentLevelPart());
			Run.Input("wait 1");
			Assert.Contains("activity: recordOneTimeUserMetric(MT-Part2Start)", Run.Output());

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
			// The arrow hint appears between 4.4 and 4.6 s and saves its pref as 1.
			Run.Input("wait 4.4");
			Assert.False(Shows("DialogText: Follow the arrow to find the way"));
			Run.Input("wait 0.2");
			Assert.True(Shows("DialogText: Follow the arrow to find the way"));
			Assert.Equal(1, PlayerPrefs.GetInt("HintShown-HINT_FOLLOW_ARROW", 0));
			Run.Input("click DialogOkButton", "wait 3.5");
			Assert.True(Shows("DialogText: Shoot the targets for rewards"));
			Run.Input("click DialogOkButton");
			// Reloaded through EngineLoop.LoadScene rather than Level; over the next 9 s no dialog
			// text may be shown and no dialog may be open.
			EngineLoop.LoadScene("DDDLevel3");
			Run.Input("wait 9");
			Assert.False(Commands.Screen().Any(s => s.StartsWith("DialogText:")) || EngineLoop.Live<DialogController>().First().IsDialogShowing());
		}

		[Fact]
		public void TheBodyRidesTheRailTurnsToEachTargetAndTheLastEndsThePart()
		{
			LevelRig rig = Level("HintShown-HINT_FOLLOW_ARROW\tint\t1", "HintShown-HINT_TARGET_OBJECTS\tint\t1");
			Transform arrow = rig.camera.transform.Find("NavigationArrow");
			// Times run on from the load: at 9 s the body is still near the start with the arrow
			// at 270; at 14.5 s it is at z 11 with the arrow at 315; at 25 s it has turned 40 to
			// 60 degrees without finishing; at 28 s the level is complete; at 30.5 s the reward
			// music plays.
			Run.Input("wait 9");
			Assert.True(rig.body.transform.position.z < 3);
			Assert.Equal(270f, arrow.localEulerAngles.z, 0);
			Run.Input("wait 5.5");
			Assert.Equal(11f, rig.body.transform.position.z, 0);
			Assert.Equal(315f, arrow.localEulerAngles.z, 0);
			Run.Input("wait 10.5");
			Assert.DoesNotContain("Level Complete", Run.Output());
			Assert.InRange(rig.body.transform.eulerAngles.y, 40f, 60f);
			Run.Input("wait 3");
			Assert.Contains("Level Complete", Run.Output());
			Run.Input("wait 2.5");
			Assert.True(Shows("Music sounds RewardMusic"));
		}

		// Past the first hints, waiting at the start of part 1.
		private static LevelRig Ready(params string[] prefs)
		{
			LevelRig rig = Level(new[] { "HintShown-HINT_FOLLOW_ARROW\tint\t1", "HintShown-HINT_TARGET_OBJECTS\tint\t1" }.Concat(prefs).ToArray());
			Run.Input("wait 2.5");
			return rig;
		}

		/// <summary>
		/// A tagged box 2 by 6 by 1 m.
		/// </summary>
		private static Struck Thing(string tag, Vector3 position) { return Run.Thing(tag, position, new Vector3(2, 6, 1)); }

		[Fact]
		public void TiltingAndDraggingAimTheCamera()
		{
			LevelRig rig = Ready();
			Transform camera = rig.camera.transform;
			Run.Input("orient 0 30 0", "wait 1");
			// An orient of 0 30 0 sets camera pitch to 33 within a second.
			Assert.Equal(33f, camera.localEulerAngles.x, 0);
			// Turning a little across north turns the camera a little, not the long way round.
			Run.Input("orient 350 30 0", "wait 0.2");
			// From 0 to 350 is a 10-degree turn across north: DeltaAngle must map the new yaw into
			// -10 to 0, not leave it near 350.
			Assert.InRange(Mathf.DeltaAngle(0, camera.localEulerAngles.y), -10f, 0f);
			Run.Input("orient 20 30 0", "wait 1");
			Assert.Equal(20f, camera.localEulerAngles.y, 0);
			// A drag of 120 px across and 40 px along moves yaw from 20 into 35 to 50 and pitch
			// from 33 into 20 to 30.
			Run.Input("touch 1 began 640 400", "touch 1 moved 700 420", "touch 1 moved 760 440", "touch 1 ended 760 440", "wait 0.5");
			Assert.InRange(camera.localEulerAngles.y, 35f, 50f);
			Assert.InRange(camera.localEulerAngles.x, 20f, 30f);
			float yaw = camera.localEulerAngles.y;
			// A 400 px swipe in 0.2 s turns yaw more than 20 at once, and it keeps turning more
			// than 5 more in the next second.
			Run.Input("swipe 300 400 700 400 0.2", "wait 0.2");
			float swiped = camera.localEulerAngles.y;
			Assert.True(swiped > yaw + 20);
			Run.Input("wait 1");
			Assert.True(camera.localEulerAngles.y > swiped + 5);
		}

		[Fact]
		public void ATapFiresAlongTheAimAndTheHitIsToldByItsTag()
		{
			LevelRig rig = Ready();
			GunCylinder cylinder = rig.camera.GetComponentsInChildren<GunCylinder>()[0];
			Struck target = Thing("Target", new Vector3(0, 0.8f, 8));
			// A press held 0.6 s fires nothing; only a tap does.
			Run.Input("touch 0 began 640 360", "wait 0.6", "touch 0 ended 640 360");
			Assert.Empty(target.got);
			Run.Input("tap 640 360");
			// The target gets Hit then BulletHit, in that order, the muzzle flash shows and 5
			// rounds are left.
			Assert.Equal(new[] { "Hit", "BulletHit" }, target.got);
			Assert.True(rig.camera.transform.Find("GunRotatePoint/peacmaker/MuzzleFlash").gameObject.activeSelf);
			Assert.Equal(5, cylinder.getBulletsLeft());
			Assert.Contains("PlayerCamera played Gunshot", Commands.Screen());
			Run.Input("wait 0.3");
			// 0.3 s on, the cylinder has turned one chamber: 360 / 6 = 60 degrees.
			Assert.Equal(60f, cylinder.transform.localEulerAngles.z, 1);
			Object.Destroy(target.gameObject);
			Struck cowboy = Thing("cowboyPart", new Vector3(0, 0.8f, 8));
			Run.Input("wait 0.1", "tap 640 360", "wait 0.3");
			// A cowboyPart tag gets damage instead: WasHit 1.
			Assert.Equal(new[] { "WasHit 1" }, cowboy.got);
			Object.Destroy(cowboy.gameObject);
			// Pitched to 40, the shot strikes the ground and leaves dirt; 3 rounds remain.
			Run.Input("orient 0 40 0", "wait 1", "tap 640 360");
			Assert.NotNull(Commands.Find("DirtHit(Clone)"));
			Assert.Equal(3, cylinder.getBulletsLeft());
		}

		[Fact]
		public void AnEmptyGunClicksHintsToReloadThenFlashesTheReloadMessage()
		{
			LevelRig rig = Ready();
			for (int i = 0; i < 6; i++) Run.Input("tap 640 360", "wait 0.3");
			// Six shots turn the cylinder 6 × 60 = 360 degrees, back to 0 within one degree.
			Assert.Equal(0f, Mathf.DeltaAngle(0, rig.camera.GetComponentsInChildren<GunCylinder>()[0].transform.localEulerAngles.z), 1);
			Run.Output();
			Commands.Screen();
			Run.Input("tap 640 360", "wait 0.3");
			// The seventh tap only clicks and brings the reload hint.
			Assert.Contains("PlayerCamera played EmptyGun", Commands.Screen());
			Assert.True(Shows("DialogText: Out of bullets: tip the phone down to reload"));
			Run.Input("click DialogOkButton", "tap 640 360", "wait 0.1");
			// Once the dialog closes, another empty tap flashes the reload text and records it.
			Assert.True(Shows("ReloadText: Tip the phone down to reload"));
			Assert.Contains("activity: recordAnalytics(Reload, ReloadMessage)", Run.Output());

			// Shown steadily, it comes back when the recenter help stops hiding it.
			rig.guiController.reloadMessage.GetComponent<FlashObject>().Show();
			rig.guiController.PlayHandSwipeSideToSide();
			Run.Input("wait 7.5");
			Assert.True(Shows("ReloadText: Tip the phone down to reload"));
		}

		[Fact]
		public void OnlyAShotThatFiresUsesASpecialBullet()
		{
			LevelRig rig = Ready();
			rig.guiController.SetBullets((BulletItem) rig.guiController.inventoryController.inventoryItems.First(i => i.itemId == "ExplosiveBullets"));
			// Two taps with no wait between leave the special count at 5, and a tap while tipped
			// to 80 also leaves it at 5.
			Run.Input("tap 640 360", "tap 640 360", "wait 0.5");
			Assert.True(Shows("BulletCount: 5"));
			Run.Input("orient 0 80 0", "wait 1.5", "tap 640 360", "wait 0.3");
			Assert.True(Shows("BulletCount: 5"));
		}

		[Fact]
		public void TippingThePhoneDownOpensTheCylinderLoadsEachBulletAndTippingBackClosesIt()
		{
			LevelRig rig = Ready();
			GunCylinder cylinder = rig.camera.GetComponentsInChildren<GunCylinder>()[0];
			for (int i = 0; i < 3; i++) Run.Input("tap 640 360", "wait 0.3");
			// Three shots leave 3; tipped to 80, a round goes in by 0.3 s, another by 0.4 s and
			// the last by 0.9 s, when the cylinder is open with all its bullets shown.
			Assert.Equal(3, cylinder.getBulletsLeft());
			Run.Input("orient 0 80 0", "wait 0.1");
			Assert.Equal(3, cylinder.getBulletsLeft());
			Run.Input("wait 0.2");
			Assert.Equal(4, cylinder.getBulletsLeft());
			Run.Input("wait 0.1");
			Assert.Equal(5, cylinder.getBulletsLeft());
			Run.Input("wait 0.5");
			Assert.True(cylinder.isOpen());
			Assert.Equal(6, cylinder.getBulletsLeft());
			Assert.True(cylinder.allBullets.activeSelf);
			Run.Input("orient 0 0 0", "wait 1.5");
			// Back level, it closes within 1.5 s and hides the bullets.
			Assert.True(cylinder.isClosed());
			Assert.False(cylinder.allBullets.activeSelf);
		}

		[Fact]
		public void TouchingTheBottomStripDodgesWithinTheLegsLimits()
		{
			LevelRig rig = Ready();
			Run.Input("wait 12.5");
			Run.Output();
			// A touch at y 30 in the bottom strip, 15 s in, moves the body to x -2 within a second
			// and sends a strafe vibration.
			Run.Input("touch 0 began 512 30", "wait 1");
			Assert.Equal(-2f, rig.body.transform.position.x, 0);
			Assert.Contains("activity: vibrateStrafe()", Run.Output());
			Run.Input("touch 0 ended 512 30", "wait 0.5");
			float x = rig.body.transform.position.x;
			Run.Input("wait 0.5");
			// Once released and settled, the body stays put.
			Assert.Equal(x, rig.body.transform.position.x);

			// With vibrations off, the same dodge makes no vibration call.
			rig = Ready("VibrationsEnabled\tint\t0");
			Run.Input("wait 12.5", "touch 0 began 512 30", "wait 1", "touch 0 ended 512 30");
			Assert.Equal(-2f, rig.body.transform.position.x, 0);
			Assert.DoesNotContain("vibrateStrafe", Run.Output());
		}

		[Fact]
		public void HitsLowerHealthAndDeathBringsTheGameOverScreenWhoseButtonsRestartOrLeave()
		{
			LevelRig rig = Ready();
			PlayerHealth health = rig.camera.GetComponent<PlayerHealth>();
			Run.Input("send PlayerCamera BodyWasHit", "wait 0.6");
			// One body hit costs 1 of 37.333 health; a head hit and a melee hit together cost 3
			// more, leaving 33.333.
			Assert.Equal(36.333f / 37.333f, health.GetHealthPercentage(), 3);
			Assert.Contains("activity: vibrateHit()", Run.Output());
			Run.Input("send PlayerCamera HeadWasHit", "send PlayerCamera MeleeHit", "wait 0.6");
			Assert.Equal(33.333f / 37.333f, health.GetHealthPercentage(), 3);
			Assert.True(GameObject.FindGameObjectWithTag("GUI").transform.Find("HealthBarPanel/HealthRed").localScale.y > 0);
			Commands.Screen();
			Run.Input("send PlayerCamera Missed", "wait 0.6");
			Assert.Contains(Commands.Screen(), s => s.StartsWith("PlayerCamera played Ricochet"));
			// 34 more body hits take 1 + 3 + 34 = 38 in all, past 37.333, so the player dies.
			for (int i = 0; i < 34; i++) Run.Input("send PlayerCamera BodyWasHit");
			Run.Input("wait 0.6");
			Assert.True(health.IsDead());
			Run.Input("wait 3.6");
			Assert.False(Shows("GameOverText: Game Over"));
			Run.Input("wait 0.5");
			// Game Over appears between 4.2 and 4.7 s after the final hits; Restart reloads the
			// level within 3.1 s.
			Assert.True(Shows("GameOverText: Game Over"));
			Assert.Contains("activity: recordAnalytics(GameOver, DDDLevel3_Good Intentions, Gyro, 0)", Run.Output());
			Run.Input("click RestartButton", "wait 3.1");
			Assert.Contains("scene: DDDLevel3 loaded", Run.Output());

			rig = Ready();
			for (int i = 0; i < 38; i++) Run.Input("send PlayerCamera BodyWasHit");
			Run.Input("wait 4.6", "click MenuButton", "wait 3.1");
			string output = Run.Output();
			// The menu button ends the level, exits the game, shows the load bar and an
			// interstitial, then loads the Menu scene, in this order.
			Assert.Contains("activity: onLevelEnd()\nactivity: onExitGame()\nactivity: ShowLoadProgressBar(True)\nShow Interstitial\nactivity: showInterstitial()\nscene: Menu loaded", output);
		}

		[Fact]
		public void EscapePausesAndTheScreensSaveTheirSettingsAndHandThemOn()
		{
			LevelRig rig = Ready();
			Run.Input("key Escape", "wait 0.4");
			Assert.Equal(1f, Time.timeScale);
			Run.Input("wait 0.2");
			// Escape stops time between 0.4 and 0.6 s later.
			Assert.Equal(0f, Time.timeScale);
			Run.Input("click OptionsButton", "wait 1.5");
			Run.Input("slider SoundVolumeSlider 0.4", "slider MusicVolumeSlider 0.5", "toggle VibrationToggle false", "slider DifficultySlider 0.9", "toggle ShowFPSToggle true");
			Assert.Equal(0.4f, AudioListener.volume);
			// The music source plays at 0.45 of the music slider, and difficulty 0.9 sets initial
			// health to 16.
			Assert.Equal(0.5f * 0.45f, Run.Find<AudioSource>("Music").volume, 3);
			Assert.Equal(16f, rig.camera.GetComponent<PlayerHealth>().GetInitialHealth(), 3);
			Assert.True(rig.guiController.fpsDisplay.activeSelf);
			Run.Input("click OptionsBackButton", "wait 1.5", "click ControlsButton", "wait 1.5");
			Run.Input("slider TouchSensitivitySlider 0.8", "toggle MotionAimingToggle false", "click CalibrationButton", "wait 1.5");
			Run.Input("slider PitchSlider 0.7", "slider RollSlider 0.6", "slider OrientationSlider 0.3", "toggle OrientationToggle false", "click StartCalibrationButton", "wait 5");
			string output = Run.Output();
			Assert.Contains("activity: setOrientationSensitivity(0.3)", output);
			Assert.Contains("activity: startSensorCalibration()", output);
			string[] saved = { "SoundVolume = 0.4", "MusicVolume = 0.5", "VibrationsEnabled = 0", "ShowFPS = 1", "TouchSensitivity = 0.8", "MotionControlsEnabled = 0", "PitchSensitivity = 0.7", "RollSensitivity = 0.6", "OrientationSensitivity = 0.3", "OrientationEnabled = 0" };
			// Except leaves only the expected lines missing from PlayerPrefs, so an empty result
			// means all ten were saved.
			Assert.Empty(saved.Except(PlayerPrefs.Lines()));
			Run.Input("click CalibrationBackButton", "wait 1.5", "click ControlsBackButton", "wait 1.5", "click ResumeButton", "wait 0.1");
			// Resume restores normal time.
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void TheControlButtonInfoAndTheRecenterAndSwipeHelpShowOncePerSave()
		{
			// Loads without the control-info and recenter prefs, so the first run must show both
			// and the reloaded second run must not.
			Run.Scene("DDDLevel3", "HintShown-HINT_FOLLOW_ARROW\tint\t1", "HintShown-HINT_TARGET_OBJECTS\tint\t1");
			for (int run = 0; run < 2; run++)
			{
				Run.Input("wait 1.9");
				Assert.Equal(run == 0, Shows("InfoText: Tap the controls button to change how you aim"));
				// The info screen pauses time in the first run; with no screen the second run
				// stays at 1.
				Assert.Equal(run == 0 ? 0f : 1f, Time.timeScale);
				// Facing 90 away for 9 s brings the recenter swipe label; facing back for 13 s
				// brings the turn swipe label.
				Run.Input("click InfoOkButton", "wait 0.1", "orient 90 0 0", "wait 9");
				Assert.Equal(run == 0, Shows("SwipeLabel: swipe to recenter aim"));
				Run.Input("orient 0 0 0", "wait 13");
				Assert.Equal(run == 0, Shows("SwipeLabel: swipe to turn"));
				EngineLoop.LoadScene("DDDLevel3");
			}
			// All three once-per-save flags end up saved as 1.
			Assert.Empty(new[] { "ControlsButtonInfoShown = 1", "RecenterHelpShown = 1", "SwipeRightHintShown = 1" }.Except(PlayerPrefs.Lines()));
		}
	}
}
