/*
 * Fills a research-in-progress display from SetData, which sets the time label, progress bar and
 * speed-up cost together, while ClearData blanks all three; GetPremiumButton returns the same
 * speed-up button these methods update.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Research under way: time left, a progress bar and the gold speed-up button.
/// </summary>
public class ResearchInProgress : MonoBehaviour
{
	[SerializeField]
	private UILabel _timeLabel;
	[SerializeField]
	private SimpleProgressBar _progressBar;
	[SerializeField]
	private PremiumButton _premiumButton;

	public PremiumButton GetPremiumButton()
	{
		return _premiumButton;
	}

	public void SetData(long timeRemainingMs, float progress, int speedupCost)
	{
		_timeLabel.text = L10NUtils.LocalizeTime(timeRemainingMs);
		_progressBar.Progress = progress;
		_premiumButton.PremiumValue = speedupCost;
	}

	public void ClearData()
	{
		_timeLabel.text = string.Empty;
		_progressBar.Progress = 0f;
		_premiumButton.PremiumValue = 0;
		// Beyond zeroing the cost, the button's own state is reset here, a step SetData never
		// takes.
		_premiumButton.ResetButton();
	}
}
