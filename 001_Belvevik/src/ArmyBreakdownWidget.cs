using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// One troop type's line in an army breakdown: the type's icon and how many of it march.
/// </summary>
public class ArmyBreakdownWidget : MonoBehaviour
{
	[SerializeField]
	private UISprite _icon;
	[SerializeField]
	private UILabel _amount;

	public void Init(UnitSpec.UnitType unitType)
	{
		_icon.spriteName = "icon_troop_" + unitType.ToString().ToLower();
	}

	public void SetData(int amount)
	{
		_amount.text = L10NUtils.LocalizeNumber(amount);
	}
}
