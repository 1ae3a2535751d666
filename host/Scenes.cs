// The scene registry and the helpers the scene setups build with: objects, components, prefabs, blank art and NGUI's inspector-wired click delegates.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static void Register()
		{
			EngineLoop.RegisterScene("Menu", Menu);
			EngineLoop.RegisterScene("MultiplayerLevel2", MultiplayerLevel);
			EngineLoop.RegisterScene("BossLevel2", () => BossLevel());
			EngineLoop.RegisterScene("TargetPractice", () => TargetPractice());
			EngineLoop.RegisterScene("DDDLevel3", () =>
			{
				LevelRig rig = Level();
				StoryEnemies(rig);
				StoryTargets(rig);
			});
		}

		public static GameObject Obj(string name, GameObject parent = null, string tag = null)
		{
			GameObject go = new GameObject();
			go.name = name;
			if (tag != null) go.tag = tag;
			if (parent != null) go.transform.SetParentLocal(parent.transform);
			return go;
		}

		// An object kept out of the scene, copied into it by Instantiate.
		public static GameObject Prefab(string name)
		{
			GameObject go = Obj(name);
			go.prefab = true;
			return go;
		}

		public static T Add<T>(this GameObject go, Action<T> set = null) where T : Component
		{
			T c = go.GetComponent<T>();
			if (c == null)
			{
				c = go.AddComponent<T>();
				Serialized(c);
			}
			if (set != null) set(c);
			return c;
		}

		// As a scene file gives them: a script's public strings, arrays and lists are empty, never null.
		private static void Serialized(object script)
		{
			if (script.GetType().Assembly == typeof(GameObject).Assembly) return;
			foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.GetValue(script) != null || f.IsInitOnly) continue;
				if (f.FieldType == typeof(string)) f.SetValue(script, "");
				else if (f.FieldType.IsArray) f.SetValue(script, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(script, Activator.CreateInstance(f.FieldType));
			}
		}

		public static GameObject Inactive(this GameObject go)
		{
			go.SetActive(false);
			return go;
		}

		// Blank art and sound: named placeholders.
		public static Texture2D Tex(string name) { return new Texture2D { name = name }; }
		public static AudioClip Clip(string name) { return new AudioClip { name = name }; }

		public static Animation Clips(this GameObject go, params object[] nameAndLength)
		{
			Animation anim = go.Add<Animation>();
			for (int i = 0; i < nameAndLength.Length; i += 2) anim.AddClip((string)nameAndLength[i], Convert.ToSingle(nameAndLength[i + 1]));
			return anim;
		}

		public static UILabel Label(string name, GameObject parent, string text = "")
		{
			return Obj(name, parent).Add<UILabel>(l => l.text = text);
		}

		// A button whose click runs a method of a script, as NGUI's UIButton wired in the inspector.
		public static GameObject Button(string name, GameObject parent, MonoBehaviour target, string method)
		{
			GameObject button = Obj(name, parent);
			button.Add<OnClickWire>(w => { w.target = target; w.method = method; });
			return button;
		}

		// A button with the game's ButtonClickSensor, forwarding its click to the receiver.
		public static GameObject SensorButton(string name, GameObject parent, GameObject receiver)
		{
			GameObject button = Obj(name, parent);
			button.Add<ButtonClickSensor>(b => b.clickReceiver = receiver);
			return button;
		}

		public static void OnChange(UIProgressBar slider, MonoBehaviour target, string method) { slider.onChange.Add(new EventDelegate(() => EngineLoop.Call(target, method, null, false))); }
		public static void OnChange(UIToggle toggle, MonoBehaviour target, string method) { toggle.onChange.Add(new EventDelegate(() => EngineLoop.Call(target, method, null, false))); }
	}

	// Stand-in for NGUI's UIButton onClick list as the inspector wired it: the click runs the target's method.
	public class OnClickWire : MonoBehaviour
	{
		public MonoBehaviour target;
		public string method;

		private void OnClick() { EngineLoop.Call(target, method, null, false); }
	}
}
