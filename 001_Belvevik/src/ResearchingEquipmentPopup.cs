/*
 * Content widget for PopupWindow showing a research countdown: SetData creates a mediator for the
 * id in args[1] and sets a one-second update interval, and SetTimeRemaining shows a time given in
 * seconds.
 */
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class ResearchingEquipmentPopup : MediatedUi, IPopupWidget
{
	[SerializeField] private UILabel _timeRemainingLabel;
	
	public void SetData(params object[] args)	
	{
		_mediator = new ResearchingEquipmentPopupMediator(this, (int)args[1]);
        UpdateInterval = 1.0f;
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

	public void SetTimeRemaining (int timeRemaining)
	{
        // Seconds become milliseconds through a long multiply, e.g. 90 gives 90000.
        _timeRemainingLabel.text = L10NUtils.LocalizeTime(timeRemaining * 1000L);
	}
}
