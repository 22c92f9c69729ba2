/*
 * Panel showing troop rows and the total troop population against a maximum. It creates its
 * mediator on request. Clicks on a disband button in the grid are routed to DisbandTroopClicked,
 * which opens a popup for that unit. UpdateTroopNumbers refreshes the grid and the population
 * figures.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;


using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;

using Belvevik.StateManager.API;

public class TroopAssignmentPanel : MediatedUi, IMediatedWidget
{
	[SerializeField]
	private TroopInfoGrid _troopGrid;

	[SerializeField]
	private UILabel _troopPopulationValueLabel;
	[SerializeField]
	private SimpleProgressBar _troopPopulationProgress;

	private IUIStateManager _stateManager;

	private TroopAssignmentPanelMediator _troopAssignmentPanelMediator;

	protected override void Awoken ()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;

		// Disband clicks in the grid arrive here carrying the unit id.
		_troopGrid.SubscribeDisbandButtonClicked( DisbandTroopClicked );
	}

	public void InitWidgetMediator()
	{
		if( _mediator == null )
		{
			// Keeps a typed reference next to the base _mediator; a second call does nothing while
			// a mediator exists.
			_troopAssignmentPanelMediator = new TroopAssignmentPanelMediator(this);
			_mediator = _troopAssignmentPanelMediator;
		}
	}

	public void DestroyWidgetMediator()
	{
		_troopAssignmentPanelMediator = null;
		RemoveMediator();
	}

	public void DisbandTroopClicked( int unitId )
	{
		// The popup is created by name, with the unit id passed as its argument, and then shown.
		GameObject dispandPopup = _stateManager.InstantiateUI("DisbandTroopPopup", unitId );
		_stateManager.ShowUI(dispandPopup);
	}

	public void DispandFailed()
	{
		ResetUI();
	}

	public void SpawnUnitsFailed()
	{
		ResetUI();
	}

	public void ResetUI()
	{
	}
	/// <summary>
	/// Update widget with new data.
	/// </summary>
	/// <param name='troopPool'>
	/// Troop pool data.
	/// </param>
	/// <param name='assignedTroops'>
	/// Assigned troop counts.
	/// </param>
	/// <param name='maxTroopPopulation'>
	/// Maximum troop population.
	/// </param>
	public void UpdateTroopNumbers(List<UnitInfo> troopPool, Dictionary<int, int> assignedTroops, int maxTroopPopulation)
	{
		_troopGrid.SetTroopData( troopPool, assignedTroops ); 

		// Population counts pooled and assigned troops: pool 30 + 20 and assigned 10 make 60,
		// which against a maximum of 100 gives progress 0.6.
		int troopPopulation = 0;
		foreach (UnitInfo unitInfo in troopPool)
		{
			troopPopulation += unitInfo.Count;
		}
		foreach (int count in assignedTroops.Values)
		{
			troopPopulation += count;
		}

		_troopPopulationValueLabel.text = string.Format(L10NUtils.Localize("troop_population_value"), L10NUtils.LocalizeNumber(troopPopulation), L10NUtils.LocalizeNumber(maxTroopPopulation));
		// Progress is capped at 1 when population exceeds the maximum.
		_troopPopulationProgress.Progress = Mathf.Min(1.0f, ((float)troopPopulation / (float)maxTroopPopulation));
	}
}
