/*
 * Fills a label with the localized next-info text, inserting the remaining time given in
 * milliseconds as localized time text.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	/// <summary>
	/// NextIncomingInfoWidget.cs
	/// </summary>
	public class NextIncomingInfoWidget : MonoBehaviour 
	{

		[SerializeField] private UILabel _label;

		public void SetTimeRemaining(long millis)
		{
			_label.text = string.Format(L10NUtils.Localize("incoming_attack_info_nextinfo_label"), L10NUtils.LocalizeTime(millis));
		}
	}
}
