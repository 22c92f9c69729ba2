/*
 * Shows one alliance member as a leaderboard row. The data class adds the member's position in the
 * alliance list to the base row data. CreateUniqueWidgets builds the extra role, location and
 * score columns and a view-on-map button. SetData and UpdateData both cast the first array element
 * to the row data and end in SetupPlusUnique, which fills the base row and then the extra labels.
 * SetupPlusUnique uses _roleWidget without a null check, so it assumes CreateUniqueWidgets has
 * already run.
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class AllianceMembersRowData : LeaderboardRowData {
    /// <summary>
    /// Index of the member in the alliance member list. Index 0 is labelled as leader, and any
    /// other value as member.
    /// </summary>
    public int allianceMembersIndex;
}

public class AllianceMembersRow : LeaderboardRow {

    /// <summary>
    /// The column widgets are created in CreateUniqueWidgets. The location and score setters skip a
    /// null widget, but the role setter does not.
    /// </summary>
    private SingleLineTextWidget _roleWidget;
    private SingleLineTextWidget _locationWidget;
    private SingleLineTextWidget _battleWidget;

    public override void Init() {
        base.Init();
        // Set after base.Init, so this value replaces whatever base.Init leaves for these rows.
        _careThatIsPlayer = false;
    }

    public override void SetData(object[] data) {
        // Setting and updating do the same work for this row type.
        UpdateData(data);
    }

    public override void UpdateData(object[] data) {
        // Only data[0] is read. An element of any other type makes the cast throw
        // InvalidCastException.
        SetupPlusUnique((AllianceMembersRowData)data[0]);
    }

    public void SetupPlusUnique(AllianceMembersRowData data) {
        Setup(data);
        // Example: index 0 yields the localized leader string, and index 3 yields the member
        // string.
        _roleWidget.SetLabelText(data.allianceMembersIndex == 0 ? "alliances_role_leader".Localize() : "alliances_role_member".Localize(), UIWidget.Pivot.Center, 116, Color.white);
        if (data.position != null && _locationWidget != null) {
            // A null position leaves the location label's previous text in place.
            _locationWidget.SetLabelText(data.position.ToFancyString(), UIWidget.Pivot.TopLeft, 116, Color.white);
        }
        if (_battleWidget != null) {
            // The score is formatted through LocalizeNumber before it is shown.
            _battleWidget.SetLabelText(data.score.LocalizeNumber(), UIWidget.Pivot.TopRight, 96, Color.white);
        }
    }

    protected override void CreateUniqueWidgets() {
        _playerLevelWidget.UseLevel = true;

        // Each column is preceded by a divider that is registered with true in both combo lists,
        // like the role and location widgets.
        GameObject divider = AddDivider();
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));
        

        _roleWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
        _roleWidget.Init(new Rect(0, 0, 130, 50), 7, -14);
        _colItems.Add(_roleWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_roleWidget.gameObject, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_roleWidget.gameObject, true));


        divider = AddDivider();
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));

        _locationWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
        _locationWidget.Init(new Rect(0, 0, 130, 50), 7, -14);
        _colItems.Add(_locationWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_locationWidget.gameObject, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_locationWidget.gameObject, true));


        divider = AddDivider();
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));


        _battleWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
        _battleWidget.Init(new Rect(0, 0, 130, 50), 7, -14);
        _colItems.Add(_battleWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_battleWidget.gameObject, true));
        // The score widget is registered true for unselected and false for selected, and the
        // button below is the reverse. These two entries are the only ones that differ between the
        // two lists.
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_battleWidget.gameObject, false));



        // The button is the last item appended to _colItems, after role, location and score.
        _buttonWidget = Utilities.InstantiatePrefab("LeaderboardButtonWidget").GetComponent<LeaderboardButtonWidget>();
        _buttonWidget.GetEventListener().onClick = OnViewOnMapClick;
        _buttonWidget.Button = LeaderboardButtonWidget.ButtonType.VIEW_ON_MAP;
        _buttonWidget.Label = "leaderboards_screen_viewmap_button".Localize();
        _colItems.Add(_buttonWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buttonWidget.gameObject, false));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buttonWidget.gameObject, true));
    }
}
