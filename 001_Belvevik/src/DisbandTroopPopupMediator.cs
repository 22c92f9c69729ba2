/*
 * Backs the disband-troop popup. SetTroopId stores the unit and sends its available count to the
 * UI. DisbandTroops forwards the request, and the response event reports failure or completion to
 * the popup.
 */
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;

public class DisbandTroopPopupMediator : BaseMediator
{
    private DisbandTroopPopup _ui;

	private int _unitId;

	public DisbandTroopPopupMediator(DisbandTroopPopup ui)
	{
		_ui = ui;

		RegisterEvents();
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();

		AddContextHandler("DISBAND_MILITARY_UNITS_RESPONSE", DisbandResponseReceived);
	}

	/// <summary>
	/// Until this runs, _unitId is 0, so it should come before any call that reads the stored unit.
	/// </summary>
	public void SetTroopId(int unitId)
	{
		_unitId = unitId;

		UpdateUIData();
	}

    public UnitSpec GetUnitSpec(int unitId)
    {
        return MilitaryService.GetUnitSpec(unitId);
    }

	private void UpdateUIData()
	{
		_ui.SetData(MilitaryService.GetNumAvailableUnits(_unitId));
	}

	public void DisbandTroops(int unitId, int count)
	{
		MilitaryService.DisbandTroops(unitId, count);
	}

	private void DisbandResponseReceived(Event evt)
	{
		// The response's Error flag alone decides between DispandFailed and DispandComplete.
		DisbandMilitaryResponseEvent ev = (DisbandMilitaryResponseEvent)evt;
		if (ev.Error)
		{
			_ui.DispandFailed();
		}
		else
		{
			_ui.DispandComplete();
		}
	}
}
