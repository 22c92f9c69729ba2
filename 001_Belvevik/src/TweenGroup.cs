using UnityEngine;

/// <summary>
/// Plays every tween on this object and its children together, forwards or backwards, and tells
/// onFinished when all of them are done.
/// </summary>
public class TweenGroup : MonoBehaviour
{
	public delegate void AllTweensCompleted(MonoBehaviour tweenGroup);

	public AllTweensCompleted onFinished;

	public void Play(bool forward = true)
	{
		foreach (UITweener tween in GetComponentsInChildren<UITweener>(true))
		{
			tween.Play(forward);
		}
		if (onFinished != null)
		{
			onFinished(this);
		}
	}
}
