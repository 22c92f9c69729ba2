/*
 * Fills the commander-and-report panel of the login defence report with one commander button for
 * each of the five districts (keep, timber, stone, ore, food) and a horizontally scrolling list of
 * sigil buttons, one per attack report. Awake builds the list with a fixed 405 by 80 clip area and
 * touch box, links each sigil widget to the list's clipping and draggable panels, creates the five
 * commander buttons and wires the confirm and view-all buttons. SetData must run after Awake,
 * since it writes to the buttons and list created there, and it stores the data that SetButton
 * reads. Confirm hides the LoginDefenseReportScreen taken from the UI state manager's stack, and
 * view-all opens the reports list UI.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using System.Collections.Generic;
using UnityEngine;

public class CommandersAndReportListWidget : MonoBehaviour
{
	#region const

	private static readonly string SIGIL_RES_ID = "DefenceSigilButton";
	private static readonly string DEFENDED_AGAINST_LOC_KEY = "login_report_attacks_desc";

	#endregion

	#region Variables

	[SerializeField]
    private UILabel _defendedAgainstLabel;
    [SerializeField]
    private PrefabInstantiator _reportsListHolder;
    [SerializeField]
    private UIEventListener _viewAllButton;
    [SerializeField]
    private UILabel _noAttacksLabel;
    [SerializeField]
    private PrefabInstantiator _keepCommanderHolder;
    [SerializeField]
    private PrefabInstantiator _timberCommanderHolder;
    [SerializeField]
    private PrefabInstantiator _stoneCommanderHolder;
    [SerializeField]
    private PrefabInstantiator _oreCommanderHolder;
    [SerializeField]
    private PrefabInstantiator _foodCommanderHolder;
    [SerializeField]
    private UIEventListener _confirmButton;
    [SerializeField]
    private UISprite _reportsListBg;
    [SerializeField]
    private UILabel _noDefendingCmdrsLabel;
    [SerializeField]
    private TweenGroup _showHideTween;

    private DigitScrollList _reportsList;
    private DefenseReportCommanderButton _keepButton;
    private DefenseReportCommanderButton _timberButton;
    private DefenseReportCommanderButton _stoneButton;
    private DefenseReportCommanderButton _oreButton;
    private DefenseReportCommanderButton _foodButton;
    private IUIStateManager _stateManager;
    private LoginReportData _data;

    #endregion

    #region Properties

	public TweenGroup ShowHideTween
	{
		get { return _showHideTween; }
	}

	#endregion

	private void Awake()
	{
        _stateManager = ClientSingleton.Instance.UIStateManager;

		// The clip centre is offset by half of each size, so the area's top-left corner sits at
		// the list's origin; for 405 by 80 the centre is (202.5, -40).
		var maxWidth = 405;
		var maxHeight = 80;

        _reportsList = _reportsListHolder.InstantiatePrefab<DigitScrollList>();
        _reportsList.WidgetName = SIGIL_RES_ID;
        var panel = _reportsList.GetClippingPanel();
        panel.clipRange = new Vector4(maxWidth * 0.5f, -maxHeight * 0.5f, maxWidth, maxHeight);
        var collider = _reportsList.GetTouchBoxCollider();
        collider.size = new Vector3(maxWidth, maxHeight, 0);
        collider.center = new Vector3(maxWidth * 0.5f, -maxHeight * 0.5f, -1);

        _reportsList.ScrollDirection = DigitScrollList.Direction.Horizontal;
        _reportsList.Init();

        // This runs after Init, and each widget's sigil is linked to the list's clipping and
        // draggable panels so that it is clipped to the list and drags with it.
        var widgets = _reportsList.GetWidgetGameObjects();
        foreach (var widget in widgets)
        {
            widget.GetComponent<DefenceSigilButton>().SetParentClippingPanel(_reportsList.GetClippingPanel(), _reportsList.GetDraggablePanel());
        }

        _keepButton = _keepCommanderHolder.InstantiatePrefab<DefenseReportCommanderButton>();
        _timberButton = _timberCommanderHolder.InstantiatePrefab<DefenseReportCommanderButton>();
        _stoneButton = _stoneCommanderHolder.InstantiatePrefab<DefenseReportCommanderButton>();
        _oreButton = _oreCommanderHolder.InstantiatePrefab<DefenseReportCommanderButton>();
        _foodButton = _foodCommanderHolder.InstantiatePrefab<DefenseReportCommanderButton>();

        // Removing before adding leaves a single subscription even if this wiring runs more than
        // once on the same listener.
        _confirmButton.onClick -= OnConfirm;
        _confirmButton.onClick += OnConfirm;

        _viewAllButton.onClick -= OnViewAll;
        _viewAllButton.onClick += OnViewAll;
    }

    private void OnConfirm(GameObject go)
    {
        _stateManager.HideUI(_stateManager.GetFromStack(LoginDefenseReportScreen.RES_ID));
    }

    private void OnViewAll(GameObject go)
    {
        var reportsListUI = _stateManager.InstantiateUI(ReportsList.RES_ID);
        _stateManager.ShowUI(reportsListUI);
    }
	
    /// <summary>
    /// All five commander buttons are filled every time. The report list, its background, the
    /// defended-against label and the view-all button show only when Reports is non-empty, and the
    /// no-attacks label shows only when it is empty. The no-commanders label shows only when
    /// Commanders is empty.
    /// </summary>
    public void SetData(LoginReportData data)
    {
        _data = data;

        SetButton(Utilities.DISTRICT_KEEP, _keepButton);
        SetButton(Utilities.DISTRICT_TIMBER_PRODUCTION, _timberButton);
        SetButton(Utilities.DISTRICT_STONE_PRODUCTION, _stoneButton);
        SetButton(Utilities.DISTRICT_ORE_PRODUCTION, _oreButton);
        SetButton(Utilities.DISTRICT_FOOD_PRODUCTION, _foodButton);

        var reportCount = _data.Reports.Count;
        _reportsList.gameObject.SetActive(reportCount > 0);
        _reportsListBg.gameObject.SetActive(reportCount > 0);
        _defendedAgainstLabel.gameObject.SetActive(reportCount > 0);
        _viewAllButton.gameObject.SetActive(reportCount > 0);
        _noAttacksLabel.gameObject.SetActive(reportCount == 0);

        _noDefendingCmdrsLabel.gameObject.SetActive(data.Commanders.Count == 0);

        if (reportCount > 0)
        {
            // The localized template receives the localized report count as its argument; with 3
            // reports, the formatted number 3 fills it.
            _defendedAgainstLabel.text = string.Format(L10NUtils.Localize(DEFENDED_AGAINST_LOC_KEY), L10NUtils.LocalizeNumber(reportCount));

            // Each list row is an object array whose first element is a DefenceSigilButtonData,
            // and DefenceSigilButton.UpdateData reads it back from index 0.
            var reports = new List<object[]>(reportCount);
            foreach (var report in _data.Reports)
            {
                var buttonData = new DefenceSigilButtonData();
                buttonData.userId = report.AttackerId;
                buttonData.info = report.AttackerInfo;
                buttonData.battleId = report.Id;

                reports.Add(new object[] { buttonData });
            }

            _reportsList.SetDataList(reports);
        }
    }

    /// <summary>
    /// A district with no entry in Commanders gets a null commander, zero experience and
    /// not-involved, which the button shows as a blank slot with its touch collider disabled.
    /// </summary>
    private void SetButton(string districtId, DefenseReportCommanderButton button)
    {
        if (_data.Commanders.ContainsKey(districtId))
        {
            button.SetCommanderData(_data.Commanders[districtId].data, districtId, _data.Commanders[districtId].totalExp, _data.Commanders[districtId].involvedInBattle);
        }
        else
        {
            button.SetCommanderData(null, districtId, 0, false);
        }
    }
}
