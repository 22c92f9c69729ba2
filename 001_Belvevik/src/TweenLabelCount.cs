using UnityEngine;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Counts a label's number from one value to another over the tween.
/// </summary>
public class TweenLabelCount : UITweener
{
	public int from;
	public int to;

	private UILabel _label;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		_label.text = Mathf.RoundToInt(Mathf.Lerp(from, to, factor)).ToString();
	}

	public static TweenLabelCount Begin(UILabel label, float duration, int from, int to)
	{
		TweenLabelCount t = Begin<TweenLabelCount>(label.gameObject, duration);
		t._label = label;
		t.from = from;
		t.to = to;
		return EndIfInstant(t);
	}
}
