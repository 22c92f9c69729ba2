using UnityEngine;

/// <summary>
/// Plays every tween on this object and its children together, forwards or backwards, and tells
/// onFinished when all of them are done.
/// </summary>
public class TweenGroup : MonoBehaviour
{
	public delegate void AllTweensCompleted(MonoBehaviour tweenGroup);

	public AllTweensCompleted onFinished;

	private int _playing;

	public void Play(bool forward = true)
	{
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		// Play counts as one more, so a group with no tweens finishes at once.
		_playing = tweens.Length + 1;
		foreach (UITweener tween in tweens)
		{
			tween.onFinished -= TweenFinished;
			tween.onFinished += TweenFinished;
			tween.Play(forward);
		}
		TweenFinished(null);
	}

	private void TweenFinished(UITweener tween)
	{
		if (--_playing == 0 && onFinished != null)
		{
			onFinished(this);
		}
	}
}
