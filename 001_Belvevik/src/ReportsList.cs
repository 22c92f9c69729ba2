/*
 * Scrollable report list window with radio-button filters for all, attack, defense and scout
 * reports. On wake it prebuilds a fixed, hidden pool of list items for each report type and
 * creates the mediator that supplies data. The mediator calls UpdateBattleReports and
 * UpdateScoutReports, which fill the pools and show only the items that match the current filter.
 * Selecting an item opens the battle report or scouting screen through the UI state manager, and
 * when either screen is hidden the list asks the mediator for fresh reports.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.BattleReport.Mediators;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using Belvevik.Shared;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client.Events;
using Belvevik.Kotr.View;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Info;
using Debug = UnityEngine.Debug;
using Belvevik.Kotr.Model.Scouting;

public class ReportsList : MediatedUi, IUIManaged
{
    public static readonly string RES_ID = "ReportsList";
     
    /// <summary>
    /// Size of each prebuilt pool. At most this many reports of each type are shown, and further
    /// entries in the lists passed in are ignored.
    /// </summary>
    private const int REPORTS_PER_PAGE = 10;

    public enum ReportFilterMode
    {
        ALL,
        ATTACK,
        DEFENSE,
        SCOUT
    };

    [SerializeField]
    private RadioButton _allReportsButton;

    [SerializeField]
    private RadioButton _attackReportsButton;

    [SerializeField]
    private RadioButton _defenseReportsButton;

    [SerializeField]
    private RadioButton _scoutReportsButton;

    [SerializeField]
    private UIImageButton _closeButton;

    [SerializeField]
    private UIDraggablePanel _dragPanel;

    [SerializeField]
    private UIPanel _clipPanel;

    [SerializeField]
    private UIGrid _holder;

    [SerializeField]
    private TweenGroup _showHideTween;

    /// <summary>
    /// One pool per ReportListItem.ReportType value, indexed by the enum's integer value. Index 0
    /// holds battle report items and index 1 scout report items, as the update methods and click
    /// wiring assume.
    /// </summary>
    private List<ReportListItem[]> reportTypes;
    private IUIStateManager _stateManager;

    private ReportFilterMode _filter = ReportFilterMode.ALL;

    private BattleReportsListMediator _battleReportsListMediator;


    protected override void Awoken()
    {
        _allReportsButton.onStateChange += FilterChanged;
        _attackReportsButton.onStateChange += FilterChanged;
        _defenseReportsButton.onStateChange += FilterChanged;
        _scoutReportsButton.onStateChange += FilterChanged;

        _stateManager = ClientSingleton.Instance.UIStateManager;

        // Each pool's prefab is instantiated by the enum value's name, so every ReportType name
        // must match a prefab. Only the first two types get click handlers.
        var typeCount = System.Enum.GetNames (typeof (ReportListItem.ReportType)).Length;
        reportTypes = new List<ReportListItem[]> (typeCount);
        for (var j = 0; j < typeCount; j += 1)
        {
            var reportList = new ReportListItem[REPORTS_PER_PAGE];
            for (var i = 0; i < REPORTS_PER_PAGE; i += 1)
            {
                reportList[i] =
                    Utilities.InstantiatePrefab (((ReportListItem.ReportType) j).ToString (), _holder.gameObject, true)
                            .GetComponent<ReportListItem>();
                reportList[i].GetComponent<UIDragPanelContents>().draggablePanel = _dragPanel;
                if (j == 0)
                    UIEventListener.Get (reportList[i].gameObject).onClick += BattleReportSelected;
                else if (j == 1)
                    UIEventListener.Get (reportList[i].gameObject).onClick += ScoutReportSelected;


                // Pooled items stay hidden until an update method fills them.
                reportList[i].gameObject.SetActive (false);
            }
            reportTypes.Add (reportList);
        }

        // The cast copy lets the class call UpdateReports directly; SetFilter and InitUI skip that
        // call while it is null.
        _mediator = new BattleReportsListMediator(this);
        _battleReportsListMediator = (BattleReportsListMediator) _mediator;

        UIEventListener.Get (_closeButton.gameObject).onClick += CloseClick;

        // Removing before adding keeps a single subscription.
        UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHidden;
        UIStateManagerEvents.OnUIHiddenDelegate += OnUIHidden;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHidden;
    }

    private void OnUIHidden(string resId, string resIdOnTop)
    {
        // Refreshes the reports when either screen opened from this list is hidden.
        if ("BattleReport".Equals(resId) || "ScoutingScreen".Equals(resId))
            _battleReportsListMediator.UpdateReports();
    }

    private void FilterChanged(bool on, RadioButton button)
    {
        // Only the button switching on is handled, so the change on the deselected button does
        // nothing.
        if (on)
        {
            _dragPanel.ResetPosition();

            if (button == _allReportsButton)
                SetFilter(ReportFilterMode.ALL);
            else if (button == _attackReportsButton)
                SetFilter(ReportFilterMode.ATTACK);
            else if (button == _defenseReportsButton)
                SetFilter(ReportFilterMode.DEFENSE);
            else if (button == _scoutReportsButton)
                SetFilter(ReportFilterMode.SCOUT);

            // The panel is reset again after the grid is repositioned, since the visible items,
            // and so the layout, change with the filter.
            _holder.Reposition(true);
            _dragPanel.ResetPosition();
            _dragPanel.UpdateScrollbars(false);
        }
    }

    private void SetFilter(ReportFilterMode filter)
    {
        _filter = filter;
        if (null != _battleReportsListMediator)
        {
            _battleReportsListMediator.UpdateReports();
        }
    }

    /// <summary>
    /// Fills the battle pool in order. Attacker reports show under ALL or ATTACK and the rest under
    /// ALL or DEFENSE. Slots beyond the list's length are hidden.
    /// </summary>
    public void UpdateBattleReports(List<Belvevik.Kotr.Model.BattleReport> reports)
    {
        var reportList = reportTypes[0];

        for (int i = 0; i < REPORTS_PER_PAGE; i += 1)
        {
            if (i < reports.Count)
            {
                if (reports[i].IsAttacker)
                {
                    reportList[i].gameObject.SetActive( _filter == ReportFilterMode.ALL || _filter == ReportFilterMode.ATTACK);
                }
                else
                {
                    reportList[i].gameObject.SetActive(_filter == ReportFilterMode.ALL || _filter == ReportFilterMode.DEFENSE);
                }

                ((BattleReportListItem) reportList[i]).SetData(reports[i]);
            }
            else
            {
                reportList[i].gameObject.SetActive(false);
            }
        }

        // Asks the grid to reposition on its next update rather than immediately.
        _holder.repositionNow = true;
    }

    public void UpdateScoutReports(List<ScoutReportData> reports)
    {
        var reportList = reportTypes[1];

        for (int i = 0; i < REPORTS_PER_PAGE; i += 1)
        {
            if (i < reports.Count)
            {
                reportList[i].gameObject.SetActive(_filter == ReportFilterMode.ALL || _filter == ReportFilterMode.SCOUT);
                ((ScoutReportListItem) reportList[i]).SetData(reports[i]);
            }
            else
            {
                reportList[i].gameObject.SetActive(false);
            }
        }

        _holder.repositionNow = true;
    }

    public void CloseWithDelay()
    {
        // Invoke calls Close by name after 0.1 seconds, so renaming Close stops this from working.
        Invoke("Close", 0.1f);
    }

    private void Close()
    {
        _stateManager.HideUI(gameObject);
    }

    private void CloseClick(GameObject go)
    {
        Close();
    }

    private void BattleReportSelected(GameObject go)
    {
        GameObject reportInstance = _stateManager.InstantiateUI("BattleReport", go.GetComponent<ReportListItem>().ReportId);
        _stateManager.ShowUI(reportInstance);
    }

    private void ScoutReportSelected (GameObject go)
    {
        var data = go.GetComponent<ScoutReportListItem>();

        var reportInstance = _stateManager.InstantiateUI ("ScoutingScreen",
                                                          data.ScoutReportData.TargetId,
                                                          data.ScoutReportData.TargetName,
                                                          data.ScoutReportData);
        _stateManager.ShowUI(reportInstance);
    }

    public void InitUI(params object[] args)
    {
        if (null != _battleReportsListMediator)
        {
            _battleReportsListMediator.UpdateReports();
        }
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // Rebinds the callback's target and method to the tween group's delegate type;
        // CreateDelegate throws if the two signatures cannot bind.
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted) System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(true);
    }
    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted) System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(false);
    }
}
