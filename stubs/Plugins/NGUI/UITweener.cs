// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha, TweenColor, TweenWidth,
// TweenHeight) and SpringPosition: no time passes in a tween; on the first frame after it starts it jumps to
// its end value and calls its finished callbacks.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong, PingPongCount }

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool steeperCurves;
	public int tweenGroup;
	public float delay;
	public float duration = 1f;

	/// <summary>Plays of a PingPongCount tween: an even count ends where it started.</summary>
	public int pingPongCount;

	public OnFinished onFinished;
	public string callWhenFinished;

	/// <summary>Object that is sent callWhenFinished when the tween ends.</summary>
	public GameObject eventReceiver { get; set; }

	bool mForward = true;

	/// <summary>Applies the tweened value at factor 0 (from) .. 1 (to).</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Starts the tween towards "to" (forward) or back to "from".</summary>
	public void Play(bool forward = true)
	{
		mForward = forward;
		enabled = true;
	}

	/// <summary>Back to the start of the play (the end is reached on the next frame all the same).</summary>
	public void Reset() { }

	/// <summary>The end of the play: a looping tween is shown at its end and keeps running; the others finish.</summary>
	void Update()
	{
		float end = mForward ? 1f : 0f;
		if (style == Style.Loop || style == Style.PingPong)
		{
			OnUpdate(end, false);
			return;
		}
		if (style == Style.PingPongCount && pingPongCount % 2 == 0) end = 1f - end;
		OnUpdate(end, true);
		enabled = false;
		if (onFinished != null) onFinished(this);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			UICamera.Send(eventReceiver, callWhenFinished, this);
	}

	/// <summary>The object's tween of type T (added if missing), started forward with the given duration.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mForward = true;
		comp.enabled = true;
		return comp;
	}

	/// <summary>A tween begun with no duration is at its end at once.</summary>
	protected static T EndIfInstant<T>(T comp) where T : UITweener
	{
		if (comp.duration <= 0f)
		{
			comp.OnUpdate(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = Vector3.Lerp(from, to, factor); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition t = Begin<TweenPosition>(go, duration);
		t.from = go.transform.localPosition;
		t.to = pos;
		return EndIfInstant(t);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = Vector3.Lerp(from, to, factor); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale t = Begin<TweenScale>(go, duration);
		t.from = go.transform.localScale;
		t.to = scale;
		return EndIfInstant(t);
	}
}

/// <summary>Fades the object's widget, or else its panel.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.alpha;
			UIPanel p = GetComponent<UIPanel>();
			return p != null ? p.alpha : 1f;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) { w.alpha = value; return; }
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) p.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha t = Begin<TweenAlpha>(go, duration);
		t.from = t.value;
		t.to = alpha;
		return EndIfInstant(t);
	}
}

/// <summary>Tints the object's widget.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor t = Begin<TweenColor>(go, duration);
		UIWidget w = go.GetComponent<UIWidget>();
		t.from = w != null ? w.color : Color.white;
		t.to = color;
		return EndIfInstant(t);
	}
}

public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.width = Mathf.RoundToInt(Mathf.Lerp(from, to, factor));
	}
}

public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.height = Mathf.RoundToInt(Mathf.Lerp(from, to, factor));
	}
}

/// <summary>Springs the object to a local position: here it arrives on the next frame and then sends
/// callWhenFinished to eventReceiver.</summary>
public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public string callWhenFinished;

	public GameObject eventReceiver { get; set; }

	void Update()
	{
		transform.localPosition = target;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			UICamera.Send(eventReceiver, callWhenFinished, this);
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}
