// The boss level as the scene file built it: part 1's rail leads to a boss who walks in, draws and moves between his left and right targets while a launcher throws fireballs, then to an old boss on the next leg.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static void BossLevel()
		{
			LevelRig rig = Level();
			EnemyKit kit = Enemies(rig);
			// One part only, whatever part the story level left saved.
			rig.guiController.levelPartOverride = 1;
			// A boss takes six hits and is an enemy before he draws, so the player waits for his death.
			GameObject boss = EnemyPrefab("EnemyBoss", kit, rig);
			boss.Add<EnemyController>(c => { c.health = 6; c.alwaysEnemy = true; });

			GameObject launcher = Launcher("FireballLauncher", null, new Vector3(-8, 3, 8), rig.camera);

			// The player waits at the start of part 1 for the boss, who throws the fireballs as he comes, then on the yard for the old boss, then leaves by the gate.
			PlayerMovementTarget start = rig.parts[0][0];
			PlayerMovementTarget yard = Target("BossYard", new Vector3(0, -1, 14));
			PlayerMovementTarget gate = Target("BossGate", new Vector3(0, -1, 20));
			start.nextTarget = yard;
			yard.nextTarget = gate;
			EnemyBossBase bossBase = BossBase<EnemyBossBase>("BossBase", new Vector3(0, 0, 16), 8, boss, rig);
			bossBase.objectsToActivate = new[] { launcher };
			yard.enemiesToActivate = yard.enemiesToKill = new[] { bossBase.gameObject };
			EnemyOldBossBase oldBase = BossBase<EnemyOldBossBase>("OldBossBase", new Vector3(0, 0, 30), 6, boss, rig);
			gate.enemiesToActivate = gate.enemiesToKill = new[] { oldBase.gameObject };
		}

		// A fireball launcher. Fireballs (trigger colliders, pushed along their forward) explode on what they touch; their explosions hurt what they touch.
		public static GameObject Launcher(string name, GameObject parent, Vector3 position, GameObject target)
		{
			GameObject explosion = Prefab("Explosion");
			explosion.tag = "explosion";
			explosion.Add<BoxCollider>(c => { c.size = new Vector3(3, 3, 3); c.isTrigger = true; });
			explosion.Add<ExplosionController>().explosionSound = Clip("Explosion");
			GameObject fireball = Prefab("Fireball");
			fireball.tag = "missile";
			fireball.Add<Rigidbody>().useGravity = false;
			fireball.Add<BoxCollider>(c => { c.size = new Vector3(0.5f, 0.5f, 0.5f); c.isTrigger = true; });
			fireball.Add<RelativeForce>().relativeForce = new Vector3(0, 0, 6);
			fireball.Add<Fireball>(f => { f.fireballSound = Clip("Fireball"); f.explosion = explosion; });
			GameObject launcher = Obj(name, parent);
			launcher.transform.localPosition = position;
			launcher.Add<ProjectileController>(p => { p.Projectile = fireball; p.Target = target; });
			return launcher;
		}

		// A boss base facing down the rail, with the target he walks in to and his left and right targets in its own space.
		// He draws once he has walked in, and stays active though the rail wakes him farther off than the default 15 m.
		private static T BossBase<T>(string name, Vector3 position, float side, GameObject boss, LevelRig rig) where T : EnemyBase
		{
			T at = Base<T>(name, position, 180, boss, rig);
			at.drawGunDistance = 0;
			at.deactivateTargetDistance = 40;
			string[] fields = { "leftTarget", "moveTarget", "rightTarget" };
			for (int i = 0; i < 3; i++)
			{
				Transform target = Obj(name + fields[i], at.gameObject).transform;
				target.localPosition = new Vector3((i - 1) * side, 0, 8);
				typeof(T).GetField(fields[i]).SetValue(at, target);
			}
			typeof(T).GetField("moveForwardSpeed").SetValue(at, 1f);
			return at;
		}
	}

	// Stand-in for Unity's ConstantForce with a relative force, which pushed the fireball prefab: each physics step its Rigidbody is pushed along the object's own axes.
	public class RelativeForce : MonoBehaviour
	{
		public Vector3 relativeForce;

		private void FixedUpdate() { GetComponent<Rigidbody>().AddForce(transform.TransformDirection(relativeForce)); }
	}
}
