/*
 * Shows localized assigned and reserve troop counts in two labels.
 */
using UnityEngine;

using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Shared.UI;
using Belvevik.StateManager.API;

public class TroopAssignReserveWidget : MonoBehaviour
{
	[SerializeField]
	private UILabel _assignLabel;
	[SerializeField]
	private UILabel _reserveLabel;

	public void Init( int assignCount, int reserveCount )
	{
		_assignLabel.text = L10NUtils.LocalizeNumber(assignCount);
		_reserveLabel.text = L10NUtils.LocalizeNumber(reserveCount);
	}
}
