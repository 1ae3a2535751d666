using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MenuTests
	{
		[Fact]
		public void MenuOpensWithItsServicesTransitionMusicPanelsAndSavedSettings()
		{
			Run.Scene("Menu", "SoundVolume\tfloat\t0.4", "TouchSensitivity\tfloat\t0.7");
			Run.Input("wait 0.2");
			string start = Run.Output();
			foreach (string call in new[] { "onMainMenuStart()", "isLargeTablet()", "isBeta()", "ShouldShowLeaderboard()", "ShouldShowAchievements()", "UpdateHighScores()", "recordScreenViewAnalytics(MainMenu)" })
			{
				Assert.Contains("activity: " + call, start);
			}
			Assert.Contains("Coffin plays open", Commands.Screen());
			Assert.Contains("FaderPanel plays fadeIn", Commands.Screen());
			Assert.DoesNotContain("BackgroundMusic sounds MenuMusic", Commands.Screen());
			Run.Input("wait 0.2");
			Assert.Contains("BackgroundMusic sounds MenuMusic", Commands.Screen());
			Assert.Equal(0.4f, AudioListener.volume, 3);
			Assert.Equal(0.8f * 0.4f, Run.Find<AudioSource>("BackgroundMusic").volume, 3);
			Assert.Equal(0.7f, Run.Find<MenuController>("MenuController").GetTouchSensitivity(), 3);
			Run.Input("wait 2");
			string[] titles = Commands.Screen().Where(s => s.StartsWith("TitleLabel: ")).ToArray();
			Assert.Equal(new[] { "Target Practice", "Single Player", "Multiplayer", "Boss Battle", "Challenges" }, titles.Select(t => t.Substring(12)));
		}
	}
}
