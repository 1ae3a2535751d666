// Stand-in for the Java sensor plugin com.midenor.sensors.NativeSensors: tuning from Settings, readings from the host-set Azimuth/Pitch/Roll.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace AndroidStandIn
{
    public class NativeSensors
    {
        /// <summary>Current reading in degrees, set by the host's `orient AZIMUTH PITCH ROLL`.</summary>
        public static float Azimuth, Pitch, Roll;

        /// <summary>Tuning answers keyed by getter name (dampen values are divisors: each frame covers 1/dampen of the gap; the orientation adjust turns the camera from the sensor's -180 offset to face forward).</summary>
        public static readonly Dictionary<string, object> Settings = new Dictionary<string, object>
        {
            { "getPitchDampen", 3f },
            { "getMinPitchChange", 0.5f },
            { "getRollDampen", 3f },
            { "getMinRollChange", 0.5f },
            { "getRollMultiplier", 1f },
            { "getOrientationDampen", 3f },
            { "getMinOrientationChange", 2f },
            { "getMaxOrientationChange", 10f },
            { "getOrientationHistorySize", 5 },
            { "getOrientationAdjust", 180f },
        };

        static readonly NativeSensors one = new NativeSensors();

        public static NativeSensors instance() => one;

        /// <summary>{orientation (azimuth), pitch, roll}, degrees.</summary>
        public float[] getSensorData() => new[] { Azimuth, Pitch, Roll };

        static T Get<T>([CallerMemberName] string name = "") => (T)Convert.ChangeType(Settings[name], typeof(T), CultureInfo.InvariantCulture);

        public float getPitchDampen() => Get<float>();
        public float getMinPitchChange() => Get<float>();
        public float getRollDampen() => Get<float>();
        public float getMinRollChange() => Get<float>();
        public float getRollMultiplier() => Get<float>();
        public float getOrientationDampen() => Get<float>();
        public float getMinOrientationChange() => Get<float>();
        public float getMaxOrientationChange() => Get<float>();
        public int getOrientationHistorySize() => Get<int>();
        public float getOrientationAdjust() => Get<float>();
    }
}
