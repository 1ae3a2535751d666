// Stand-in for the Java class com.midenor.device.Vibrate: each vibration is logged as an activity line.
namespace AndroidStandIn
{
    public static class Vibrate
    {
        public static void vibrateHit() => UnityPlayerActivity.Log([]);
        public static void vibrateStrafe() => UnityPlayerActivity.Log([]);
    }
}
