using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// One resource slot of a battle report: greyed out when the battle did not reach it, else the
/// amount won or lost.
/// </summary>
public class BattleReportResourceTarget : MonoBehaviour
{
	public UISprite _icon;
	public UILabel _amountLabel;

	/// <summary>
	/// A winner's amount is shown as a gain (+) and a loser's as a loss (-).
	/// </summary>
	public void SetData(BattleReportResourceData data)
	{
		_icon.color = data.Targeted ? Color.white : Color.grey;
		_amountLabel.gameObject.SetActive(data.Targeted);
		_amountLabel.text = (data.IsWinner ? "+" : "-") + L10NUtils.LocalizeNumber(data.Amount);
	}
}
