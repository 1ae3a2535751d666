// The "Menu" scene as the scene file built it: menu entries, the menu controller with its transition, panel prefab, dialogs, options, buttons, controls tutorial and music.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Builds the menu scene: entries, music, a panel prefab, camera rig, transition props,
		/// dialogs, the controller that receives them, options and an IMGUI column. Later steps
		/// refer back to objects made earlier, such as the music, fader, coffin and poster.
		/// </summary>
		public static void Menu()
		{
			// The menu entries (their container starts before the controller reads it).
			GameObject info = Obj("MenuInfo");
			// Add runs Serialized first, so menuEntries starts as an empty array and is then
			// replaced on the next line.
			MenuInfoContainer root = info.Add<MenuInfoContainer>(m => { m.id = "MM_ROOT"; m.title = "Main Menu"; });
			// The entries stay in this order under MenuInfo; the last three are created locked
			// (true), the first four open.
			root.menuEntries = new[]
			{
				Entry(info, "MM_SINGLE_PLAYER", "Single Player", false),
				Entry(info, "MM_TARGET_PRACTICE", "Target Practice", false),
				Entry(info, "MM_MULTIPLAYER", "Multiplayer", false),
				Entry(info, "MM_BOSS_BATTLE", "Boss Battle", false),
				Entry(info, "MM_CHALLENGES", "Challenges", true),
				Entry(info, "MM_SHOWDOWN", "Showdown", true),
				Entry(info, "MM_GHOST_TOWN", "Ghost Town", true),
			};

			GameObject music = Obj("BackgroundMusic");
			// This source is handed to the controller as backgroundMusicSource, and its object to
			// the transition as backgroundMusic.
			AudioSource musicSource = music.Add<AudioSource>(a => { a.clip = Clip("MenuMusic"); a.volume = 0.8f; });
			music.Add<FadeAudio>();

			// Panel prefab: title, shadow, picture and padlock; its click goes to MenuPanel.
			GameObject panel = Prefab("MenuPanel");
			// Prefab marks the object as kept out of the scene; the controller receives it as
			// menuPanelPrefab.
			panel.Add<UIPanel>(p => p.depth = 910);
			panel.Clips("MenuPanelForward", 2.5f);
			// The fields set below point at the prefab's own children: Title with its two labels,
			// Picture and Padlock.
			MenuPanel menuPanel = panel.Add<MenuPanel>();
			GameObject title = Obj("Title", panel);
			menuPanel.titleObject = title;
			menuPanel.titleLabelObject = Label("TitleLabel", title).gameObject;
			menuPanel.titleLabelShadowObject = Label("TitleShadow", title).gameObject;
			menuPanel.textureObject = Obj("Picture", panel).Add<UITexture>().gameObject;
			// Inactive returns the object itself, so the padlock is stored already hidden.
			menuPanel.padlockObject = Obj("Padlock", panel).Inactive();
			// OnClickWire runs EngineLoop.Call on menuPanel with "OnPanelClicked" when the panel
			// is clicked.
			panel.Add<OnClickWire>(w => { w.target = menuPanel; w.method = "OnPanelClicked"; });

			GameObject camera = Obj("MenuCamera", null, "MainCamera");
			camera.Add<Camera>();
			// Clips reads name and length pairs, so this adds two clips of 2 seconds each.
			camera.Clips("CameraMenuToControls", 2f, "CameraControlsToMenu", 2f);
			GameObject smartphone = Obj("Smartphone", camera);
			smartphone.Clips("PhoneMotion", 2f, "FlickDown", 1f);
			GameObject hands = Obj("Hands", camera);
			hands.Clips("MoveRightThumb", 1f, "TapLeftThumb", 1f);

			GameObject coffin = Obj("Coffin");
			coffin.Clips("open", 2f, "close", 2f);
			GameObject fader = Obj("FaderPanel");
			fader.Clips("fadeIn", 1f, "fadeOut", 1f);
			GameObject poster = Obj("WantedPoster");
			GameObject posterRoot = Obj("WantedPosterRoot", poster);
			Label("WantedText", posterRoot, "WANTED");
			// The poster root is hidden, and the same object is stored as wantedPosterRoot in one
			// step.
			poster.Add<WantedPoster>().wantedPosterRoot = posterRoot.Inactive();

			GameObject dialogs = Obj("DialogController");
			// Dialogs adds the controller and its window, which starts hidden.
			DialogController dialogController = Dialogs(dialogs);
			// Each popup's object name and id is the GUIController constant, for example
			// POPUP_LOCKED_COMING_SOON.
			dialogController.popupDialogs = new[]
			{
				Popup(dialogs, GUIController.POPUP_LOCKED_COMING_SOON, "Coming Soon", "This level is locked."),
				Popup(dialogs, GUIController.POPUP_TUTORIAL_RESET, "Tutorial Reset", "The tutorial and hints will show again."),
			};
			// The menu has no hint dialogs, so the list is empty rather than null.
			dialogController.hintDialogs = new HintDialog[0];

			GameObject menu = Obj("MenuController");
			menu.Add<SaveData>();
			menu.Add<Analytics>();
			menu.Add<AudioSource>();
			ScreenTransitionController transition = menu.Add<ScreenTransitionController>();
			transition.faderPanel = fader;
			transition.coffin = coffin;
			transition.coffinCloseSound = Clip("CoffinClose");
			transition.backgroundMusic = music;
			transition.wantedPosterObject = poster;
			transition.label1 = Label("TransitionText1", fader);
			transition.label2 = Label("TransitionText2", fader);
			transition.loadingLabel = Label("LoadingLabel", fader, "Loading...");
			MenuController controller = menu.Add<MenuController>();
			controller.rootMenuInfo = root;
			controller.menuPanelPrefab = panel;
			controller.menuCamera = camera;
			controller.smartphone = smartphone;
			controller.hands = hands;
			// Each controls text is the label's GameObject, which starts hidden.
			controller.controlsMotionText = Label("ControlsMotionText", camera, "Tilt the phone to aim").gameObject.Inactive();
			controller.controlsTouchText = Label("ControlsTouchText", camera, "Drag to look around").gameObject.Inactive();
			controller.controlsFireText = Label("ControlsFireText", camera, "Tap to fire").gameObject.Inactive();
			controller.controlsReloadText = Label("ControlsReloadText", camera, "Tip the phone down to reload").gameObject.Inactive();
			controller.dialogObject = dialogs;
			controller.wantedPosterObject = poster;
			controller.betaBadge = Obj("BetaBadge");
			controller.panelSelectSound = Clip("PanelSelect");
			controller.menuSwitchSound = Clip("MenuSwitch");
			controller.controlsClickSound = Clip("ControlsClick");
			controller.backgroundMusicSource = musicSource;
			// The help button forwards its click to the MenuController object but is not stored on
			// the controller.
			SensorButton("HelpButton", null, menu);
			controller.leaderboardButton = SensorButton("LeaderboardButton", null, menu);
			controller.achievementsButton = SensorButton("AchievementsButton", null, menu);

			// The options dialog: its window opens and closes with "Window Forward".
			GameObject options = Obj("OptionsDialog");
			options.Add<AudioSource>();
			OptionsDialog optionsDialog = options.Add<OptionsDialog>();
			// The options dialog reaches the controller through its GameObject, not a component
			// reference.
			optionsDialog.menuControllerObject = menu;
			optionsDialog.openSound = Clip("WindowOpen");
			optionsDialog.closeSound = Clip("WindowClose");
			GameObject window = Obj("OptionsWindow", options);
			// A single 0.5-second clip is used for both opening and closing.
			window.Clips("Window Forward", 0.5f);
			optionsDialog.dialogPanel = window;
			optionsDialog.volumeSlider = Obj("VolumeSlider", window).Add<UISlider>();
			optionsDialog.vibrationToggle = Obj("VibrationToggle", window).Add<UIToggle>();
			optionsDialog.touchSlider = Obj("TouchSlider", window).Add<UISlider>();
			// Each change of the control calls the named method through EngineLoop.Call.
			OnChange(optionsDialog.volumeSlider, optionsDialog, "OnVolumeChange");
			OnChange(optionsDialog.vibrationToggle, optionsDialog, "OnVibrationToggle");
			OnChange(optionsDialog.touchSlider, optionsDialog, "OnTouchSensitivityChange");
			SensorButton("ResetTutorialButton", window, options);
			Button("OptionsCloseButton", window, optionsDialog, "OnDialogClose");
			// The window is hidden only after all its children and wiring exist.
			window.Inactive();
			// The opening button sits at the scene root, outside the hidden window, so it can be
			// reached.
			Button("OptionsButton", null, optionsDialog, "OnDialogOpen");

			// The IMGUI menu, as its inspector was set: a centred column of level buttons.
			Obj("MenuGUI").Add<MenuGUI>(g =>
			{
				g.menuArea = new Rect(0.5f, 0.5f, 0.3f, 0.5f);
				g.buttonHeight = 0.1f;
				g.buttonSpacing = 0.02f;
				g.targetPractice = "TargetPractice";
				// All four level names here, including the DDDLevel3 value in this field, are
				// scenes that Register maps.
				g.singlePlayerLevel2 = "DDDLevel3";
				g.bossLevel = "BossLevel2";
				g.multiplayerLevel = "MultiplayerLevel2";
			});
		}

		private static MenuEntryContainer Entry(GameObject parent, string id, string title, bool locked)
		{
			// The object and its placeholder texture are both named by the id. For example,
			// "MM_SHOWDOWN" gives a child of info with Tex("MM_SHOWDOWN") and locked set to true;
			// its description is always empty.
			return Obj(id, parent).Add<MenuEntryContainer>(e => { e.id = id; e.title = title; e.imageTexture = Tex(id); e.description = ""; e.locked = locked; });
		}

		// The dialog window that DialogController fills: title, two lines of text, two pictures and an OK button.
		public static DialogController Dialogs(GameObject dialogs)
		{
			// Add returns an existing DialogController if the object already has one.
			DialogController controller = dialogs.Add<DialogController>();
			GameObject window = Obj("DialogWindow", dialogs);
			controller.dialogWindow = window;
			controller.titleLabel = Label("DialogTitle", window);
			controller.textLabel = Label("DialogText", window);
			controller.textLabel2 = Label("DialogText2", window);
			controller.image1 = Obj("DialogImage1", window).Add<UITexture>();
			controller.image2 = Obj("DialogImage2", window).Add<UITexture>();
			// The OK button's ButtonClickSensor sends its click to the dialogs object.
			controller.closeButton = SensorButton("DialogOkButton", window, dialogs);
			window.Inactive();
			return controller;
		}

		public static PopupDialog Popup(GameObject parent, string id, string title, string text)
		{
			// The object is named by the popup id, and its second message line is left empty.
			return Obj(id, parent).Add<PopupDialog>(p => { p.id = id; p.title = title; p.messageText = text; p.messageText2 = ""; });
		}
	}
}
