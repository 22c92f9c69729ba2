using System.Collections.Generic;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using UnityEngine;
using Resources = Belvevik.Kotr.Model.Resources;

/// <summary>
/// Recruitment tab of the military screen: one RecruitColumn per troop type in a scroll list. A
/// column's recruit click goes to the mediator; in the assignment view the columns show assigned
/// and reserve counts instead.
/// </summary>
public class RecruitPanel : MediatedUi, IMediatedWidget
{
	[SerializeField]
	private DigitScrollList _columnList;

	[SerializeField]
	private RadioButton _showStatsButton;

	private UIAtlas _troopAtlas;

	private RecruitColumn.Mode _columnMode = RecruitColumn.Mode.RECRUIT;

	protected override void Awoken()
	{
		base.Awoken();

		_troopAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_troop_image_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();

		MilitaryScreenEvent.OnViewModeChangedDelegate -= OnScreenViewModeChanged;
		MilitaryScreenEvent.OnViewModeChangedDelegate += OnScreenViewModeChanged;

		_showStatsButton.onStateChange -= OnShowStatsChange;
		_showStatsButton.onStateChange += OnShowStatsChange;

		_columnList.WidgetName = "RecruitColumn";
		_columnList.Init();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		MilitaryScreenEvent.OnViewModeChangedDelegate -= OnScreenViewModeChanged;
	}

	public void InitWidgetMediator()
	{
		if (_mediator == null)
		{
			_mediator = new RecruitPanelMediator(this);
			// The mediator's own first fill ran before it was stored here, so the panel fills now.
			((RecruitPanelMediator)_mediator).UpdateContents();
			UpdateInterval = 1f;
		}
	}

	public void DestroyWidgetMediator()
	{
		UpdateInterval = 0f;
		RemoveMediator();
	}

	/// <summary>
	/// Gives each troop type one column, in the order of troopPool. A type that no keep upgrade
	/// unlocks has no required building.
	/// </summary>
	public void UpdateTroopPanels(List<UnitInfo> troopPool, Resources resources, Dictionary<int, string> requiredBuildings, Dictionary<int, string> requiredBuildingIds, int maxBattalionSize, bool resetScroll)
	{
		RecruitPanelMediator mediator = _mediator as RecruitPanelMediator;
		if (mediator == null)
		{
			return;
		}

		int freeSlots = mediator.GetFreeSlotsCount();
		int collectSlots = mediator.GetCollectSlotsCount();
		List<object[]> dataList = new List<object[]>();
		foreach (UnitInfo unitInfo in troopPool)
		{
			RecruitColumn.RecruitColumnData data = new RecruitColumn.RecruitColumnData();
			data.UnitSpec = mediator.GetUnitSpec(unitInfo.Id);
			data.UnitInfo = unitInfo;
			data.Resources = resources;
			requiredBuildings.TryGetValue(unitInfo.Id, out data.RequiredBuildingName);
			requiredBuildingIds.TryGetValue(unitInfo.Id, out data.RequiredBuildingId);
			data.RequiredCommanderLevel = mediator.GetRequiredCommanderLevel(unitInfo.Id);
			data.assignedCount = mediator.GetAssignedCount(unitInfo.Id);
			data.reserveCount = unitInfo.Count;
			data.RemainingTroopCap = maxBattalionSize - data.assignedCount - data.reserveCount;
			data.TroopCapReached = data.RemainingTroopCap <= 0;
			data.TroopAtlas = _troopAtlas;
			data.OnRecruitClick = OnRecruitClick;
			data.ShowStats = _showStatsButton;
			data.freeSlotsCount = freeSlots;
			data.collectSlotsCount = collectSlots;
			dataList.Add(new object[] { data });
		}

		_columnList.SetDataList(dataList);
		SetColumnsMode();
		if (resetScroll)
		{
			_columnList.ForceReposition();
		}
	}

	public void NotifyNetworkActivityComplete()
	{
		foreach (GameObject go in _columnList.GetWidgetGameObjects())
		{
			go.GetComponent<RecruitColumn>().NotifyNetworkActivityComplete();
		}
	}

	private void OnRecruitClick(int unitId, int amount)
	{
		RecruitPanelMediator mediator = _mediator as RecruitPanelMediator;
		if (mediator != null && amount > 0)
		{
			mediator.RecruitTroops(unitId, amount);
		}
	}

	private void OnShowStatsChange(bool isChecked, RadioButton button)
	{
		foreach (GameObject go in _columnList.GetWidgetGameObjects())
		{
			go.GetComponent<RecruitColumn>().ToggleStatsView(isChecked);
		}
	}

	private void OnScreenViewModeChanged(MilitaryScreen.View viewMode)
	{
		_columnMode = viewMode == MilitaryScreen.View.ASSIGNMENT ? RecruitColumn.Mode.ASSIGNMENT : RecruitColumn.Mode.RECRUIT;
		SetColumnsMode();
	}

	private void SetColumnsMode()
	{
		foreach (GameObject go in _columnList.GetWidgetGameObjects())
		{
			go.GetComponent<RecruitColumn>().CurrentMode = _columnMode;
		}
	}
}
