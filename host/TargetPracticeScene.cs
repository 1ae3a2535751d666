// The "TargetPractice" scene as the scene file built it: the level rig on a short rail down a range of tin cans on a fence, target boards on a wall that keep their bullet holes, and a bottle that drops and respawns.
using UnityEngine;

namespace Host
{
	// Stand-in for PhysX's resting contact, which the engine stand-in lacks: a body placed without gravity, as if it rested on its support, falls once a force sends it up.
	public class Resting : MonoBehaviour
	{
		private void FixedUpdate() { rigidbody.useGravity |= rigidbody.velocity.y > 0; }
	}

	public static partial class Scenes
	{
		public static void TargetPractice()
		{
			LevelRig rig = Level();
			GUIController g = rig.guiController;
			g.part1Name = "Tin Cans";
			g.part2Name = "Quick Shots";
			g.part3Name = "Sharpshooter";
			g.showFollowArrowHintTime = -1;
			g.showTargetObjectHintTime = -1;
			g.showTargetPracticeHintTime = 4.5f;
			rig.gui.transform.Find("HINT_TARGET_PRACTICE").GetComponent<HintDialog>().hintText = "Quick hits in a row pay more";
			rig.gui.transform.Find("HINT_TIN_CAN").GetComponent<HintDialog>().hintText = "Keep the cans in the air";
			rig.body.GetComponent<PlayerMovement>().showTinCanHint = true;
			RewardScreen reward = g.rewardScreenObject.GetComponent<RewardScreen>();
			reward.levelId = "TargetPractice";
			reward.part1TwoStarScore = reward.part2TwoStarScore = reward.part3TwoStarScore = 1000;
			reward.part1ThreeStarScore = reward.part2ThreeStarScore = reward.part3ThreeStarScore = 2000;

			// The rail: each part waits at two posts down the line; its last post leads on to the next part's first, which ends the part.
			for (int part = 0; part < 3; part++)
			{
				PlayerMovementTarget[] posts = rig.parts[part];
				for (int i = 0; i < 3; i++)
				{
					posts[i].transform.position = new Vector3(0, -1, 1 + 4 * part + 2 * i);
					posts[i].startDelay = i == 0 ? 0 : 12;
					posts[i].hintDialogToShow = "";
				}
				if (part < 2) posts[2].nextTarget = rig.parts[part + 1][0];
				if (part > 0) posts[0].showLevelEnd = true;
			}
			g.part2Position = new Vector3(0, 0, 4);
			g.part3Position = new Vector3(0, 0, 8);

			GameObject pointsText = Prefab("PointsText");
			pointsText.Add<MeshRenderer>();
			pointsText.Add<TextMesh>();
			pointsText.Add<PointsText>();

			// Tin cans on a fence to the right: a hit launches a can; hits while it flies pay more, until it lands and respawns.
			Obj("Fence").Add<BoxCollider>(b => b.size = new Vector3(4, 0.1f, 0.4f)).transform.position = new Vector3(4, 0.6f, 20);
			for (int i = 0; i < 3; i++)
			{
				GameObject can = Obj("TinCan" + (i + 1), null, "Target");
				can.transform.position = new Vector3(3 + i, 0.85f, 20);
				can.Add<BoxCollider>().size = new Vector3(0.3f, 0.4f, 0.3f);
				can.Add<Rigidbody>().useGravity = false;
				can.Add<Resting>();
				Obj("CanModel", can).Add<MeshRenderer>();
				can.Add<TinCan>(t => { t.hitSound = Clip("CanHit"); t.collisionSound = Clip("CanClank"); });
				can.Add<TargetObject>(t => { t.targetType = "TinCan"; t.multiHitReward = new[] { 50, 100, 150, 200 }; t.pointsTextPrefab = pointsText.transform; });
			}

			// Target boards on a wall to the left: hits of either board in a row pay more, quick ones double and slow ones half; each hit leaves a hole.
			GameObject hole = Prefab("BulletHole");
			hole.Add<MeshRenderer>();
			GameObject splinters = Prefab("BulletHitEffect");
			splinters.Add<ParticleEmitter>();
			splinters.Add<TidyObject>();
			GameObject wall = Obj("Wall");
			wall.transform.position = new Vector3(-5, 1, 20);
			for (int i = 0; i < 2; i++)
			{
				GameObject board = Obj("Board" + (i + 1), wall, "Target");
				board.transform.localPosition = new Vector3(2 - 2 * i, 0, -0.1f);
				board.Add<BoxCollider>().size = new Vector3(1, 1, 0.1f);
				board.Add<TargetObject>(t => { t.targetType = "Board"; t.multiHitReward = new[] { 100, 200, 300 }; t.resetRewardCount = 5; t.resetTime = 3; t.useTimeModifiers = true; t.pointsTextPrefab = pointsText.transform; });
				board.Add<BulletHoles>(b => { b.bulletHolePrefabs = new[] { hole }; b.hitEffect = splinters; });
			}

			// A bottle drops down the middle of the range; where it lands it breaks, and a new one flashes in at the top.
			GameObject bottle = Obj("Bottle", null, "Target");
			bottle.transform.position = new Vector3(0, 6, 25);
			bottle.Add<BoxCollider>().size = new Vector3(0.3f, 0.6f, 0.3f);
			bottle.Add<Rigidbody>();
			Obj("BottleModel", bottle).Add<MeshRenderer>();
			bottle.Add<SpawnObject>().destroyOnGroundHit = true;
			bottle.Add<TargetObject>(t => { t.reward = 250; t.pointsTextPrefab = pointsText.transform; });
		}
	}
}
