// The two-player level as the scene file built it: the player faces an opponent's avatar, one for each role, driven by the messages the Java side relays.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static void MultiplayerLevel()
		{
			LevelRig rig = Level();
			EnemyKit kit = Enemies(rig);
			GUIController g = rig.guiController;
			g.isMultiplayer = true;
			rig.camera.GetComponent<PlayerFire>().isMultiplayer = true;
			rig.gui.GetComponent<CardController>().isMultiplayer = true;
			rig.camera.Add<PlayerHealth>(h =>
			{
				h.isMultiplayer = true;
				h.gameOverText = Obj("GameOverText", rig.gui).Add<GUIText>(t => t.text = "Game Over");
				h.winText = Obj("WinText", rig.gui).Add<GUIText>(t => t.text = "You Win!");
				h.screenFader = Prefab("ScreenFader").Add<GUITexture>();
			});
			g.multiplayerPlayer = rig.camera;
			g.loopMultiplayerMessages = System.Environment.GetEnvironmentVariable("GAME_LOOP_MULTIPLAYER") == "1";
			// The duel's rail: one leg from the initiator's start to the receiver's; neither role walks it, each dodges across it where it stands.
			rig.body.GetComponent<PlayerMovement>().disableAutoMovement = true;
			g.showFollowArrowHintTime = g.showTargetObjectHintTime = -1;
			PlayerMovementTarget duel = rig.parts[0][0];
			duel.nextTarget = null;
			duel.isStrafeEnabled = true;
			duel.maxStrafeLeft = duel.maxStrafeRight = 2;
			g.receiverFPSStartPos = Obj("ReceiverStart").transform;
			g.receiverFPSStartPos.position = duel.transform.position = new Vector3(0, 0, 24);
			// The duel's inventory holds dead cards to throw.
			g.inventoryController.inventoryItems[2].itemCount = 3;
			GameObject opponent = EnemyPrefab("EnemyOpponent", kit, rig);
			opponent.Add<EnemyController>(c => { c.alwaysEnemy = true; c.cardObject = rig.gui.GetComponent<CardController>().cardObject; c.cardTextPrefab = rig.gui.GetComponent<CardController>().cardTextPrefab; });
			GameObject rotationPoint = Prefab("TargetRotationPoint");
			Obj("MultiplayerTarget", rotationPoint).transform.localPosition = new Vector3(0, 1, 12);
			// Each role sees its opponent where the other role starts.
			g.initiatorEnemy = Opponent("InitiatorBase", g.receiverFPSStartPos.position, 180, opponent, rotationPoint, rig);
			g.receiverEnemy = Opponent("ReceiverBase", rig.body.transform.position, 0, opponent, rotationPoint, rig);
		}

		// One role's opponent: a multiplayer base whose move target follows the other player's position.
		private static GameObject Opponent(string name, Vector3 position, float facing, GameObject opponent, GameObject rotationPoint, LevelRig rig)
		{
			EnemyMultiplayerBase at = Base<EnemyMultiplayerBase>(name, position, facing, opponent, rig);
			at.enemyType = EnemyController.EnemyType.multiplayer;
			at.multiplayerTargetRotationPointPrefab = rotationPoint.transform;
			at.drawGunOnActivate = true;
			at.cardTarget = rig.camera.transform;
			at.activateTargetDistance = 30;
			at.deactivateTargetDistance = 40;
			string[] fields = { "leftTarget", "moveTarget", "rightTarget", "aimTarget" };
			for (int i = 0; i < 4; i++)
			{
				Transform target = Obj(name + fields[i], at.gameObject).transform;
				target.localPosition = new Vector3(i < 3 ? (i - 1) * 4 : 0, i < 3 ? 0 : 1, 0);
				typeof(EnemyMultiplayerBase).GetField(fields[i]).SetValue(at, target);
			}
			return at.gameObject;
		}
	}
}
