// Stand-in for the game's Android activity (com.unity3d.player.UnityPlayer.currentActivity): logs each call, answers queries from Settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace AndroidStandIn
{
    /// <summary>com.unity3d.player.UnityPlayer: only its static currentActivity field is used.</summary>
    public static class UnityPlayer
    {
        /// <summary>
        /// In this stub currentActivity is one object made once, not the running Android activity
        /// that Unity reads through Java.
        /// </summary>
        public static readonly UnityPlayerActivity currentActivity = new UnityPlayerActivity();
    }

    public class UnityPlayerActivity
    {
        /// <summary>Answers of the value-returning calls, keyed by method name.</summary>
        public static readonly Dictionary<string, object> Settings = new Dictionary<string, object>
        {
            { "nativeCodeAvailable", true },
            { "isLowPowerDevice", false },
            { "isGyroscopeAvailable", true },
            { "getMemoryClass", 64 },
            { "isLargeTablet", false },
            { "isXLargeScreen", false },
            { "isBeta", false },
            { "ShouldShowLeaderboard", true },
            { "ShouldShowAchievements", true },
            { "getMarket", "google" },
            { "getDefaultTouchSensitivity", 0.5f },
            { "getDisplayWidthInches", 4.5f },
            { "getDisplayHeightInches", 2.5f },
        };

        /// <summary>Writes `activity: name(a, b)` to stdout.</summary>
        internal static void Log(object[] args, [CallerMemberName] string name = "")
        {
            string list = string.Join(", ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)));
            Console.Out.WriteLine("activity: " + name + "(" + list + ")");
        }

        static T Answer<T>([CallerMemberName] string name = "")
        {
            // Every query answers the fixed value in Settings for its method name, whatever the
            // device, and logs the call; a name removed from Settings throws KeyNotFoundException.
            Log([], name);
            return (T)Convert.ChangeType(Settings[name], typeof(T), CultureInfo.InvariantCulture);
        }

        // Queries.
        public bool nativeCodeAvailable() => Answer<bool>();
        public bool isLowPowerDevice() => Answer<bool>();
        public bool isGyroscopeAvailable() => Answer<bool>();
        public int getMemoryClass() => Answer<int>();
        public bool isLargeTablet() => Answer<bool>();
        public bool isXLargeScreen() => Answer<bool>();
        public bool isBeta() => Answer<bool>();
        public bool ShouldShowLeaderboard() => Answer<bool>();
        public bool ShouldShowAchievements() => Answer<bool>();
        public string getMarket() => Answer<string>();
        public float getDefaultTouchSensitivity() => Answer<float>();
        public float getDisplayWidthInches() => Answer<float>();
        public float getDisplayHeightInches() => Answer<float>();

        // Game and menu lifecycle.
        public void showGame() => Log([]);
        public void onMainMenuStart() => Log([]);
        public void onUnityBackPressed() => Log([]);
        public void onStartGame(bool isMultiplayer) => Log([isMultiplayer]);
        public void onExitGame() => Log([]);
        public void onLevelStart() => Log([]);
        public void onLevelEnd() => Log([]);
        public void ShowLoadProgressBar(bool show) => Log([show]);

        // Sensor calibration.
        public void startSensorCalibration() => Log([]);
        public void setPitchSensitivity(float sensitivity) => Log([sensitivity]);
        public void setRollSensitivity(float sensitivity) => Log([sensitivity]);
        public void setOrientationSensitivity(float sensitivity) => Log([sensitivity]);
        public void setOrientationEnabled(bool enabled) => Log([enabled]);

        // Ads, leaderboards, achievements.
        public void showInterstitial() => Log([]);
        public void showBannerAd() => Log([]);
        public void hideBannerAd() => Log([]);
        public void onUpdateHighScore() => Log([]);
        public void UpdateHighScores() => Log([]);
        public void PostToLeaderboard(string leaderboard, int score) => Log([leaderboard, score]);
        public void ShowLeaderboard() => Log([]);
        public void UnlockAchievement(string achievementId) => Log([achievementId]);
        public void ShowAchievements() => Log([]);

        // Analytics.
        public void recordScreenViewAnalytics(string screenName) => Log([screenName]);
        public void recordAnalytics(string category, string action) => Log([category, action]);
        public void recordAnalytics(string category, string action, object labelOrValue) => Log([category, action, labelOrValue]);
        public void recordAnalytics(string category, string action, string label, long value) => Log([category, action, label, value]);
        public void recordOneTimeUserMetric(string action) => Log([action]);

        // Multiplayer sends.
        public void sendEnemyDamageMessage(int damage) => Log([damage]);
        public void sendShotHitMessage(int damage) => Log([damage]);
        public void sendShotMissedMessage() => Log([]);
        public void sendEnemyDiedMessage() => Log([]);
        public void sendThrowCardMessage(string card) => Log([card]);
        public void sendUpdateAimMessage(string aim) => Log([aim]);
        public void sendUpdatePositionMessage(string position) => Log([position]);
    }
}
