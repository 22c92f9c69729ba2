using UnityEngine;

/// <summary>
/// Moves a progress bar's fill from one value to another over the tween.
/// </summary>
public class ProgressBarTweener : UITweener
{
	public float from;
	public float to;

	[SerializeField]
	private SimpleProgressBar _progressBar;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		_progressBar.Progress = Mathf.Lerp(from, to, factor);
	}
}
