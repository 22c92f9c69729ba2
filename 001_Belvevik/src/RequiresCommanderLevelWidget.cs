using UnityEngine;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Tells which commander level a troop needs before a commander may lead it.
/// </summary>
public class RequiresCommanderLevelWidget : MonoBehaviour
{
	[SerializeField]
	private UILabel _label;

	public void SetRequiredCommanderLevel(int level)
	{
		_label.text = string.Format(L10NUtils.Localize("requires_commander_level"), L10NUtils.LocalizeNumber(level));
	}
}
