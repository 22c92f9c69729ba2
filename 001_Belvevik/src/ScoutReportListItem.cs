/*
 * List item for one scout report. SetData shows whether the scout was detected and marks the item
 * unseen when no PlayerPrefs entry exists under "SR_" plus the scout time. It passes the target
 * and level to the base Setup and keeps the report for ReportsList's click handler.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Belvevik.Kotr.Context;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.Scouting;

public class ScoutReportListItem : ReportListItem
{
    [SerializeField]
    private UILabel _attackTypeOutcome;

    [SerializeField]
    private UILabel _scoutLevel;

    private string _userID;
    private ScoutReportData _report;

    public ScoutReportData ScoutReportData
    {
        get
        {
            return _report;
        }
        protected set
        {
            _report = value;
        }
    }

    public void SetData (ScoutReportData report)
    {
        string resId = "scoutreport";
        _attackTypeOutcome.text = report.Spotted ? L10NUtils.Localize ("scout_report_list_detected") : L10NUtils.Localize("scout_report_list_undetected");
        // PlayerPrefs.GetString returns an empty string for a missing key, so any stored non-empty
        // value counts as seen.
        var hasNotBeenSeen = string.IsNullOrEmpty (PlayerPrefs.GetString ("SR_" + report.ScoutTime.ToString ()));

        Setup (resId, ReportType.ScoutListItem, false, report.TargetId, report.TargetName, report.PlayerLevel, report.ScoutTime, hasNotBeenSeen);

        ScoutReportData = report;
    }
}
