/*
 * Defines row data and a row view for alliances on a tournament leaderboard. The data adds a
 * view-members callback and the current and maximum size to the base row fields. The row builds
 * its extra columns once in CreateUniqueWidgets, then SetData and UpdateData both fill those
 * columns through SetupPlusUnique. The view-members button passes the row id to the stored
 * callback.
 */
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// The data for a row of the leaderboard table for the tournament alliance screen.
/// </summary>
public class TournamentAllianceRowData : LeaderboardRowData
{
  public LeaderboardsScreen.OnViewMembersPressedDelegate viewMembersCallback = null;
  public int currentSize = 0;
  public int maxSize = 0;
}

/// <summary>
/// Represents a single row within the leaderboard
/// </summary>
public class TournamentAllianceRow : LeaderboardRow
{
  private LeaderboardsScreen.OnViewMembersPressedDelegate _viewMembersCallback = null;
  private SingleLineTextWidget _sizeWidget = null;
  private SingleLineTextWidget _battleWidget = null;

  public override void Init()
  {
    base.Init();
    this._careThatIsPlayer = false;
  }

  public override void SetData(object[] data)
  {
    this.UpdateData(data);
  }

	public override void UpdateData(object[] data)
	{
		// The cast requires element 0 of every data array to be a TournamentAllianceRowData, and
		// any other row data throws an InvalidCastException.
		SetupPlusUnique((TournamentAllianceRowData) data[0]);
	}

  private void SetupPlusUnique(TournamentAllianceRowData data)
  {
    this.Setup(data);
    // The callback is kept for ViewMembersClicked, and a null callback makes the button do
    // nothing.
    this._viewMembersCallback = data.viewMembersCallback;
    // The localized size text is a format string that is filled with the current and maximum size,
    // for example 12 of 30 members.
    this._sizeWidget.SetLabelText(string.Format("leaderboards_alliance_size".Localize(), data.currentSize, data.maxSize), UIWidget.Pivot.Center, 77, Color.white);
    this._battleWidget.SetLabelText(data.score.LocalizeNumber(), UIWidget.Pivot.TopRight, 96, Color.white);
  }

  private void ViewMembersClicked(GameObject button)
  {
    if (this._viewMembersCallback != null)
    {
      this._viewMembersCallback(this.RowId);
    }
  }

  /// <summary>
  /// Creates widgets that are unique to this leaderboard - this is called from Awake
  /// </summary>
  protected override void CreateUniqueWidgets()
  {
    // remove the rank image and level band
    this._playerLevelWidget.UseLevel = false;

    // divider
    GameObject divider = this.AddDivider();
    // Each column goes into both combo lists, with its own flag for the unselected state and its
    // own flag for the selected state.
    this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));
    this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));

    // the size widget widget
    this._sizeWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
    // The size column is 80 wide, with its label placed 7 right and 14 down inside the bounds.
    this._sizeWidget.Init(new Rect(0f, 0f, 80f, 50f), 7, -14);
    this._colItems.Add(this._sizeWidget.gameObject);
    this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._sizeWidget.gameObject, true));
    this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._sizeWidget.gameObject, true));

    // divider
    divider = this.AddDivider();
    this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));
    this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider, true));
    
    // the battle widget widget
    this._battleWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
    this._battleWidget.Init(new Rect(0f, 0f, 105f, 50f), 7, -14);
    this._colItems.Add(this._battleWidget.gameObject);
    this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._battleWidget.gameObject, true));
    // The score and the button carry opposite flags in the two lists: true and false when
    // unselected, false and true when selected.
    this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._battleWidget.gameObject, false));

    // view button
    this._buttonWidget = Utilities.InstantiatePrefab("LeaderboardButtonWidget").GetComponent<LeaderboardButtonWidget>();
    this._buttonWidget.Button = LeaderboardButtonWidget.ButtonType.VIEW_MEMBERS;
    this._buttonWidget.Label = "leaderboards_screen_members_button".Localize();
    // A click goes to ViewMembersClicked, which forwards this row's RowId.
    this._buttonWidget.GetEventListener().onClick += this.ViewMembersClicked;
    this._colItems.Add(this._buttonWidget.gameObject);
    this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._buttonWidget.gameObject, false));
    this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._buttonWidget.gameObject, true));
  }
}
