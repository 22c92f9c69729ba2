/*
 * Content widget for PopupWindow that shows a localized troop name from the unit number in args[1]
 * (e.g. 3 looks up unit_TRINITY_UNIT_3), keeping the close button.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

public class NoTroopPopup : MonoBehaviour, IPopupWidget
{
	[SerializeField] private UILabel _troopName;

	public void SetData(params object[] args)
	{
		_troopName.text = L10NUtils.Localize("unit_TRINITY_UNIT_" + (int)args[1]);
    }

	public bool IsImageGrayScale()
	{
		return false;
	}

    public bool ShowCloseButton()
    {
        return true;
    }

	public string GetTexturePath()
	{
		return string.Empty;
	}

	public float GetBgHeight()
	{
		return 0;
	}
}
