/*
 * Displays one leaderboard entry as a horizontal strip of column widgets: rank medal, rank
 * movement, player level, name and, in the base class, score and a view-on-map button. The column
 * widgets are built once, on the first Setup call, and every later Setup only rewrites their
 * contents from a LeaderboardRowData. Selection state chooses which of two visibility lists
 * (_unselectedCombo or _selectedCombo) is applied to the container before it is repositioned.
 * Subclasses can replace the trailing columns by overriding CreateUniqueWidgets.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class LeaderboardRow : MonoBehaviour, IDigitScrollWidget
{
	private IUIStateManager _stateManager;
	
	public string RowId {get; set;}
	
	[SerializeField] protected DigitWidgetContainer _row;
	[SerializeField] protected UIEventListener _eventListener;
	/// <summary>
	/// Guards widget creation so repeated Setup calls reuse the same column objects.
	/// </summary>
	protected bool _createdWidgets;

	protected RankMedalWidget _rankMedalWidget;
	protected RankMovementWidget _rankMovementWidget;
	protected PlayerLevelWidget _playerLevelWidget;
	protected SingleLineTextWidget _playerNameWidget;
	protected LeaderboardButtonWidget _buttonWidget;
	/// <summary>
	/// Each entry pairs a column object with a flag. The two lists differ only in the score and
	/// button entries: the score is flagged true when unselected and false when selected, and the
	/// button the reverse.
	/// </summary>
	protected List<DigitWidgetContainer.GameObjectBoolCombo> _unselectedCombo;
	protected List<DigitWidgetContainer.GameObjectBoolCombo> _selectedCombo;
	private SingleLineTextWidget _scoreValueWidget;

	/// <summary>
	/// Column objects in display order; AddColWidgets hands them to the container in exactly this
	/// order.
	/// </summary>
	protected List<GameObject> _colItems = new List<GameObject>();
	[SerializeField] private BoxCollider _collider;
	[SerializeField] private DigitWidgetContainerBounds _bounds;
	[SerializeField] private UISprite _selectedBg;
	[SerializeField] private Rect _playerNameRect = new Rect(0f, 0f, 236f, 50f);
	[SerializeField] private UIAtlas _divAtlas;

	/// <summary>
	/// When true, a selected player's own row keeps the unselected layout; subclasses can clear it
	/// so that row switches like any other.
	/// </summary>
	protected bool _careThatIsPlayer = true;
	private bool _playersRow;
	private MapPoint _position;
	private bool _selected;

	private void Awake()
	{
		_stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;
		// Removing before adding keeps the handlers from being attached twice.
		_eventListener.onClick -= OnRowClick;
		_eventListener.onClick += OnRowClick;
		_eventListener.onHover -= OnRowHover;
		_eventListener.onHover += OnRowHover;
	}

	public virtual void Init()
	{
		// Sizes the highlight from this object's bounds before Setup overwrites it with the
		// default data's size.
		int width = (int)gameObject.GetComponent<DigitWidgetContainerBounds>().Extents.width;
		int height = (int)gameObject.GetComponent<DigitWidgetContainerBounds>().Extents.height;
		_selectedBg.width = width;
		_selectedBg.height = height;
		Setup(new LeaderboardRowData());
	}
	
	public virtual void SetData(object[] data)
	{
		UpdateData(data);
	}

	/// <summary>
	/// Only data[0] is read and it must be a LeaderboardRowData, or the cast throws; the rest of
	/// the array is ignored.
	/// </summary>
	public virtual void UpdateData(object[] data)
	{
		Setup((LeaderboardRowData)data[0]);
	}
	
	#region events

	/// <summary>
	/// Starts at -1 until a caller assigns a position.
	/// </summary>
	private int _index = -1;
	public int Index
	{
		get{return _index;}
		set{_index = value;}
	}
	
	protected virtual void OnRowClick(GameObject go)
	{
		Selected = !Selected;
	}

	/// <summary>
	/// Hover only drives the highlight for plain unselected rows, since selected rows and the
	/// player's own row keep it on through UpdateSelectedState.
	/// </summary>
	protected virtual void OnRowHover(GameObject go, bool state)
	{
		if(!Selected && !_playersRow)
		{
			_selectedBg.gameObject.SetActive(state);
		}
	}

	public bool Selected
	{
		get{return _selected;}
		set
		{
			_selected = value;
			UpdateSelectedState();
		}
	}

	/// <summary>
	/// The player's own row always shows the highlight. A selected player's row uses the unselected
	/// list while _careThatIsPlayer is true; any other selected row uses the selected list, and
	/// unselected rows use the unselected list. The container is then repositioned so the changed
	/// visibility takes effect.
	/// </summary>
	private void UpdateSelectedState()
	{
		if(_playersRow)
		{
			_selectedBg.gameObject.SetActive(true);
		}
		else
		{
			_selectedBg.gameObject.SetActive(Selected);
		}

		if (Selected)
		{
			if (_playersRow && _careThatIsPlayer)
			{
				_row.SetWidgetsActive(_unselectedCombo, false);
			}
			else
			{
				_row.SetWidgetsActive(_selectedCombo, false);
			}
		}
		else
		{
			_row.SetWidgetsActive(_unselectedCombo, false);
		}

		RefreshLayout();
	}

	#endregion events
	
	#region rendering
	protected void Setup(LeaderboardRowData data)
	{
		RowId = data.rowId;
		// The row's origin is its top-left corner and it extends downward, so the collider centre
		// is offset by half the size; for example, 500 by 50 gives a centre of (250, -25).
		_collider.size = new Vector3(data.width, data.height, 0);
		_collider.center = new Vector3(data.width*0.5f, data.height*-0.5f, -10);
		_bounds.Extents = new Rect(0, 0, data.width, data.height);
		_selectedBg.width = data.width;
		_selectedBg.height = data.height;

		// Setup runs on every data update, so the callback is removed first to avoid stacking
		// duplicates.
		_eventListener.onClick -= data.clickCallback;
		_eventListener.onClick += data.clickCallback;
		
		if (!_createdWidgets)
		{
			// Empties the container before the first build; creation order decides column order.
			Clear();
			CreateCommonWidgets();
			CreateUniqueWidgets();
			
			_createdWidgets = true;
			AddColWidgets();
			// Runs with the previous _playersRow and selection values; the Selected assignment
			// below applies the new ones.
			UpdateSelectedState();
		}
		
		_position = data.position;
		// Must be assigned before Selected, because the Selected setter reads it in
		// UpdateSelectedState.
		_playersRow = data.playersRow;
		Selected = data.selected;
		
		_rankMedalWidget.SetRank(data.rankNumber, data.rewardBracket);
		_rankMovementWidget.SetMovement(data.movement);
		
		if(_playerLevelWidget != null)
		{
			// The sigil takes precedence over the user ID. SetData is skipped when the widget
			// already holds the same ID, and the widget is hidden when both are empty.
			if (!string.IsNullOrEmpty(data.sigil))
			{
				if (!data.sigil.Equals(_playerLevelWidget.SigilUserId))
				{
					_playerLevelWidget.SetData(data.level, data.sigil, data.canAttack);
				}
				_playerLevelWidget.Show();
			}
			else if (!string.IsNullOrEmpty(data.userID))
			{
				if (!data.userID.Equals(_playerLevelWidget.SigilUserId))
				{
					_playerLevelWidget.SetData(data.level, data.userID, data.canAttack);
				}
				_playerLevelWidget.Show();
			}
			else
			{
				_playerLevelWidget.Hide();
			}
		}
		
		_playerNameWidget.SetLabelText(data.playerName, UIWidget.Pivot.TopLeft, _playerNameWidget.MaxWidthFromBounds, Color.white);

		// _scoreValueWidget is private and is only created by the base CreateUniqueWidgets, so an
		// override that skips it leaves it null here.
		if (_scoreValueWidget != null)
		{
			_scoreValueWidget.SetLabelText(L10NUtils.LocalizeNumber(data.score), UIWidget.Pivot.TopRight, 96, Color.white);
		}
	}
	
	protected void OnViewOnMapClick(GameObject go)
	{
		// Without a position the click does nothing; otherwise the map is shown and the
		// leaderboards screen is hidden.
		if(_position != null)
		{
			ClientSingleton.ShowMapPoint(_position);
			_stateManager.HideUI(_stateManager.GetFromStack("LeaderboardsScreen"));
		}
	}

	#endregion rendering
	
	#region setup

	protected void AddColWidgets()
	{
		_row.AddWidgetsInOrder(_colItems);
	}
	
	/// <summary>
	/// Tints the divider white at 15% opacity and adds it to _colItems; it is returned so the
	/// caller can add it to both visibility lists.
	/// </summary>
	protected GameObject AddDivider()
	{		
		var div = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
		div.SpriteAtlas = _divAtlas;
		div.SpriteColor = new Color(1f, 1f, 1f, 0.15f);
		div.SizePixelSize(2, 32, true, 20, Divider.FivePointPivot.Center);
		_colItems.Add(div.gameObject);
		return div.gameObject;
	}
	
	protected void CreateCommonWidgets()
	{			
		// Fresh lists are created here, so the entries added next define the whole layout.
		_unselectedCombo = new List<DigitWidgetContainer.GameObjectBoolCombo>();
		_selectedCombo = new List<DigitWidgetContainer.GameObjectBoolCombo>();
		
		var paddingWidget = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
		// Leading spacer, five units wide.
		paddingWidget.PaddingWidthHeight = new Vector2(5, 50);
		_colItems.Add(paddingWidget.gameObject);
		_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(paddingWidget.gameObject, true));
		_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(paddingWidget.gameObject, true));
		
		//rank/medal widget
		_rankMedalWidget = Utilities.InstantiatePrefab("RankMedalWidget").GetComponent<RankMedalWidget>();
		_colItems.Add(_rankMedalWidget.gameObject);
		_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rankMedalWidget.gameObject, true));
		_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rankMedalWidget.gameObject, true));
	
		//divider
		GameObject div = AddDivider();
		_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(div, true));
		_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(div, true));
		
		//rankmovement widget
		_rankMovementWidget = Utilities.InstantiatePrefab("RankMovementWidget").GetComponent<RankMovementWidget>();
		_colItems.Add(_rankMovementWidget.gameObject);
		_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rankMovementWidget.gameObject, true));
		_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rankMovementWidget.gameObject, true));

		//divider
		GameObject div2 = AddDivider();
		_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(div2, true));
		_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(div2, true));
						
		_playerLevelWidget = Utilities.InstantiatePrefab("PlayerLevelWidget").GetComponent<PlayerLevelWidget>();
		_playerLevelWidget.SetData(0, string.Empty, true);
		_colItems.Add(_playerLevelWidget.gameObject);
		_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerLevelWidget.gameObject, true));
		_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerLevelWidget.gameObject, true));

		//divider
		GameObject div3 = AddDivider();
		_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(div3, true));
		_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(div3, true));

		_playerNameWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
		_playerNameWidget.Init(_playerNameRect, 7, -14);
		_colItems.Add(_playerNameWidget.gameObject);
		_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerNameWidget.gameObject, true));
		_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerNameWidget.gameObject, true));
	}
	
	/// <summary>
	/// Adds a divider, the score and the view-on-map button, which appear only in the selected
	/// layout. The button's click handler is assigned rather than added, replacing any handler
	/// already there.
	/// </summary>
	protected virtual void CreateUniqueWidgets()
	{
		_playerLevelWidget.UseLevel = true;
		
		GameObject div = AddDivider();
		_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(div, true));
		_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(div, true));

		_scoreValueWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
		_scoreValueWidget.Init(new Rect(0f, 0f, 105f, 50f), 7, -14);
		_colItems.Add(_scoreValueWidget.gameObject);
		_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_scoreValueWidget.gameObject, true));
		_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_scoreValueWidget.gameObject, false));
		_buttonWidget = Utilities.InstantiatePrefab("LeaderboardButtonWidget").GetComponent<LeaderboardButtonWidget>();
		_buttonWidget.Button = LeaderboardButtonWidget.ButtonType.VIEW_ON_MAP;
		_buttonWidget.Label = L10NUtils.Localize("leaderboards_screen_viewmap_button");
		_buttonWidget.GetEventListener().onClick = OnViewOnMapClick;
		_colItems.Add(_buttonWidget.gameObject);
		_unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buttonWidget.gameObject, false));
		_selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buttonWidget.gameObject, true));
	}

	//row might need to be refreshed before being displayed
	public void RefreshLayout()
	{
		_row.ForceReposition(false);
	}

	public void Clear()
	{
		_row.ClearWidgets();
	}
	
	#endregion setup
}
