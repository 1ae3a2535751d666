/*
 * Exercises game scripts that no level loads by building each a minimal scene in code, driving it
 * with scripted input and waits, and checking positions, animator states, received messages and
 * logged lines. At, Solid and Model assemble positioned objects, collider-bearing message
 * recorders and root-motion animators, while In and Log read animator state and output back. Each
 * test starts from Run.Scene("Empty") and sets any static fields it relies on first, since C#
 * statics keep their values from one scene to the next. A bare Run.Output() call precedes each
 * phase whose log is checked, so the later Log() holds only that phase's lines, as the
 * exact-sequence asserts require.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Notes what the old scripts tell the objects around them, as the scenes that used them did.
	public class Noted : MonoBehaviour
	{
		/// <summary>
		/// Records every message in arrival order, with the argument for AddToScore, so tests
		/// compare exact sequences and duplicates and order both count.
		/// </summary>
		public List<string> got = new List<string>();
		/// <summary>
		/// These handlers can stay private because Unity's SendMessage finds methods by name
		/// whatever their access.
		/// </summary>
		private void BodyWasHit() { got.Add("BodyWasHit"); }
		private void Missed() { got.Add("Missed"); }
		private void AddToScore(int points) { got.Add("AddToScore " + points); }
		private void CellPickup() { got.Add("CellPickup"); }
		private void DoorCheck() { got.Add("DoorCheck"); }
	}

	// The scripts that no level of this game loads, each in the small scene it needs.
	public class UnloadedScriptsTests
	{
		/// <summary>
		/// Coordinates go to localPosition, so under a parent they are relative to it; AimPoint at
		/// (0.3, 1.4, 0) under a model at z 12 sits at world z 12.
		/// </summary>
		private static GameObject At(string name, float x, float y, float z, GameObject parent = null, string tag = null)
		{
			GameObject go = Scenes.Obj(name, parent, tag);
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		// A solid thing that notes the messages it gets.
		private static Noted Solid(string name, string tag, float x, float y, float z, float width = 1, float height = 4)
		{
			// The box is centred on the object and 1 deep, 1 wide and 4 tall by default, giving
			// shots a large upright target.
			GameObject go = At(name, x, y, z, null, tag);
			go.Add<BoxCollider>().size = new Vector3(width, height, 1);
			return go.Add<Noted>();
		}

		// A model moved by root motion, its controller's states given as "layer:Full Name[:parameter]".
		private static Animator Model(GameObject go, params string[] states)
		{
			// Root motion lets the animation states move the object; the Rigidbody has gravity off
			// so physics never drops the model.
			Animator anim = go.Add<Animator>(a => a.applyRootMotion = true);
			// Each spec is split on ':', so "0:Base Layer.Locomotion:Speed" becomes layer 0, state
			// "Base Layer.Locomotion" and parameter Speed, while a two-part spec passes a null
			// parameter.
			foreach (string[] s in states.Select(s => s.Split(':'))) anim.AddState(int.Parse(s[0]), s[1], s.Length > 2 ? s[2] : null);
			go.Add<Rigidbody>().useGravity = false;
			return anim;
		}

		/// <summary>
		/// Compares hashes of the full state name, so callers must include the layer prefix, as in
		/// "RightArm.Aim".
		/// </summary>
		private static bool In(Animator anim, int layer, string state) { return anim.GetCurrentAnimatorStateInfo(layer).nameHash == Animator.StringToHash(state); }

		/// <summary>
		/// Lines are trimmed but blank ones stay, which is why some asserts filter out "".
		/// </summary>
		private static List<string> Log() { return Run.Output().Split('\n').Select(l => l.Trim()).ToList(); }

		[Fact]
		public void TiltPitchesTheViewGlidingPastSmallChangesAndSpinsItSideways()
		{
			Run.Scene("Empty");
			Transform pitch = Scenes.Obj("Pitch").Add<AccelInput>(a => a.XSpeed = 1).transform;
			Transform spin = Scenes.Obj("Spin").Add<AccelInput>(a => a.YSpeed = 2).transform;
			// One second of tilt sets the baseline, 45 degrees of pitch and 18 of spin, that the
			// next two steps measure against.
			Run.Input("tilt 0.3 0 -0.5", "wait 1");
			Assert.Equal(45, pitch.localEulerAngles.x, 1);
			Assert.Equal(18, spin.localEulerAngles.y, 1);
			Run.Input("tilt 0.05 0 -0.52", "wait 0.5"); // under minPitchChange and minYChange
			Assert.Equal(45, pitch.localEulerAngles.x, 1);
			Assert.Equal(18, spin.localEulerAngles.y, 1);
			// With the tilt back at zero the target pitch is 0, so a tenth of 45 is 4.5, leaving
			// 40.5.
			Run.Input("tilt 0 0 0", "wait 0.03"); // one frame glides a tenth of the way
			Assert.Equal(40.5f, pitch.localEulerAngles.x, 1);
		}

		[Fact]
		public void TheOlderEnemyStackWalksInStrafesDrawsShootsThePlayerAndDiesForPoints()
		{
			Run.Scene("Empty");
			Noted player = Solid("Player", "MainCamera", 0, 0, -3);
			Noted score = Scenes.Obj("Score", null, "ScoreText").Add<Noted>();
			GameObject model = At("Model", 0, 0, 12);
			model.transform.eulerAngles = new Vector3(0, 180, 0);
			Animator anim = Model(model, "0:Base Layer.Idle", "0:Base Layer.Locomotion:Speed", "0:Base Layer.Strafe:Strafe", "0:Base Layer.Hit:Hit", "0:Base Layer.death1:Die", "1:RightArm.Holster", "1:RightArm.Aim:DrawPistol");
			CharacterAnimationScript body = model.Add<CharacterAnimationScript>(c => { c.rightGunAimPoint = At("AimPoint", 0.3f, 1.4f, 0, model).transform; c.rightGunIKTarget = At("IKTarget", 0.3f, 1.4f, 0.5f, model).transform; });
			model.Add<CapsuleCollider>().center = new Vector3(0, 1, 0);
			GameObject text = Scenes.Prefab("PointsText");
			text.Add<MeshRenderer>();
			text.Add<TextMesh>();
			EnemyStrafeController strafe = At("Strafer", 0, 1.4f, 0, model).Add<EnemyStrafeController>(c => { c.target = player.transform; c.leftStopPoint = At("Left", 2, 0, 6).transform; c.aimError = 0; c.maxRandShootDelay = 0; c.pointsTextPrefab = text.transform; });
			EnemyMoveToTargetController mark = Scenes.Obj("ToMark").Add<EnemyMoveToTargetController>(c => { c.target = player.transform; c.moveTarget = At("Mark", 0, 0, 6).transform; c.enemyType = EnemyControllerScript.EnemyType.bystander; c.nextMovementController = strafe; });
			// The controllers chain through nextMovementController: move-to-player hands over to
			// move-to-mark, which hands over to the strafer.
			Scenes.Obj("ToPlayer").Add<EnemyMoveToPlayerController>(c => { c.enemyModel = model; c.target = player.transform; c.moveSpeed = 1; c.movementTargetTriggerDistance = 6; c.enemyType = EnemyControllerScript.EnemyType.bystander; c.nextMovementController = mark; });
			Run.Input("wait 1");
			Assert.Equal(12, model.transform.position.z); // the player is beyond activateTargetDistance
			// At z 3 the player is in range, so the model, starting at z 12, begins walking.
			player.transform.position = new Vector3(0, 0, 3);
			Run.Input("wait 5"); // walks to 6 short of the player, then on to its mark
			Assert.InRange(model.transform.position.z, 6, 7);
			Assert.False(body.isGunDrawn());
			Run.Input("wait 3"); // strafes to its left stop point, draws and shoots each second
			Assert.Equal(2, model.transform.position.x, 1);
			Assert.True(In(anim, 1, "RightArm.Aim"));
			// Zero aim error and zero random shoot delay make the count of hits on the player
			// deterministic.
			Assert.Equal(new[] { "BodyWasHit", "BodyWasHit" }, player.got);
			Run.Output();
			// A body hit followed by a head hit yields one combined score message, not two.
			strafe.gameObject.SendMessage("BodyWasHit");
			strafe.gameObject.SendMessage("HeadWasHit");
			Assert.Contains("Enemy Hit", Log());
			Assert.Contains("PointsText(Clone): Head Shot!\n+150", Commands.Screen()); // over 2 s since the draw: standard 100 and the head shot bonus
			Assert.Equal(new[] { "AddToScore 150" }, score.got);
			Run.Input("wait 3");
			Assert.True(strafe.IsDead());
			// The count stays at 2, so a dead strafer fires no more shots.
			Assert.Equal(2, player.got.Count);

			// Drawn on its way to the mark, it hands its drawn gun on: the strafer keeps shooting, and a kill scores by the first draw.
			Run.Scene("Empty");
			player = Solid("Player", "MainCamera", 0, 0, 3);
			score = Scenes.Obj("Score", null, "ScoreText").Add<Noted>();
			model = At("Model", 0, 0, 8);
			model.transform.eulerAngles = new Vector3(0, 180, 0);
			Model(model, "0:Base Layer.Idle", "0:Base Layer.Locomotion:Speed", "0:Base Layer.Strafe:Strafe", "1:RightArm.Holster", "1:RightArm.Aim:DrawPistol");
			model.Add<CharacterAnimationScript>(c => { c.rightGunAimPoint = At("AimPoint", 0.3f, 1.4f, 0, model).transform; c.rightGunIKTarget = At("IKTarget", 0.3f, 1.4f, 0.5f, model).transform; });
			strafe = At("Strafer", 0, 1.4f, 0, model).Add<EnemyStrafeController>(c => { c.target = player.transform; c.leftStopPoint = At("Left", 2, 0, 6).transform; c.aimError = 0; c.maxRandShootDelay = 0; });
			// moveWhileShooting lets this controller draw and fire while it walks to the mark;
			// that drawn state is what passes to the strafer.
			At("ToMark", 0, 1.4f, 0, model).Add<EnemyMoveToTargetController>(c => { c.enemyModel = model; c.target = player.transform; c.moveTarget = At("Mark", 0, 0, 6).transform; c.moveSpeed = 1; c.moveWhileShooting = true; c.aimError = 0; c.maxRandShootDelay = 0; c.nextMovementController = strafe; });
			Run.Input("wait 3");
			Assert.Contains("OnControllerComplete", Log());
			// Clearing here shows that the shots in the next two seconds come from the strafer
			// after the handover.
			player.got.Clear();
			Run.Input("wait 2");
			Assert.NotEmpty(player.got);
			strafe.gameObject.SendMessage("HeadWasHit");
			Assert.Equal(new[] { "AddToScore 150" }, score.got);
		}

		/// <summary>
		/// Body and Head are separate children with their own box colliders, so a test can hit each
		/// part on its own; each of the five clips lasts 1 second.
		/// </summary>
		private static GameObject Cowboy(string name, float x, Transform target, bool multiplayer)
		{
			GameObject cowboy = At(name, x, 0, 10);
			cowboy.Clips("idle", 1, "draw", 1, "aim", 1, "hit", 1, "die", 1);
			At("Body", 0, 1, 0, cowboy).Add<CowboyBody>().gameObject.Add<BoxCollider>().size = new Vector3(0.6f, 1.2f, 0.4f);
			At("Head", 0, 1.8f, 0, cowboy).Add<CowboyHead>().gameObject.Add<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
			// The gun is drawn at start, and zero aim error and zero random delay keep the shot
			// timing exact.
			cowboy.Add<Cowboy>(c => { c.target = target; c.isMultiplayer = multiplayer; c.drawGunAtStart = true; c.aimError = 0; c.maxRandShootDelay = 0; });
			return cowboy;
		}

		[Fact]
		public void TheCowboyFacesItsTargetFiresOnItsTimersInRangeTakesHitsOnItsPartsAndDiesOrInMultiplayerReportsTheHit()
		{
			Run.Scene("Empty");
			Noted player = Solid("Player", "MainCamera", 20, 0, 40);
			GameObject cowboy = Cowboy("Cowboy", 0, player.transform, false);
			GameObject rival = Cowboy("Rival", 3, player.transform, true);
			Run.Input("wait 0.1");
			Assert.Contains("Cowboy plays draw", Commands.Screen());
			Run.Input("wait 4");
			// From (0, 0, 10) to the player at (20, 0, 40) the offset is (20, 0, 30), and
			// atan2(20, 30) gives 33.69 degrees of yaw.
			Assert.Equal(33.69f, cowboy.transform.eulerAngles.y, 1);
			// At this distance the cowboy faces the player but does not fire.
			Assert.Empty(player.got);
			player.transform.position = new Vector3(0, 0, 0);
			Run.Input("wait 2.9"); // initialShootDelay 3
			Assert.Empty(player.got);
			// The shot lands between 2.9 and 3.1 seconds after the player comes in range, matching
			// the 3-second initial delay.
			Run.Input("wait 0.2");
			Assert.Equal(new[] { "BodyWasHit" }, player.got);
			Run.Output();
			cowboy.transform.Find("Body").gameObject.SendMessage("WasHit", new DamageInfo(1));
			Assert.Contains("Cowboy plays hit", Commands.Screen());
			cowboy.transform.Find("Head").gameObject.SendMessage("WasHit", new DamageInfo(1));
			Assert.Contains("Cowboy plays die", Commands.Screen());
			// The multiplayer rival logs the body hit and then an activity call with the damage,
			// rather than playing hit or die clips.
			rival.transform.Find("Body").gameObject.SendMessage("WasHit", new DamageInfo(1));
			Assert.Equal(new[] { "Enemy Body Hit", "Cowboy Hit", "Enemy Head Hit", "Cowboy Died", "Enemy Body Hit", "activity: sendShotHitMessage(1)" }, Log().Where(l => l != ""));
			Run.Input("wait 3");
			// Still one hit after three more seconds, and the rival's yaw stays at 0, so unlike
			// the single-player cowboy it never turned toward the player.
			Assert.Single(player.got);
			Assert.Equal(0, rival.transform.eulerAngles.y);
		}

		[Fact]
		public void TheBotObeysAxesButtonsAndKeysJumpsDownInItsTriggerAndTheStrafeScriptKeepsItsTimes()
		{
			Run.Scene("Empty");
			GameObject bot = Scenes.Obj("Bot");
			Animator anim = Model(bot, "0:Base Layer.Idle", "0:Base Layer.Locomotion:Speed", "0:Base Layer.JumpDown:JumpDown", "0:Base Layer.Hit:Hit", "0:Base Layer.Die:Die", "1:RightArm.Holster", "1:RightArm.Aim:DrawGun", "1:RightArm.Shoot:Shoot", "2:Layer2.Idle", "2:Layer2.Wave:Wave");
			bot.Add<BotControlScript>();
			bot.Add<AnimTriggers>();
			// The trigger box lies across the bot's path at z 3, 2 wide and 2 tall, so walking
			// forward carries the bot into it.
			At("JumpTrigger", 0, 0, 3).Add<BoxCollider>(c => { c.isTrigger = true; c.size = new Vector3(2, 2, 1); });
			Run.Input("axis Vertical 1", "wait 1.5");
			Assert.True(In(anim, 0, "Base Layer.JumpDown"));
			Run.Input("wait 1.5");
			Assert.True(In(anim, 0, "Base Layer.Locomotion"));
			// After the jump the bot is back in Locomotion and has covered 4.5 units along z.
			Assert.Equal(4.5f, bot.transform.position.z, 1);
			// One second of Horizontal input turns the bot to 135 degrees; Fire2 then moves the
			// arm layer to Aim.
			Run.Input("axis Vertical 0", "axis Horizontal 1", "wait 1", "axis Horizontal 0", "button Fire2", "wait 0.1");
			Assert.Equal(135, bot.transform.eulerAngles.y, 1);
			Assert.True(In(anim, 1, "RightArm.Aim"));
			Run.Output();
			Run.Input("button Fire1", "button Fire2", "key z", "wait 0.1", "button Jump", "wait 0.1");
			Assert.True(In(anim, 1, "RightArm.Holster") && In(anim, 0, "Base Layer.Idle"));
			Assert.True(In(anim, 2, "Layer2.Idle"));
			Run.Input("key x", "wait 0.1", "button Fire2", "button Fire1", "key x", "wait 0.1"); // dead: draws, but neither shoots nor dies again
			// The whole filtered log since the last Run.Output() holds a single Die and no second
			// Shoot Gun, which bears out the comment above.
			Assert.Equal(new[] { "Shoot Gun", "Holster Gun", "Reset Gun", "Hit", "Die", "Draw Gun" }, Log().Where(l => l != ""));

			Run.Scene("Empty");
			GameObject strafer = Scenes.Obj("Strafer");
			anim = Model(strafer, "0:Base Layer.Idle", "0:Base Layer.Strafe:Strafe", "1:Layer2.Idle", "2:RightArm.Holster", "2:RightArm.Aim:DrawGun");
			strafer.Add<EnemyStrafeScript>();
			// Still holstered at 3.9 seconds, just before the 4-second draw.
			Run.Input("wait 3.9");
			Assert.True(In(anim, 2, "RightArm.Holster"));
			Run.Input("wait 3.1"); // draws at 4 s, strafes left from 5 s, right from 7 s, stops at 9 s
			Assert.True(In(anim, 2, "RightArm.Aim"));
			Assert.True(strafer.transform.position.x < -2.5f);
			Run.Input("wait 3");
			// Strafing left for two seconds and right for two seconds brings it back to x 0, where
			// it returns to Idle.
			Assert.Equal(0, strafer.transform.position.x, 1);
			Assert.True(In(anim, 0, "Base Layer.Idle"));
		}

		[Fact]
		public void FireShootsAndThrowsOnlyOnceAllowedTheThirdTargetReleasesAPowerCellForThePlayerAndADoorAheadIsChecked()
		{
			Run.Scene("Empty");
			// Both statics are reset so that earlier runs cannot leave the thrower armed or the
			// win already taken.
			CoconutThrower.canThrow = false;
			CoconutWin.haveWon = false;
			GameObject bullet = Scenes.Prefab("Bullet");
			Scenes.Obj("Gun").Add<Shooter>(s => s.bullet = bullet.Add<Rigidbody>());
			Noted player = Solid("Player", "Player", 0, 0, 0, 1, 2);
			player.gameObject.Add<PlayerCollisions>();
			GameObject coconut = Scenes.Prefab("Coconut");
			coconut.Add<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
			At("Launcher", 0, 0.5f, 0, player.gameObject).Add<CoconutThrower>(t => { t.throwSound = Scenes.Clip("Throw"); t.coconutPrefab = coconut.Add<Rigidbody>(); });
			Noted door = Solid("Door", "playerDoor", 0, 0, 5);
			Run.Input("button Fire1", "wait 0.1"); // the thrower's canThrow is not set yet
			// The clone's Rigidbody is checked directly; 50 along z is the bullet's launch speed.
			Assert.Equal(50, Commands.Find("Bullet(Clone)").GetComponent<Rigidbody>().velocity.z, 1);
			Assert.Null(Commands.Find("coconut"));
			Assert.Empty(door.got);
			CoconutThrower.canThrow = true;
			// At z 2.5 the player is nearer the door at z 5, and the next Fire1 both throws and
			// sends DoorCheck to the door.
			player.transform.position = new Vector3(0, 0, 2.5f);
			Run.Input("button Fire1");
			Assert.Equal(30, Commands.Find("coconut").GetComponent<Rigidbody>().velocity.z, 1);
			Assert.Contains("Launcher played Throw", Commands.Screen());
			Assert.Contains("DoorCheck", door.got);
			GameObject cell = Scenes.Prefab("PowerCell");
			cell.Add<BoxCollider>().isTrigger = true;
			cell.Add<PowerCell>();
			GameObject stand = At("Stand", 10, 0, 0);
			stand.Add<CoconutWin>(w => { w.winSound = Scenes.Clip("Win"); w.cellPrefab = cell; });
			At("powerCell", 0, 1, 0, stand);
			// Two targets are not enough; the stand's powerCell child is still there a tenth of a
			// second later.
			CoconutWin.targets = 2;
			Run.Input("wait 0.1");
			Assert.NotNull(Commands.Find("powerCell"));
			CoconutWin.targets = 3;
			Run.Input("wait 0.5");
			Assert.Null(Commands.Find("powerCell"));
			Transform released = Commands.Find("PowerCell(Clone)").transform;
			// The released cell sits at (9, 1, 0), not at the child's world position of (10, 1,
			// 0), and the target count goes back to 0.
			Assert.Equal(new Vector3(9, 1, 0), released.position);
			Assert.Equal(0, CoconutWin.targets);
			float spun = released.eulerAngles.y;
			Run.Input("wait 0.3");
			// 30 degrees in 0.3 seconds is a spin of 100 degrees per second.
			Assert.Equal(spun + 30, released.eulerAngles.y, 1);
			player.transform.position = new Vector3(9, 0.5f, 0);
			Run.Input("wait 0.1");
			// Moving the player onto the cell's trigger delivers CellPickup and removes the cell.
			Assert.Equal(new[] { "CellPickup" }, player.got);
			Assert.Null(Commands.Find("PowerCell(Clone)"));
		}

		[Fact]
		public void WinGameReloaderSensorDisplayFaderRotationAndGpuPreloadDoWhatTheirCodeSays()
		{
			Run.Scene("Empty");
			Camera camera = Scenes.Obj("PreloadCamera").Add<Camera>();
			// The preloader is inactive while its fields are set, so activeCamera is already
			// assigned when activation runs; activation gives the camera a target texture.
			GameObject preloader = Scenes.Obj("Preloader").Inactive();
			preloader.Add<AssetGPULoader>(l => l.activeCamera = camera);
			preloader.SetActive(true);
			Assert.NotNull(camera.targetTexture);
			preloader.GetComponent<AssetGPULoader>().PreLoadObject(At("Barrel", 2, 0, 5));
			// PreLoadObject puts the camera 0.5 above the barrel, looking straight down, and then
			// releases the texture.
			Assert.Equal(new Vector3(2, 0.5f, 5), camera.transform.position);
			Assert.Equal(-1, camera.transform.forward.y, 3);
			Assert.Null(camera.targetTexture);
			GUIText sensors = Scenes.Obj("Sensors").Add<GUIText>();
			sensors.gameObject.Add<SensorInputDisplay>().SendMessage("ShowSensorInfo", "pitch 12");
			Assert.Equal("pitch 12", sensors.text);
			// At 45 degrees per second, one second gives 45 about z.
			Transform wheel = Scenes.Obj("Wheel").Add<ObjectRotation>(r => r.zRotationRate = 45).transform;
			GUITexture fader = Scenes.Prefab("Fader").Add<GUITexture>();
			fader.gameObject.Add<Fader>(f => f.loadGUI = Scenes.Prefab("Loading").Add<GUITexture>());
			WinGame win = Scenes.Obj("Win").Add<WinGame>(w => { w.winSequence = Scenes.Prefab("WinSequence"); w.fader = fader; w.winClip = Scenes.Clip("WinTune"); });
			win.StartCoroutine("GameOver");
			// GameOver instantiates the win sequence at once, before any time passes.
			Assert.NotNull(Commands.Find("WinSequence(Clone)"));
			Run.Input("wait 1");
			Assert.Equal(45, wheel.eulerAngles.z, 1);
			Run.Input("wait 6.9");
			// The fader clone is still absent at 7.9 seconds and appears by 8.1.
			Assert.Null(Commands.Find("Fader(Clone)"));
			Run.Input("wait 0.2");
			GameObject faded = Commands.Find("Fader(Clone)");
			// The inset is centred on the texture's position, each offset being minus half its
			// size: -640 of 1280 and -360 of 720.
			Assert.Equal(new Rect(-640, -360, 1280, 720), faded.GetComponent<GUITexture>().pixelInset);
			faded.SendMessage("LoadAnim");
			Assert.NotNull(Commands.Find("Loading(Clone)"));
			// Reload loads the level named Menu after one short wait.
			Scenes.Obj("Reloader").Add<Reloader>().SendMessage("Reload");
			Run.Input("wait 0.1");
			Assert.Equal("Menu", Application.loadedLevelName);
		}
	}
}
