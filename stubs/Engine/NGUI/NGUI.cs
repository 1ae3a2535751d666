// Stand-in for NGUI 3: widgets keep their values; sliders and toggles run their onChange delegates; ActiveAnimation plays a legacy clip and reports when it ends.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback callback;
	private bool oneShot;

	public EventDelegate(Callback callback) { this.callback = callback; }

	public static void Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list.Exists(d => d.callback == callback)) return;
		list.Add(new EventDelegate(callback) { oneShot = oneShot });
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
		{
			if (d.oneShot) list.Remove(d);
			d.callback();
		}
	}
}

public class UIRect : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIWidget : UIRect { }

public class UILabel : UIWidget
{
	public string text = "";
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : UIRect
{
	public int depth;
}

public class UIWidgetContainer : MonoBehaviour { }

public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	private float current01;

	public float value
	{
		get { return current01; }
		set
		{
			float v = System.Math.Max(0f, System.Math.Min(1f, value));
			if (v == current01) return;
			current01 = v;
			UIProgressBar before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}
}

public class UISlider : UIProgressBar { }

public class UIToggle : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	private bool state;

	public bool value
	{
		get { return state; }
		set
		{
			if (value == state) return;
			state = value;
			// Only onChange runs here; NGUI's UIToggle also sets UIToggle.current during the
			// callbacks and turns off the other toggles of its group, which this stub does not.
			EventDelegate.Execute(onChange);
		}
	}
}

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
	public enum EnableCondition { DoNothing = 0, EnableThenPlay }
	public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 }
}

public class ActiveAnimation : MonoBehaviour
{
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	private Animation target;
	private string clip;
	private AnimationOrTween.Direction direction;
	private AnimationOrTween.DisableCondition disableCondition;
	private bool running;

	public static ActiveAnimation Play(Animation anim, string clipName, AnimationOrTween.Direction playDirection, AnimationOrTween.EnableCondition enableBeforePlay, AnimationOrTween.DisableCondition disableCondition)
	{
		if (anim == null || anim[clipName] == null) return null;
		if (enableBeforePlay == AnimationOrTween.EnableCondition.EnableThenPlay) anim.gameObject.SetActive(true);
		ActiveAnimation active = anim.GetComponent<ActiveAnimation>() ?? anim.gameObject.AddComponent<ActiveAnimation>();
		active.target = anim;
		active.clip = clipName;
		active.direction = playDirection;
		active.disableCondition = disableCondition;
		AnimationState state = anim[clipName];
		float speed = Mathf.Abs(state.speed == 0 ? 1 : state.speed);
		// Direction.Toggle takes the positive speed and plays forward here, while NGUI turns
		// Toggle into the opposite of the last direction it played.
		state.speed = playDirection == AnimationOrTween.Direction.Reverse ? -speed : speed;
		if (playDirection == AnimationOrTween.Direction.Reverse && state.time <= 0) state.time = state.length;
		anim.Play(clipName);
		active.running = true;
		return active;
	}

	// Rewinds the clip to the start of its direction.
	public void Reset()
	{
		AnimationState state = target[clip];
		state.time = direction == AnimationOrTween.Direction.Reverse ? state.length : 0f;
		target.Play(clip);
	}

	private void Update()
	{
		if (!running || target.IsPlaying(clip)) return;
		running = false;
		EventDelegate.Execute(onFinished);
		if ((int)disableCondition != 0 && (int)disableCondition == (int)direction) gameObject.SetActive(false);
	}
}
