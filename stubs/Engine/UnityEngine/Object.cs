// Stand-in for Unity's Object: names, Destroy, Instantiate (deep copy with reference remapping) and the null rules of a destroyed object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override string ToString() { return name; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float delay)
		{
			if (obj != null) EngineLoop.ScheduleDestroy(obj, delay);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj != null) obj.DestroyNow();
		}

		internal virtual void DestroyNow() { destroyed = true; }

		public static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			return original.Copy();
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : (copy as Component)?.transform;
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return copy;
		}

		internal virtual Object Copy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.name = name + "(Clone)";
			return copy;
		}

		// Copies the serialized fields from one component to another, remapping references.
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral) continue;
					// the engine's own components keep all their state; a script keeps its public fields
					if (!f.IsPublic && t.Assembly != typeof(Object).Assembly) continue;
					// Only public fields of scripts are copied here, so a private field marked
					// SerializeField is skipped, unlike Unity. Arrays and lists are copied only
					// when they hold Objects, and any other list, array or class value is shared
					// between original and copy. Unity gives the copy its own serialized data.
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		internal static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : value;
			}
			if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}
}
