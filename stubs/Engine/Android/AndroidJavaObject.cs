// Stand-in for Unity 4's AndroidJavaObject/AndroidJavaClass JNI bridge: Java classes map to .NET stand-ins in namespace AndroidStandIn, reached by reflection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // Java class name -> .NET stand-in type.
        static readonly Dictionary<string, Type> Classes = new Dictionary<string, Type>
        {
            { "com.unity3d.player.UnityPlayer", typeof(AndroidStandIn.UnityPlayer) },
            { "com.midenor.device.Vibrate", typeof(AndroidStandIn.Vibrate) },
            { "com.midenor.sensors.NativeSensors", typeof(AndroidStandIn.NativeSensors) },
        };

        readonly Type type;       // null when the Java class is unknown
        readonly object instance; // null for a class

        internal AndroidJavaObject(Type type, object instance)
        {
            this.type = type;
            this.instance = instance;
        }

        internal static Type FindClass(string className)
        {
            if (className != null && Classes.TryGetValue(className, out Type t)) return t;
            // In this stub an unknown class is only printed, and every call on the object then
            // fails the same way, while Unity throws AndroidJavaException here.
            Error("java.lang.ClassNotFoundException: " + className);
            return null;
        }

        public void Call(string methodName, params object[] args) => Invoke(methodName, args, false, typeof(void));
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => (ReturnType)Invoke(methodName, args, false, typeof(ReturnType));
        public void CallStatic(string methodName, params object[] args) => Invoke(methodName, args, true, typeof(void));
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => (ReturnType)Invoke(methodName, args, true, typeof(ReturnType));

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
            MemberInfo m = type?.GetField(fieldName, flags) ?? (MemberInfo)type?.GetProperty(fieldName, flags);
            if (m == null)
            {
                Error("java.lang.NoSuchFieldError: " + fieldName + " in " + (type?.Name ?? "unknown class"));
                return default;
            }
            object v = m is FieldInfo f ? f.GetValue(null) : ((PropertyInfo)m).GetValue(null);
            return (FieldType)ToReturn(v, typeof(FieldType));
        }

        /// <summary>
        /// Empty in this stub; Unity's Dispose releases the Java reference the object holds.
        /// </summary>
        public void Dispose() { }

        object Invoke(string name, object[] args, bool isStatic, Type ret)
        {
            args ??= Array.Empty<object>();
            var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            MethodInfo best = null;
            object[] bestArgs = null;
            int bestScore = -1;
            if (type != null && (isStatic || instance != null))
            {
                // Picks, among public methods with this name and argument count, the one where
                // most arguments have exactly the parameter's type; Unity instead matches a Java
                // signature built from the argument types.
                foreach (MethodInfo m in type.GetMethods(flags).Where(m => m.Name == name))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != args.Length) continue;
                    var conv = new object[args.Length];
                    int score = 0;
                    bool ok = true;
                    for (int i = 0; i < ps.Length && ok; i++)
                    {
                        ok = TryConvert(args[i], ps[i].ParameterType, out conv[i]);
                        if (args[i] != null && args[i].GetType() == ps[i].ParameterType) score++;
                    }
                    if (ok && score > bestScore) { best = m; bestArgs = conv; bestScore = score; }
                }
            }
            if (best == null)
            {
                Error("java.lang.NoSuchMethodError: " + name + " (" + args.Length + " args) in " + (type?.Name ?? "unknown class"));
                // A missing method is printed and gives null or the type's default here, where
                // Unity throws.
                return ret.IsValueType && ret != typeof(void) ? Activator.CreateInstance(ret) : null;
            }
            object result = best.Invoke(isStatic ? null : instance, bestArgs);
            return ret == typeof(void) ? null : ToReturn(result, ret);
        }

        static bool TryConvert(object arg, Type to, out object result)
        {
            result = arg;
            if (arg == null) return !to.IsValueType;
            if (to.IsInstanceOfType(arg)) return true;
            if (arg is AndroidJavaObject jo && jo.instance != null && to.IsInstanceOfType(jo.instance)) { result = jo.instance; return true; }
            if (arg is IConvertible && (to.IsPrimitive || to == typeof(string)))
            {
                try { result = Convert.ChangeType(arg, to, CultureInfo.InvariantCulture); return true; }
                catch (Exception) { }
            }
            return false;
        }

        static object ToReturn(object v, Type ret)
        {
            if (v == null) return ret.IsValueType ? Activator.CreateInstance(ret) : null;
            if (ret == typeof(AndroidJavaObject) && v.GetType().Namespace == "AndroidStandIn") return new AndroidJavaObject(v.GetType(), v);
            if (ret.IsInstanceOfType(v)) return v;
            if (TryConvert(v, ret, out object r)) return r;
            Error("java.lang.ClassCastException: " + v.GetType().Name + " cannot be cast to " + ret.Name);
            return ret.IsValueType ? Activator.CreateInstance(ret) : null;
        }

        static void Error(string message) => Console.Out.WriteLine("AndroidJavaException: " + message);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className), null) { }
    }
}
