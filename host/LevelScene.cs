// A level scene as the scene files built it: the "GUI" object with the HUD and its screens, the player rig with camera and gun, and a rail of movement targets for parts 1 to 3.
using UnityEngine;

namespace Host
{
	// What a level setup hands to the setups that add their own objects.
	public class LevelRig
	{
		public GameObject gui, body, camera;
		public GUIController guiController;
		/// <summary>
		/// Three parts, each filled by Level with a start, street and corner target.
		/// </summary>
		public PlayerMovementTarget[][] parts = new PlayerMovementTarget[3][];
	}

	public static partial class Scenes
	{
		/// <summary>
		/// Hint only has text for six of these ten ids. The other four show their id as the hint
		/// text.
		/// </summary>
		public static readonly string[] Hints = { "HINT_DEAD_CARDS", "HINT_FOLLOW_ARROW", "HINT_INNOCENTS", "HINT_RELOAD", "HINT_SKELETONS", "HINT_SPECIAL_ATTACKS", "HINT_STRAFE_ARROWS", "HINT_TARGET_OBJECTS", "HINT_TARGET_PRACTICE", "HINT_TIN_CAN" };

		/// <summary>
		/// Builds the GUI first, then the player rig, the ground and the rail, and last Inventory
		/// and RewardScreen. Inventory looks up CardCountPanel and uses activeItemButton and the
		/// camera, so it must come after those are made.
		/// </summary>
		public static LevelRig Level()
		{
			LevelRig rig = new LevelRig();

			// The "GUI" object: level flow, save, analytics, transition, hint dialogs, arrows.
			GameObject gui = rig.gui = Obj("GUI", null, "GUI");
			gui.Add<AudioSource>();
			gui.Add<SaveData>();
			gui.Add<Analytics>();
			ScreenTransitionController transition = gui.Add<ScreenTransitionController>();
			GameObject fader = Obj("FaderPanel", gui);
			// Fading in and fading out each take 1 s.
			fader.Clips("fadeIn", 1f, "fadeOut", 1f);
			transition.faderPanel = fader;
			transition.label1 = Label("PartNumber", fader);
			transition.label2 = Label("PartTitle", fader);
			transition.loadingLabel = Label("LoadingLabel", fader, "Loading...");
			DialogController dialogs = Dialogs(gui);
			dialogs.hintDialogs = new HintDialog[Hints.Length];
			for (int i = 0; i < Hints.Length; i++)
			{
				// id is declared inside the loop, so each dialog's lambda captures its own id
				// rather than a shared loop variable.
				string id = Hints[i];
				dialogs.hintDialogs[i] = Obj(id, gui).Add<HintDialog>(h => { h.id = id; h.hintText = Hint(id); h.hintText2 = ""; });
			}
			// An empty array rather than null: this level has no popup dialogs.
			dialogs.popupDialogs = new PopupDialog[0];
			ArrowController arrows = gui.Add<ArrowController>();
			arrows.rightArrowWhite = Arrow("RightArrowWhite", gui);
			arrows.leftArrowWhite = Arrow("LeftArrowWhite", gui);
			arrows.upArrowWhite = Arrow("UpArrowWhite", gui);
			arrows.downArrowWhite = Arrow("DownArrowWhite", gui);
			arrows.rightArrowRed = Arrow("RightArrowRed", gui);
			arrows.leftArrowRed = Arrow("LeftArrowRed", gui);
			arrows.upArrowRed = Arrow("UpArrowRed", gui);
			arrows.downArrowRed = Arrow("DownArrowRed", gui);
			GUIController g = rig.guiController = gui.Add<GUIController>();
			g.mainMenuLevel = "Menu";
			g.hintDialogObject = gui;
			g.startMusic = true;

			// The HUD panels fade in together.
			GameObject score = Obj("ScorePanel", gui);
			g.scorePanel = score.Add<UIPanel>();
			UILabel shadow = Label("ScoreShadow", score);
			// The score text's ScoreKeeper gets the shadow label built just above.
			Obj("ScoreText", score, "ScoreText").Add<UILabel>().gameObject.Add<ScoreKeeper>().shadowLabel = shadow;
			GameObject center = Obj("CenterPanel", gui);
			g.centerPanel = center.Add<UIPanel>();
			g.reloadMessage = Obj("ReloadMessage", center);
			g.reloadMessage.Add<FlashObject>();
			Label("ReloadText", g.reloadMessage, "Tip the phone down to reload");
			g.tiltPhoneMessage = Obj("TiltPhoneMessage", center);
			g.tiltPhoneMessage.Add<FlashObject>();
			Label("TiltText", g.tiltPhoneMessage, "Tilt the phone up");
			g.swipeLabel = Label("SwipeLabel", center);
			// The swipe label starts inactive.
			g.swipeLabel.gameObject.Inactive();
			GameObject item = Obj("ItemMessagePanel", gui);
			g.itemMessagePanel = item.Add<UIPanel>();
			g.itemMessage = item.Add<ItemMessage>(m => { m.itemNameLabel = Label("ItemName", item); m.reloadLabel = Label("ItemReload", item, "Reload to use"); });
			GameObject cards = Obj("CardCountPanel", gui);
			g.cardCountPanel = cards.Add<UIPanel>();
			g.itemCounterLabel = Label("ItemCount", cards);
			g.activeItemButton = Obj("ItemButton", cards);
			g.activeItemButton.Clips("ItemButtonPulse", 0.5f);
			g.cardsButton = Obj("CardsButton", cards).Add<GUITexture>();
			// The counter object is made inactive before its component is added. The explosive
			// bullet model also starts hidden, while the plain bullet model shows.
			BulletCounter bullets = Obj("BulletCounter", cards).Inactive().Add<BulletCounter>();
			bullets.gameObject.Clips("BulletCountPulse", 0.5f);
			bullets.bulletCountLabel = Label("BulletCount", bullets.gameObject);
			bullets.bulletModel = Obj("BulletModel", bullets.gameObject);
			bullets.explosiveBulletModel = Obj("ExplosiveBulletModel", bullets.gameObject).Inactive();
			g.bulletCounter = bullets;
			g.dodgeLeftGUITexture = Obj("DodgeLeft", gui).Add<GUITexture>();
			g.dodgeRightGUITexture = Obj("DodgeRight", gui).Add<GUITexture>();
			GameObject health = Obj("HealthBarPanel", gui);
			g.healthBarPanel = health.Add<UIPanel>();
			GameObject hands = g.hands = Obj("Hands", gui);
			g.rightHand = Obj("RightHand", hands);
			// The hand's clips run 7 s and 1.5 s. The hint name set on part 1's corner uses
			// "HandSwipeRight", a name shared with the second clip.
			g.rightHand.Clips("HandSwipeSideToSide", 7f, "HandSwipeRight", 1.5f);
			g.fpsDisplay = Obj("FPSDisplay", gui);
			g.fpsDisplay.Add<FPSDisplay>();
			g.clouds = Obj("Clouds");

			// Screens: pause, options, controls, calibration, control-button info, game over.
			PauseScreen pause = g.pauseScreen = ScreenOf<PauseScreen>("PauseScreen", gui);
			OptionsScreen options = ScreenOf<OptionsScreen>("OptionsScreen", gui);
			ControlsScreen controls = ScreenOf<ControlsScreen>("ControlsScreen", gui);
			CalibrationScreen calibration = ScreenOf<CalibrationScreen>("CalibrationScreen", gui);
			ControlButtonInfoScreen info = g.controlButtonInfoScreen = ScreenOf<ControlButtonInfoScreen>("ControlButtonInfoScreen", gui);
			// Each screen links to the screens it opens and the ones its back buttons return to.
			pause.optionsScreen = options;
			pause.controlsScreen = controls;
			options.pauseScreen = pause;
			controls.pauseScreen = pause;
			controls.calibrationScreen = calibration;
			calibration.controlsScreen = controls;
			GameObject pausePanel = pause.screenPanel;
			// Each button calls the named method on its screen.
			Button("ResumeButton", pausePanel, pause, "hideScreen");
			Button("OptionsButton", pausePanel, pause, "OnOptionsButtonClicked");
			Button("ControlsButton", pausePanel, pause, "OnControlsButtonClicked");
			Obj("MenuButton", pausePanel).Add<ReturnToMenuButton>();
			GameObject o = options.screenPanel;
			options.volumeSlider = Slider("SoundVolumeSlider", o, options, "OnVolumeChange");
			options.musicVolumeSlider = Slider("MusicVolumeSlider", o, options, "OnMusicVolumeChange");
			options.vibrationToggle = Toggle("VibrationToggle", o, options, "OnVibrationToggle");
			options.difficultySlider = Slider("DifficultySlider", o, options, "OnDifficultyChange");
			options.showFPSToggle = Toggle("ShowFPSToggle", o, options, "OnShowFPSToggle");
			Button("OptionsBackButton", o, options, "hideScreen");
			GameObject c = controls.screenPanel;
			controls.touchSensitivitySlider = Slider("TouchSensitivitySlider", c, controls, "OnTouchSensitivityChange");
			controls.motionAimingToggle = Toggle("MotionAimingToggle", c, controls, "OnMotionAimingToggle");
			Button("CalibrationButton", c, controls, "OnCalibrationButtonClicked");
			Button("ControlsBackButton", c, controls, "hideScreen");
			GameObject cal = calibration.screenPanel;
			calibration.pitchSlider = Slider("PitchSlider", cal, calibration, "OnPitchSensitivityChange");
			calibration.rollSlider = Slider("RollSlider", cal, calibration, "OnRollSensitivityChange");
			calibration.orientationSlider = Slider("OrientationSlider", cal, calibration, "OnOrientationSensitivityChange");
			calibration.orientationEnabledToggle = Toggle("OrientationToggle", cal, calibration, "OnOrientationEnabledToggle");
			calibration.calibrationControls = Obj("CalibrationControls", cal);
			calibration.calibrationInstructions = Label("CalibrationInstructions", cal, "Hold the phone flat and still").gameObject;
			calibration.sensorStuckInstructions = Label("SensorStuckInstructions", cal, "Move the phone in a figure eight").gameObject.Inactive();
			calibration.numberLabel = Label("CalibrationNumber", cal);
			calibration.numberShadowLabel = Label("CalibrationNumberShadow", cal);
			Button("StartCalibrationButton", cal, calibration, "OnStartCalibration");
			Button("CalibrationBackButton", cal, calibration, "hideScreen");
			Button("InfoOkButton", info.screenPanel, info, "hideScreen");
			Label("InfoText", info.screenPanel, "Tap the controls button to change how you aim");
			GameObject over = Obj("GameOverScreen", gui);
			// The root's label and buttons are added first, then the root is made inactive, so the
			// game over screen starts hidden.
			over.Add<GameOverScreen>(s => { s.gameOverScreenRoot = Obj("GameOverRoot", over); s.laughSound = Clip("Laugh"); });
			Label("GameOverText", over.GetComponent<GameOverScreen>().gameOverScreenRoot, "Game Over");
			SensorButton("RestartButton", over.GetComponent<GameOverScreen>().gameOverScreenRoot, over);
			SensorButton("MenuButton", over.GetComponent<GameOverScreen>().gameOverScreenRoot, over);
			over.GetComponent<GameOverScreen>().gameOverScreenRoot.Inactive();
			g.gameOverScreenObject = over;

			GameObject buttons = Obj("MenuButtonPanel", gui);
			g.menuButtonPanel = buttons.Add<UIPanel>();
			// The HUD controls button opens the controls screen directly, without going through
			// pause.
			g.controlsButton = Button("HUDControlsButton", buttons, controls, "showScreen");
			g.controlsButton.Add<UITexture>();
			g.controlsButton.Add<FlashUITexture>();
			GameObject pauseButtons = Obj("PauseButtonPanel", gui);
			g.pauseButtonPanel = pauseButtons.Add<UIPanel>();
			g.pauseButton = Button("PauseButton", pauseButtons, pause, "showScreen");

			GameObject music = Obj("Music");
			music.Add<AudioSource>();
			g.backgroundMusic = music.Add<BackgroundMusic>(m => { m.levelBackgroundMusic = Clip("LevelMusic"); m.rewardBackgroundMusic = Clip("RewardMusic"); });

			// The player rig: the body rides the rail; its camera child aims, fires and takes hits.
			GameObject body = rig.body = Obj("FirstPersonController", null, "player");
			// Same layer number as the enemy models.
			body.layer = 2;
			body.Add<CharacterController>();
			GameObject foot = Obj("Foot", body);
			foot.transform.localPosition = new Vector3(0, -1, 0);
			PlayerMovement movement = body.Add<PlayerMovement>(m => { m.guiObject = gui; m.footPosition = foot.transform; });
			GameObject camera = rig.camera = Obj("PlayerCamera", body, "MainCamera");
			// The camera sits 0.8 m above the body.
			camera.transform.localPosition = new Vector3(0, 0.8f, 0);
			camera.Add<Camera>();
			camera.Add<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
			camera.Add<AudioSource>();
			GameObject rotatePoint = Obj("GunRotatePoint", camera);
			GameObject gun = Obj("peacmaker", rotatePoint);
			gun.Add<GunController>();
			Obj("GunSmoke", gun).Add<ParticleEmitter>().emit = false;
			Obj("MuzzleFlash", gun);
			GameObject pivot = Obj("CylinderPivot", gun);
			GameObject cylinderObject = Obj("Cylinder", pivot);
			GunCylinder cylinder = cylinderObject.Add<GunCylinder>(y => { y.openGunSound = Clip("GunOpen"); y.closeGunSound = Clip("GunClose"); y.loadBulletSound = Clip("LoadBullet"); });
			// The six bullet objects sit under one Bullets group, which starts inactive.
			cylinder.allBullets = Obj("Bullets", cylinderObject);
			cylinder.bullets = new GameObject[6];
			for (int i = 0; i < 6; i++) cylinder.bullets[i] = Obj("Bullet" + (i + 1), cylinder.allBullets);
			cylinder.allBullets.Inactive();
			GameObject navigation = Obj("NavigationArrow", camera);
			navigation.Add<MeshRenderer>();
			navigation.Add<NavigationArrow>(n => { n.navigationGoodColor = Color.green; n.navigationBadColor = Color.red; n.navigationBadFlashColor = Color.yellow; });
			movement.navigationArrowObject = navigation;
			// The sensor input feeds pitch and orientation, and can reach the GUI and the cylinder
			// model.
			camera.Add<AndroidNativeSensors>(s => { s.inputPitch = true; s.inputOrientation = true; s.gui = gui; s.gunCylinderModel = cylinderObject; });
			camera.Add<TouchMotion>().firstPersonController = body;
			GameObject hitFlash = Prefab("HitScreenFlash");
			hitFlash.Add<GUITexture>();
			hitFlash.Add<FlashScreen>();
			GameObject dirt = Prefab("DirtHit");
			dirt.Add<TidyObject>();
			camera.Add<PlayerFire>(f =>
			{
				f.gunModel = gun;
				f.gunCylinderModel = cylinderObject;
				f.guiObject = gui;
				f.gunshotSound = Clip("Gunshot");
				f.emptyGunSound = Clip("EmptyGun");
				f.dirtHitEffect = dirt;
				f.cardThrowPoint = Obj("CardThrowPoint", camera).transform;
				f.itemThrowPoint = Obj("ItemThrowPoint", camera).transform;
			});
			// The GUIController's throw points are read back from PlayerFire, so both use the same
			// transforms.
			g.cardThrowPoint = camera.GetComponent<PlayerFire>().cardThrowPoint;
			g.itemThrowPoint = camera.GetComponent<PlayerFire>().itemThrowPoint.gameObject;
			// The health meter sits on the camera and draws with the HUD's health bar textures.
			HealthMeter meter = camera.Add<HealthMeter>(h =>
			{
				// The health textures sit under HealthBarPanel. The red background is also the
				// bar's anchor.
				h.backgroundTexture = Obj("HealthBackground", health).Add<UITexture>();
				h.redBackgroundTexture = Obj("HealthRed", health).Add<UITexture>();
				h.flashTexture = Obj("HealthFlash", health).Add<UITexture>();
				h.healthBarRedBackgroundAnchor = h.redBackgroundTexture.gameObject;
			});
			camera.Add<PlayerHealth>(h =>
			{
				h.mainMenuLevel = "Menu";
				h.hitScreenFlash = hitFlash.GetComponent<GUITexture>();
				h.healthMeter = meter;
				h.hitSounds = new[] { Clip("Hit1"), Clip("Hit2") };
				h.missedSounds = new[] { Clip("Ricochet1"), Clip("Ricochet2"), Clip("Ricochet3") };
				h.bulletHitSound = Clip("BulletHit");
				h.dieSound = Clip("Die");
				h.healSound = Clip("Heal");
			});
			g.firstPersonController = body;
			// Clouds and background follow the body.
			g.clouds.Add<CloudController>().cloudTarget = body;
			Obj("Background").Add<Background>().playerPosition = body.transform;

			// The ground the shots land on, and the rail: each part's targets lead to the next; the last ends the part.
			// Targets stand where the player's foot meets them, 1 m below the body.
			GameObject ground = Obj("Ground", null, "Terrain");
			// A 400 m square slab centred at y = -2, tagged Terrain.
			ground.Add<BoxCollider>().size = new Vector3(400, 1, 400);
			ground.transform.position = new Vector3(0, -2, 0);
			for (int part = 0; part < 3; part++)
			{
				// Each part is laid out at x = 100 × part. Part 2's targets, for example, are at
				// (100, -1, 1), (100, -1, 11) and (110, -1, 21). Only start-to-street and
				// street-to-corner are linked here; the corner's next target is left to the scene
				// builders.
				float x = part * 100;
				rig.parts[part] = new[]
				{
					Target("Part" + (part + 1) + "Start", new Vector3(x, -1, 1)),
					Target("Part" + (part + 1) + "Street", new Vector3(x, -1, 11)),
					Target("Part" + (part + 1) + "Corner", new Vector3(x + 10, -1, 21)),
				};
				for (int i = 0; i < 2; i++) rig.parts[part][i].nextTarget = rig.parts[part][i + 1];
			}
			// Part 1 waits at the start and on the street, where the player may dodge.
			rig.parts[0][1].startDelay = 10;
			rig.parts[0][1].isStrafeEnabled = true;
			rig.parts[0][1].maxStrafeLeft = 2;
			rig.parts[0][1].maxStrafeRight = 2;
			rig.parts[0][2].startDelay = 10;
			rig.parts[0][2].turnIndicatorTarget = 45;
			rig.parts[0][2].hintDialogToShow = "HandSwipeRight";
			rig.parts[0][2].maxStrafeLeft = 2;
			rig.parts[0][2].maxStrafeRight = 2;
			g.part1InitialTarget = rig.parts[0][0];
			g.part2InitialTarget = rig.parts[1][0];
			g.part3InitialTarget = rig.parts[2][0];
			// These positions match the x offsets of parts 2 and 3 on the rail.
			g.part2Position = new Vector3(100, 0, 0);
			g.part3Position = new Vector3(200, 0, 0);
			// The player starts at part 1's start.
			movement.movementTarget = rig.parts[0][0];
			Inventory(rig);
			RewardScreen(rig);
			return rig;
		}

		/// <summary>
		/// Maps hint ids to text; any id without a case is returned as it is.
		/// </summary>
		private static string Hint(string id)
		{
			switch (id)
			{
				case "HINT_FOLLOW_ARROW": return "Follow the arrow to find the way";
				case "HINT_TARGET_OBJECTS": return "Shoot the targets for rewards";
				case "HINT_RELOAD": return "Out of bullets: tip the phone down to reload";
				case "HINT_INNOCENTS": return "Don't shoot a cowboy who hasn't drawn";
				case "HINT_DEAD_CARDS": return "Dead cards call down lightning";
				case "HINT_SKELETONS": return "Skeletons are already dead: save your bullets";
				default: return id;
			}
		}

		private static Transform Arrow(string name, GameObject parent)
		{
			GameObject arrow = Obj(name, parent);
			arrow.Add<GUITexture>();
			return arrow.transform;
		}

		// A screen: its root, and its panel that slides in and out.
		private static T ScreenOf<T>(string name, GameObject parent) where T : MonoBehaviour
		{
			GameObject screen = Obj(name, parent);
			screen.Add<AudioSource>();
			T script = screen.Add<T>();
			GameObject root = Obj(name + "Root", screen);
			GameObject panel = Obj(name + "Panel", root);
			panel.Add<DialogPanel>();
			panel.Clips("PanelSlideIn", 0.5f, "PanelSlideOut", 0.5f);
			typeof(T).GetField("screenRoot").SetValue(script, root);
			typeof(T).GetField("screenPanel").SetValue(script, panel);
			return script;
		}

		/// <summary>
		/// Hooks the named method on target to the slider through OnChange.
		/// </summary>
		private static UISlider Slider(string name, GameObject parent, MonoBehaviour target, string method)
		{
			UISlider slider = Obj(name, parent).Add<UISlider>();
			OnChange(slider, target, method);
			return slider;
		}

		private static UIToggle Toggle(string name, GameObject parent, MonoBehaviour target, string method)
		{
			UIToggle toggle = Obj(name, parent).Add<UIToggle>();
			OnChange(toggle, target, method);
			return toggle;
		}

		private static PlayerMovementTarget Target(string name, Vector3 position)
		{
			GameObject target = Obj(name);
			target.transform.position = position;
			// Every target starts at speed 4 with 1 s turns. Callers change speed and delays
			// afterwards.
			return target.Add<PlayerMovementTarget>(t => { t.movementSpeed = 4; t.turnTime = 1; t.cameraTurnTime = 1; });
		}
	}
}
