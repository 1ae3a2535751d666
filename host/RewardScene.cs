// The reward screen a level shows when a part is complete: the counted score, the high score, the stars, a bystander who poses, fireworks and its buttons; and the end-of-beta dialog after the last part.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static void RewardScreen(LevelRig rig)
		{
			GameObject screen = Obj("RewardScreen", rig.gui);
			GameObject root = Obj("RewardScreenRoot", screen);
			RewardScreen reward = screen.Add<RewardScreen>(r => { r.rewardScreenRoot = root; r.levelId = "DDDLevel3"; r.scoreCountSound = Clip("ScoreCount"); });
			reward.rewardTextObject = Label("RewardText", root, "$0").gameObject;
			reward.rewardTextObject.Add<LabelText>();
			reward.highScoreTextObject = Label("HighScoreText", root).gameObject;
			reward.highScoreTextObject.Add<LabelText>();

			// Three stars fly in, each with its dust burst.
			GameObject stars = reward.starsObject = Obj("Stars", root);
			string[] flights = { "StarFlyInFromRight", "StarFlyIn", "StarFlyInFromLeft" };
			GameObject[] star = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				star[i] = Obj("Star" + (i + 1), stars);
				star[i].Clips(flights[i], 1f);
				Obj("Dust_Impact", star[i]).Add<ParticleEmitter>().emit = false;
			}
			stars.Add<Stars>(s => { s.stars = star; s.starSound = Clip("Star"); });
			GameObject fireworks = reward.fireworksObject = Obj("Fireworks", root);
			GameObject[] bursts = { Obj("Firework1", fireworks), Obj("Firework2", fireworks) };
			foreach (GameObject burst in bursts) burst.Add<ParticleEmitter>().emit = false;
			fireworks.Add<Fireworks>(f => { f.fireworksObjects = bursts; f.fireworksSound = Clip("Fireworks"); });

			// The bystander: a model whose idle pose the screen picks by the stars.
			GameObject bystander = reward.bystanderObject = Obj("Bystander", root);
			GameObject model = Obj("BystanderModel", bystander);
			Animator animator = model.Add<Animator>();
			foreach (string pose in new[] { "Idle", "LeaningIdle", "SadIdle", "ClapIdle", "VictoryIdle" }) animator.AddState(0, "Base Layer." + pose, pose == "Idle" ? null : pose);
			Obj("RightGunPos", model, "RightGunPos");
			Obj("LeftGunPos", model, "LeftGunPos");
			model.Add<CharacterAnimationScript>();
			bystander.Add<EnemyController>(c => { c.enemyModel = model; c.autoInitialize = true; c.idleType = EnemyController.IdleType.leaning; });

			SensorButton("ContinueButton", root, screen);
			SensorButton("RestartButton", root, screen);
			SensorButton("MenuButton", root, screen);
			root.Inactive();

			GameObject beta = Obj("EndOfBetaDialog", rig.gui);
			GameObject betaRoot = Obj("EndOfBetaRoot", beta);
			Label("EndOfBetaText", betaRoot, "Thanks for playing the beta!");
			Obj("EndOfBetaMenuButton", betaRoot).Add<ReturnToMenuButton>();
			reward.endOfBetaDialogObject = beta;
			beta.Add<EndOfBetaDialog>().endOfBetaDialogRoot = betaRoot.Inactive();
			rig.guiController.rewardScreenObject = screen;
		}
	}
}
