using UnityEngine;

/// <summary>
/// Counts a resource total from one value to another. While it runs the icon swells from its start
/// scale towards iconScale times it, at mid-way, and back, and the text does the same with
/// textScale; the resource is marked as updating until the count ends.
/// </summary>
public class TweenResourceValue : UITweener
{
	public long from;
	public long to;
	public float startScale = 1f;
	public float iconScale = 1f;
	public float textScale = 1f;
	public Vector3 iconStartScale = Vector3.one;
	public Color textStartColor = Color.white;

	private ResourceUI _resource;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		_resource.Current = from + (long)((to - from) * (double)factor);
		// The swell peaks half-way and is back at the start scale when the count ends.
		float swell = 1f - Mathf.Abs(factor * 2f - 1f);
		_resource._icon.transform.localScale = iconStartScale * Mathf.Lerp(startScale, iconScale, swell);
		_resource._label.transform.localScale = Vector3.one * Mathf.Lerp(startScale, textScale, swell);
		_resource._label.color = textStartColor;
		_resource.Updating = !isFinished;
	}

	public static TweenResourceValue Begin(ResourceUI resource, float duration, long from, long to, float startScale, float iconScale, float textScale, Vector3 iconStartScale, Color textStartColor)
	{
		TweenResourceValue tween = Begin<TweenResourceValue>(resource.gameObject, duration);
		tween._resource = resource;
		tween.from = from;
		tween.to = to;
		tween.startScale = startScale;
		tween.iconScale = iconScale;
		tween.textScale = textScale;
		tween.iconStartScale = iconStartScale;
		tween.textStartColor = textStartColor;
		resource.Updating = true;
		return EndIfInstant(tween);
	}
}
