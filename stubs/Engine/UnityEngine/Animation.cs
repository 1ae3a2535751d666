// Stand-in for Unity's legacy Animation (named clips with a length) and Mecanim's Animator (parameters, a state table, root motion).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class TrackedReference { }

	public class AnimationState : TrackedReference
	{
		internal string name;
		public float time;
		public float speed = 1f;
		public float length;
		public WrapMode wrapMode = WrapMode.Once;
		internal bool playing;
	}

	public class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> states = new List<AnimationState>();

		// Scene setup: a clip of that name and length.
		public AnimationState AddClip(string name, float length)
		{
			AnimationState state = new AnimationState { name = name, length = length };
			states.Add(state);
			return state;
		}

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }

		// True while a clip plays (what the host shows; the game does not ask).
		internal bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.playing;
		}

		public bool Play() { return states.Count > 0 && Play(states[0].name); }

		public bool Play(string name)
		{
			AnimationState s = this[name];
			// An inactive object plays nothing.
			if (s == null || !owner.activeInHierarchy) return false;
			foreach (AnimationState other in states) other.playing = false;
			s.playing = true;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in states)
			{
				s.playing = false;
				s.time = 0;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s == null) return;
			s.playing = false;
			s.time = 0;
		}

		internal void Step(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in states)
			{
				if (!s.playing) continue;
				s.time += dt * s.speed;
				if (s.wrapMode == WrapMode.Loop)
				{
					if (s.length > 0) s.time = ((s.time % s.length) + s.length) % s.length;
				}
				else if (s.time > s.length || s.time < 0)
				{
					s.playing = false;
					s.time = 0;
				}
			}
		}

		internal override void OnCopied(Dictionary<Object, Object> map)
		{
			states = states.Select(s => new AnimationState { name = s.name, time = s.time, speed = s.speed, length = s.length, wrapMode = s.wrapMode, playing = s.playing }).ToList();
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
	}

	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
	public enum AvatarTarget { Root, Body, LeftFoot, RightFoot, LeftHand, RightHand }

	public struct MatchTargetWeightMask
	{
		public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight) { }
	}

	public class Animator : Behaviour
	{
		// Degrees a second that a Direction of 1 turns the model with root motion.
		private const float TurnRate = 90f;

		private Dictionary<string, float> floats = new Dictionary<string, float>();
		private Dictionary<string, bool> bools = new Dictionary<string, bool>();
		// Per layer: (state's full name, the parameter that selects it or null for the layer's default state).
		private List<List<KeyValuePair<string, string>>> layers = new List<List<KeyValuePair<string, string>>>();
		public float speed = 1f;
		// Set by the scene setup, as the inspector did.
		public bool applyRootMotion;

		public int layerCount { get { return layers.Count; } }

		// Scene setup: a state of a layer, entered while its bool parameter is true (or its float parameter is not 0).
		public void AddState(int layer, string fullName, string parameter)
		{
			while (layers.Count <= layer) layers.Add(new List<KeyValuePair<string, string>>());
			layers[layer].Add(new KeyValuePair<string, string>(fullName, parameter));
		}

		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = (int)2166136261;
				foreach (char ch in name) hash = (hash ^ ch) * 16777619;
				return hash;
			}
		}

		public void SetBool(string name, bool value) { bools[name] = value; }
		public void SetFloat(string name, float value) { floats[name] = value; }

		public float GetFloat(string name)
		{
			float v;
			return floats.TryGetValue(name, out v) ? v : 0f;
		}

		private bool On(string parameter)
		{
			bool b;
			return parameter == null || (bools.TryGetValue(parameter, out b) && b) || System.Math.Abs(GetFloat(parameter)) > 0.01f;
		}

		// The state a layer is in: the last listed state whose parameter is on.
		internal string CurrentState(int layer)
		{
			if (layer >= layers.Count) return null;
			KeyValuePair<string, string> state = layers[layer].LastOrDefault(s => On(s.Value));
			return state.Key;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			string state = CurrentState(layerIndex);
			return new AnimatorStateInfo { nameHash = state == null ? 0 : StringToHash(state) };
		}

		public bool IsInTransition(int layerIndex) { return false; }

		public void SetLayerWeight(int layerIndex, float weight) { }
		public void SetLookAtWeight(float weight) { }
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
		public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime) { }

		internal void Step(float dt)
		{
			if (!enabled || !applyRootMotion || dt <= 0) return;
			Transform t = transform;
			t.position = t.position + t.forward * (GetFloat("Speed") * speed * dt) + t.right * (GetFloat("StrafeSpeed") * speed * dt);
			t.Rotate(0, GetFloat("Direction") * TurnRate * speed * dt, 0);
		}

		internal override void OnCopied(Dictionary<Object, Object> map)
		{
			floats = new Dictionary<string, float>(floats);
			bools = new Dictionary<string, bool>(bools);
			layers = layers.Select(l => l.ToList()).ToList();
		}
	}
}
