using UnityEngine;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Shown on a troop that needs a keep upgrade first: names the upgrade.
/// </summary>
public class RecruitLockedRequirement : MonoBehaviour
{
	[SerializeField]
	private UILabel _label;

	public string RequiredBuildingId { get; private set; }

	public void SetData(string buildingName, string buildingId)
	{
		RequiredBuildingId = buildingId;
		_label.text = string.Format(L10NUtils.Localize("military_screen_requires_building"), buildingName);
	}
}
