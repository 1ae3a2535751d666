// The enemies of a level as the scene files built them: the enemy, gun, points text, bonus orb and arrow prefabs, the object messenger, and the bases on the legs of parts 2 and 3.
using UnityEngine;

namespace Host
{
	// The prefabs a level's enemy bases spawn from.
	public class EnemyKit
	{
		/// <summary>
		/// Enemies fills every field. EnemyPrefab reads pistol, orb, pointsText and downArrow, so
		/// thug and skeleton are built only after those four exist.
		/// </summary>
		public GameObject thug, skeleton, pistol, pointsText, orb, downArrow;
	}

	public static partial class Scenes
	{
		/// <summary>
		/// Builds the level-wide enemy objects and the shared prefabs, then the two enemy prefabs.
		/// The order matters: EnemyPrefab copies the kit's pistol, orb, points text and arrow into
		/// each controller. It also reads the CardController on rig.gui, so the rig must come from
		/// Level, which adds that controller through Inventory.
		/// </summary>
		public static EnemyKit Enemies(LevelRig rig)
		{
			Obj("ObjectMessenger", null, "RMObjectMessengerTag").Add<ObjectMessenger>();
			// The orb target rides the camera, half a metre below it and one metre ahead, so it
			// moves with the player along the rail.
			Obj("HealthOrbTarget", rig.camera).transform.localPosition = new Vector3(0, -0.5f, 1);
			EnemyKit kit = new EnemyKit();
			kit.pistol = Prefab("Pistol");
			kit.pistol.Add<GunInfo>().gunType = GunInfo.GunType.pistol;
			// The enemy pistol gets the same GunSmoke and MuzzleFlash children as the player's gun
			// in Level, tagged here by name, with the emitter built with emit off.
			Obj("GunSmoke", kit.pistol, "GunSmoke").Add<ParticleEmitter>().emit = false;
			Obj("MuzzleFlash", kit.pistol, "MuzzleFlash");
			kit.pointsText = Prefab("PointsText");
			kit.pointsText.Add<MeshRenderer>();
			kit.pointsText.Add<TextMesh>();
			kit.pointsText.Add<PointsText>();
			kit.orb = Prefab("BonusOrb");
			// The orb's model is a child of the orb prefab, so it is copied along with the orb.
			kit.orb.Add<BonusOrb>().orbModelObject = Obj("OrbModel", kit.orb);
			kit.downArrow = Prefab("DownArrow");
			kit.downArrow.Add<MeshRenderer>();
			// Both enemy kinds come from one builder. Only the name differs, and EnemyPrefab reads
			// the name to give the skeleton 2 health instead of 1.
			kit.thug = EnemyPrefab("EnemyThug", kit, rig);
			kit.skeleton = EnemyPrefab("EnemySkeleton", kit, rig);
			return kit;
		}

		// An enemy: the controller on the root; the model walks by root motion, holds the gun and takes the hits.
		public static GameObject EnemyPrefab(string name, EnemyKit kit, LevelRig rig)
		{
			GameObject enemy = Prefab(name);
			enemy.Add<AudioSource>();
			GameObject model = Obj("Model", enemy);
			// Same layer number as the player body in Level.
			model.layer = 2;
			// With root motion, the animation moves the model, so a walk or strafe state changes
			// its position.
			Animator animator = model.Add<Animator>(a => a.applyRootMotion = true);
			// Each row is an animator layer, a full state path and the parameter that drives the
			// state, or null for none. The layer is written as a string so the rows fit one string
			// array, and int.Parse turns it back into a number. Layer 0 holds the whole-body
			// states, 1 the right arm's holster and aim, 2 the left arm's card throw.
			foreach (string[] state in new[]
			{
				new[] { "0", "Base Layer.Idle", null }, new[] { "0", "Base Layer.Locomotion", "Speed" }, new[] { "0", "Base Layer.Strafe", "Strafe" },
				new[] { "0", "Base Layer.ClawsAttack", "MeleeAttack" }, new[] { "0", "Base Layer.Hit", "Hit" }, new[] { "0", "Base Layer.death1", "Die" },
				new[] { "1", "RightArm.Holster", null }, new[] { "1", "RightArm.Aim", "DrawPistol" },
				new[] { "2", "LeftArm.Idle", null }, new[] { "2", "LeftArm.throwcard", "ThrowCard" },
			})
			{
				animator.AddState(int.Parse(state[0]), state[1], state[2]);
			}
			model.Add<Rigidbody>().useGravity = false;
			// The capsule's centre is lifted 1 m so it sits around the body rather than at the
			// feet.
			model.Add<CapsuleCollider>().center = new Vector3(0, 1, 0);
			// Body and head are separate colliders tagged cowboyPart, and each points enemyObject
			// back at the root. A hit on either part can then reach the root's controller. With
			// these sizes the body box spans 0.4 to 1.6 m and the head box 1.65 to 1.95 m, so the
			// two don't overlap.
			GameObject body = Obj("Body", model, "cowboyPart");
			body.transform.localPosition = new Vector3(0, 1, 0);
			body.Add<BoxCollider>().size = new Vector3(0.6f, 1.2f, 0.4f);
			body.Add<EnemyBody>().enemyObject = enemy;
			GameObject head = Obj("Head", model, "cowboyPart");
			head.transform.localPosition = new Vector3(0, 1.8f, 0);
			head.Add<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
			head.Add<EnemyHead>().enemyObject = enemy;
			// The gun holders sit 0.3 m to each side at 1 m. The points text spawns at 2.4 m,
			// above the head.
			Obj("RightGunPos", model, "RightGunPos").transform.localPosition = new Vector3(0.3f, 1, 0);
			Obj("LeftGunPos", model, "LeftGunPos").transform.localPosition = new Vector3(-0.3f, 1, 0);
			Obj("PointsTextPos", model, "PointsText").transform.localPosition = new Vector3(0, 2.4f, 0);
			CharacterAnimationScript script = model.Add<CharacterAnimationScript>();
			// The aim pivot is at shoulder height on the gun side. The aim position is 0.5 m ahead
			// of it. The recoil position is 0.4 m ahead and 0.1 m up, which puts it 0.1 m back and
			// 0.1 m up from the aim position.
			GameObject aimPoint = Obj("RightGunAimPoint", model);
			aimPoint.transform.localPosition = new Vector3(0.3f, 1.4f, 0);
			script.rightGunAimPoint = aimPoint.transform;
			script.rightGunAimPos = Obj("RightGunAimPos", aimPoint).transform;
			script.rightGunAimPos.localPosition = new Vector3(0, 0, 0.5f);
			script.rightGunRecoilPos = Obj("RightGunRecoilPos", aimPoint).transform;
			script.rightGunRecoilPos.localPosition = new Vector3(0, 0.1f, 0.4f);
			script.rightGunIKTarget = Obj("RightGunIKTarget", model).transform;
			script.cardThrowPoint = Obj("CardThrowPoint", model).transform;
			script.cardThrowPoint.localPosition = new Vector3(-0.3f, 1.4f, 0.3f);
			// The controller lives on the root, not on the model. It reaches the model, the kit
			// prefabs and the sounds through these fields. The lambda also captures name for the
			// health choice.
			EnemyController controller = enemy.Add<EnemyController>(c =>
			{
				c.enemyModel = model;
				c.rightGun = kit.pistol;
				c.bonusOrb = kit.orb;
				c.numberOfOrbs = 2;
				c.pointsTextPrefab = kit.pointsText.transform;
				c.downArrowIndicator = kit.downArrow.transform;
				// Card prefabs are shared with the player's cards through the GUI's CardController
				// rather than built again here.
				c.cardObject = rig.gui.GetComponent<CardController>().cardObject;
				c.cardTextPrefab = rig.gui.GetComponent<CardController>().cardTextPrefab;
				c.deathEffect = Prefab("DeathEffect");
				c.deathEffectDelay = 1;
				c.gunshotSound = Clip("EnemyGunshot");
				c.dieSound = Clip("EnemyDie");
				c.activateSound = Clip("EnemyActivate");
				c.meleeAttackSound = Clip("Claws");
				c.playHitSounds = true;
				c.shootInterval = 1.5f;
				c.health = name == "EnemySkeleton" ? 2 : 1;
			});
			// The death effect prefab is made inside the lambda, so TidyObject is added afterwards
			// through the controller's field.
			controller.deathEffect.Add<TidyObject>();
			return enemy;
		}

		// A base of type T at a place, spawning from a prefab, aimed at the player.
		public static T Base<T>(string name, Vector3 position, float facing, GameObject enemy, LevelRig rig) where T : EnemyBase
		{
			// facing is a yaw in degrees. At 180 the base faces down -z, back toward where the
			// rail comes from.
			GameObject at = Obj(name);
			at.transform.position = position;
			at.transform.eulerAngles = new Vector3(0, facing, 0);
			// Defaults for every base: draw at 10 m, spawn at 40 m, aim at the camera. Callers
			// overwrite these afterwards. enemy may be null, as for the walker's cover base.
			return at.Add<T>(b => { b.enemyObject = enemy; b.target = rig.camera.transform; b.drawGunDistance = 10; b.instantiateEnemyDistance = 40; });
		}

		// The story level's enemies: part 2 meets gunmen on its legs, part 3 the coffins and skeletons.
		public static void StoryEnemies(LevelRig rig)
		{
			EnemyKit kit = Enemies(rig);

			// Part 2: a gunman and a bystander down the alley, a walker and a strafer in the yard, a charger at the corner.
			// Each leg's enemies are killed on the target after the one the player waits at.
			PlayerMovementTarget[] part2 = rig.parts[1];
			PlayerMovementTarget alley = Target("Part2Alley", new Vector3(100, -1, 5));
			PlayerMovementTarget yard = Target("Part2Yard", new Vector3(100, -1, 14));
			PlayerMovementTarget lot = Target("Part2Lot", new Vector3(118, -1, 30));
			// These links bypass part 2's street: start goes to alley, then yard, then corner,
			// then lot, then part 3's start. Level's own start-to-street link is replaced.
			part2[0].nextTarget = alley;
			alley.nextTarget = yard;
			yard.nextTarget = part2[2];
			part2[2].nextTarget = lot;
			part2[0].startDelay = 3;
			// Each part's last leg leads on to the next part's start, which ends the part: Continue walks there.
			rig.parts[0][2].nextTarget = part2[0];
			lot.nextTarget = rig.parts[2][0];
			// Part starts show the level end, move at 12 instead of the default 4 from Target, and
			// start the music.
			part2[0].showLevelEnd = rig.parts[2][0].showLevelEnd = true;
			part2[0].movementSpeed = rig.parts[2][0].movementSpeed = 12;
			part2[0].startMusic = rig.parts[2][0].startMusic = true;
			// The gunman spawns at 20 m and wakes and draws at 12 m, instead of drawing at the
			// default 10.
			EnemyBase gunman = Base<EnemyBase>("GunmanBase", new Vector3(100, 0, 13), 180, kit.thug, rig);
			gunman.instantiateEnemyDistance = 20;
			gunman.activateTargetDistance = 12;
			gunman.drawGunDistance = 12;
			yard.enemiesToKill = new[] { gunman.gameObject };
			// The bystander appears in no enemiesToKill list here, so no leg waits for it. It is
			// destroyed when it deactivates.
			EnemyBase bystander = Base<EnemyBase>("BystanderBase", new Vector3(97, 0, 9), 135, kit.thug, rig);
			bystander.enemyType = EnemyController.EnemyType.bystander;
			bystander.destroyOnDeactivate = true;
			// The walker spawns 10 m beyond its stop at (103, 0, 24) and walks there at speed 2,
			// drawing on activation and shooting on the move.
			EnemyMoveToTargetBase walker = Base<EnemyMoveToTargetBase>("WalkerBase", new Vector3(104, 0, 34), 180, kit.thug, rig);
			walker.moveTarget = Obj("WalkerStop").transform;
			walker.moveTarget.position = new Vector3(103, 0, 24);
			walker.moveSpeed = 2;
			walker.stopDistance = 9;
			walker.moveWhileShooting = true;
			walker.drawGunOnActivate = true;
			walker.activateTargetDistance = 30;
			walker.deactivateTargetDistance = 40;
			// The next base stands on the walker's stop point and has no prefab of its own.
			walker.nextEnemyBase = Base<EnemyBase>("WalkerCoverBase", new Vector3(103, 0, 24), 180, null, rig);
			EnemyStrafeBase strafer = Base<EnemyStrafeBase>("StraferBase", new Vector3(96, 0, 24), 180, kit.thug, rig);
			// The base sits at x = 96, between stops at 98 and 94, so the strafer moves 2 m each
			// way. With repeat set, it keeps going back and forth.
			strafer.leftStopPoint = Obj("StraferLeftStop").transform;
			strafer.leftStopPoint.position = new Vector3(98, 0, 24);
			strafer.rightStopPoint = Obj("StraferRightStop").transform;
			strafer.rightStopPoint.position = new Vector3(94, 0, 24);
			strafer.repeat = true;
			strafer.drawGunOnActivate = true;
			strafer.activateTargetDistance = 12;
			// Part 2's corner holds the player until both the walker and the strafer are dead.
			part2[2].enemiesToKill = new[] { walker.gameObject, strafer.gameObject };
			// The charger faces 225 degrees, spawns at 17 m, runs at speed 2 and stops 2 m out. It
			// has a draw distance of 0.
			EnemyChargePlayerBase charger = Base<EnemyChargePlayerBase>("ChargerBase", new Vector3(120, 0, 34), 225, kit.thug, rig);
			charger.instantiateEnemyDistance = 17;
			charger.moveSpeed = 2;
			charger.stopDistance = 2;
			charger.activateTargetDistance = 20;
			charger.deactivateTargetDistance = 30;
			charger.drawGunDistance = 0;
			lot.enemiesToKill = new[] { charger.gameObject };

			// Part 3: a coffin that opens on a skeleton, a wave of gunmen on the hill, a skeleton decoy by the corner.
			PlayerMovementTarget[] part3 = rig.parts[2];
			part3[0].startDelay = 2;
			GameObject coffin = Obj("Coffin");
			coffin.transform.position = new Vector3(203, 0, 12);
			// Clips are given as name and length pairs: shaking 0.4 s, opening and closing 1 s
			// each.
			coffin.Clips("vibrate", 0.4f, "open", 1f, "close", 1f);
			CoffinAnimation ambush = coffin.Add<CoffinAnimation>(c => { c.activateDistance = 12; c.shakeSound = Clip("CoffinShake"); c.openSound = Clip("CoffinOpen"); });
			// The skeleton base stands on the coffin's spot. The coffin turns it on through
			// activateWhenOpened. It throws cards at the camera 1.5 s after it starts.
			EnemyBase skeleton = Base<EnemyBase>("SkeletonBase", new Vector3(203, 0, 12), 225, kit.skeleton, rig);
			skeleton.instantiateEnemyDistance = 0.5f;
			skeleton.activateTargetDistance = 20;
			skeleton.drawGunOnActivate = true;
			skeleton.hasCards = skeleton.throwCard = true;
			skeleton.throwCardDelay = 1.5f;
			skeleton.cardTarget = rig.camera.transform;
			// Its fireballs rise in front of it, beyond the player on the street, so they burst on the player and never on the skeleton.
			skeleton.projectileBase = Launcher("CoffinFireballs", null, new Vector3(197, 3, 8), rig.camera);
			skeleton.projectileTarget = rig.camera;
			ambush.activateWhenOpened = new[] { skeleton.gameObject };
			GameObject wave = Obj("Wave");
			// The first wave enables 3 bases, at most 2 at once. These are spread 4 m apart at x =
			// 200, 204 and 208.
			Randomizer first = wave.Add<Randomizer>(r => { r.numberOfObjectsToEnable = 3; r.maxSimultaneousObjects = 2; });
			first.randomObjects = new GameObject[3];
			for (int i = 0; i < 3; i++) first.randomObjects[i] = WaveBase("WaveBase" + (i + 1), new Vector3(200 + 4 * i, 0, 28), wave, kit, rig);
			GameObject wave2 = Obj("Wave2");
			// The follow-up randomizer holds one base, which starts inactive.
			first.nextRandomizer = wave2.Add<Randomizer>(r => { r.randomObjects = new[] { WaveBase("WaveBase4", new Vector3(204, 0, 30), wave2, kit, rig).Inactive() }; });
			// The wave's parent object is listed whole, covering all the bases under it.
			part3[2].enemiesToKill = new[] { skeleton.gameObject, wave };
			// The decoy is a cowboyPart collider with a SkeletonBody but no enemy root, so it has
			// no controller.
			GameObject decoy = Obj("SkeletonDecoy", null, "cowboyPart");
			decoy.transform.position = new Vector3(206, 1, 17);
			decoy.Add<BoxCollider>().size = new Vector3(0.6f, 2, 0.4f);
			decoy.Add<SkeletonBody>();
		}

		/// <summary>
		/// Wave members are parented under their wave object, wake at 20 m and drop at 30 m.
		/// </summary>
		private static GameObject WaveBase(string name, Vector3 position, GameObject wave, EnemyKit kit, LevelRig rig)
		{
			EnemyBase member = Base<EnemyBase>(name, position, 200, kit.thug, rig);
			member.transform.SetParentLocal(wave.transform);
			member.drawGunOnActivate = true;
			member.activateTargetDistance = 20;
			member.deactivateTargetDistance = 30;
			return member.gameObject;
		}
	}
}
