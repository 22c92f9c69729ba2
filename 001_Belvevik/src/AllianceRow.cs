/*
 * Draws one alliance as a leaderboard row, adding size, realms-held, shrines and battle-score
 * columns and a view-members button to LeaderboardRow. CreateUniqueWidgets builds these widgets
 * once and registers each column and button in _colItems, the dividers and columns in both the
 * unselected and selected combos. SetData and UpdateData both pass the row's AllianceRowData
 * through SetupPlusUnique, which fills the labels. A click on the button calls the stored callback
 * with RowId, but only after the data reports that alliance info has arrived.
 */
using UnityEngine;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class AllianceRow : LeaderboardRow {

/// <summary>
/// Assigned in CreateUniqueWidgets, which has to run before SetupPlusUnique writes their labels.
/// </summary>
private SingleLineTextWidget _sizeWidget;
private SingleLineTextWidget _realmsHeldWidget;
private SingleLineTextWidget _realmsTimeWidget;
private SingleLineTextWidget _shrinesWidget;
private SingleLineTextWidget _battleWidget;

private LeaderboardsScreen.OnViewMembersPressedDelegate _viewMembersCallback;
/// <summary>
/// Copied from the data on every update and checked by ViewMembersClicked.
/// </summary>
private bool _gotAllianceInfo;

public AllianceRow() { }

public override void Init() {
base.Init();
// Set after base.Init so the base value is overridden.
_careThatIsPlayer = false;
}

/// <summary>
/// The first data and later updates take the same path.
/// </summary>
public override void SetData(object[] data) {
UpdateData(data);
}

public override void UpdateData(object[] data) {
// data[0] must be an AllianceRowData; any other type makes the cast throw InvalidCastException.
SetupPlusUnique((AllianceRowData)data[0]);
}

private void SetupPlusUnique(AllianceRowData data) {
Setup(data);
_viewMembersCallback = data.viewMembersCallback;
// The localized size text is used as a format string, with currentSize and maxSize as its two
// arguments.
_sizeWidget.SetLabelText(string.Format(L10NUtils.Localize("leaderboards_alliance_size"), data.currentSize, data.maxSize), UIWidget.Pivot.Center, 77, Color.white);
_realmsHeldWidget.SetLabelText(L10NUtils.LocalizeNumber(data.realmsHeld), UIWidget.Pivot.Center, 77, Color.white);
_shrinesWidget.SetLabelText(L10NUtils.LocalizeNumber(data.shinesHeld), UIWidget.Pivot.Center, 77, Color.white);
// The battle score is right-aligned in a 96-wide label, where the other columns are centred in 77.
_battleWidget.SetLabelText(L10NUtils.LocalizeNumber(data.score), UIWidget.Pivot.TopRight, 96, Color.white);
_gotAllianceInfo = data.gotAllianceInfo;
}

/// <summary>
/// Does nothing without a callback or before alliance info has arrived, so a placeholder row cannot
/// request its member list.
/// </summary>
private void ViewMembersClicked(GameObject button) {
if (_viewMembersCallback != null && _gotAllianceInfo) {
_viewMembersCallback(RowId);
}
}

/// <summary>
/// Widgets are added in column order: divider, size, divider, realms, divider, shrines, divider,
/// battle score, button. The combo flag differs between states only for the battle score (true when
/// unselected, false when selected) and the button (the reverse).
/// </summary>
protected override void CreateUniqueWidgets() {
_playerLevelWidget.UseLevel = false;

//divider
GameObject divider = AddDivider();
// Dividers go into both combos but not into _colItems.
_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));
_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));

//size
_sizeWidget = (Utilities.InstantiatePrefab("SingleLineTextWidget")).GetComponent<SingleLineTextWidget>();
_sizeWidget.Init(new Rect(0, 0, 80, 50), 7, -14);
_colItems.Add(_sizeWidget.gameObject);
_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_sizeWidget.gameObject, true));
_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_sizeWidget.gameObject, true));

//divider
divider = AddDivider();
_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));
_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));

//realmsHeld
_realmsHeldWidget = (Utilities.InstantiatePrefab("SingleLineTextWidget")).GetComponent<SingleLineTextWidget>();
_realmsHeldWidget.Init(new Rect(0, 0, 80, 50), 7, -14);
_colItems.Add(_realmsHeldWidget.gameObject);
_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_realmsHeldWidget.gameObject, true));
_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_realmsHeldWidget.gameObject, true));

//divider
divider = AddDivider();
_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));
_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));

//shrines
_shrinesWidget = (Utilities.InstantiatePrefab("SingleLineTextWidget")).GetComponent<SingleLineTextWidget>();
_shrinesWidget.Init(new Rect(0, 0, 80, 50), 7, -14);
_colItems.Add(_shrinesWidget.gameObject);
_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_shrinesWidget.gameObject, true));
_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_shrinesWidget.gameObject, true));

//divider
divider = AddDivider();
_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));
_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));

//battleScore
_battleWidget = (Utilities.InstantiatePrefab("SingleLineTextWidget")).GetComponent<SingleLineTextWidget>();
// At 105 wide, the battle column is wider than the 80-wide text columns.
_battleWidget.Init(new Rect(0, 0, 105, 50), 7, -14);
_colItems.Add(_battleWidget.gameObject);
_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_battleWidget.gameObject, true));
_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_battleWidget.gameObject, false));

//view members button
_buttonWidget = (Utilities.InstantiatePrefab("LeaderboardButtonWidget")).GetComponent<LeaderboardButtonWidget>();
_buttonWidget.Button = LeaderboardButtonWidget.ButtonType.VIEW_MEMBERS;
_buttonWidget.Label = L10NUtils.Localize("leaderboards_screen_members_button");
// The click is hooked before the row has any data; ViewMembersClicked checks the callback when the
// click happens.
_buttonWidget.GetEventListener().onClick += ViewMembersClicked;
_colItems.Add(_buttonWidget.gameObject);
_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buttonWidget.gameObject, false));
_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buttonWidget.gameObject, true));
}
}
