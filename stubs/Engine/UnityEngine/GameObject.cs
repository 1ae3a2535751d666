// Stand-in for Unity's GameObject: name, tag, layer, active state, components, messages and tags lookup.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool prefab;
		private Transform trans;

		/// <summary>
		/// Any string is taken here, while Unity throws when a tag not defined in its tag manager
		/// is assigned.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject()
		{
			name = "New Game Object";
			trans = (Transform)Attach(new Transform());
			EngineLoop.objects.Add(this);
		}

		public Transform transform { get { return trans; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return !destroyed && active && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); } }
		internal bool IsPrefab { get { return trans.root.gameObject.prefab; } }
		internal bool InScene { get { return !destroyed && !IsPrefab; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SetActive(bool value)
		{
			// Activation sends no OnEnable or OnDisable, which Unity sends to enabled behaviours
			// as their object turns on or off.
			bool before = activeInHierarchy;
			active = value;
			bool after = activeInHierarchy;
			if (!before && after && InScene && !EngineLoop.loading) EngineLoop.Awaken(this);
			if (before && !after)
			{
				EngineLoop.StopCoroutines(this);
				StopAnimations(this);
			}
		}

		// A legacy Animation stops its clips when its object goes inactive.
		private static void StopAnimations(GameObject go)
		{
			foreach (Animation a in go.components.OfType<Animation>()) a.Stop();
			foreach (Transform child in go.transform.children) StopAnimations(child.gameObject);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req.type != null && GetComponent(req.type) == null) AddComponent(req.type);
			}
			Component c = Attach((Component)Activator.CreateInstance(type));
			if (activeInHierarchy && InScene && !EngineLoop.loading) EngineLoop.AwakeComponent(c);
			return c;
		}

		internal Component Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
			return c;
		}

		internal Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		private static void Collect<T>(GameObject go, List<T> found) where T : Component
		{
			if (!go.activeInHierarchy) return;
			found.AddRange(go.components.OfType<T>().Where(c => !c.destroyed));
			foreach (Transform child in go.transform.children.ToList()) Collect(child.gameObject, found);
		}

		public void SendMessage(string methodName) { EngineLoop.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { EngineLoop.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { EngineLoop.Send(this, methodName, value, true, options); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null here, while Unity throws a UnityException.
			return EngineLoop.objects.FirstOrDefault(o => o.InScene && o.tag == tag && o.activeInHierarchy);
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			EngineLoop.StopCoroutines(this);
			foreach (Transform child in trans.children.ToList()) child.gameObject.DestroyNow();
			// Destroyed components get no OnDisable or OnDestroy, which Unity sends when a
			// GameObject is destroyed.
			foreach (Component c in components) c.destroyed = true;
			destroyed = true;
			if (trans.parent != null) trans.parent.children.Remove(trans);
			EngineLoop.objects.Remove(this);
		}

		internal override Object Copy()
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyHierarchy(map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				if (pair.Key is Component) ((Component)pair.Value).OnCopied(map);
			}
			copy.name = name + "(Clone)";
			if (copy.activeInHierarchy && !EngineLoop.loading) EngineLoop.Awaken(copy);
			return copy;
		}

		private GameObject CopyHierarchy(Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject();
			copy.name = name;
			copy.tag = tag;
			copy.layer = layer;
			copy.active = active;
			map[this] = copy;
			map[trans] = copy.trans;
			copy.trans.localPosition = trans.localPosition;
			copy.trans.localRotation = trans.localRotation;
			copy.trans.localScale = trans.localScale;
			foreach (Component c in components)
			{
				if (c is Transform || c.destroyed) continue;
				map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
			}
			foreach (Transform child in trans.children)
			{
				GameObject childCopy = child.gameObject.CopyHierarchy(map);
				childCopy.trans.SetParentLocal(copy.trans);
			}
			return copy;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
