using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Grid of the troops in the pool, one button each with its count, plus an empty button (unit 0)
/// that clears a slot. A click asks the registered callback; when it answers true the clicked unit
/// becomes the selected one. Units the commander's level does not allow are greyed out.
/// </summary>
public class TroopSelector : MonoBehaviour
{
	public delegate bool OnUnitClick(int unitId);

	[SerializeField]
	private UISprite _background;
	[SerializeField]
	private UIGrid _grid;
	[SerializeField]
	private StatusButton _emptyButton;

	private OnUnitClick _onUnitClick;
	private List<int> _commandableUnits = new List<int>();
	private Dictionary<int, StatusButton> _buttons = new Dictionary<int, StatusButton>();
	private int _selectedUnitId;

	public Vector2 OffsetFromBackground { get; set; }

	void Awake()
	{
		_emptyButton.onClick -= OnButtonClick;
		_emptyButton.onClick += OnButtonClick;
	}

	public void SetGridWidth(int width)
	{
		_background.width = width;
		_grid.transform.localPosition = new Vector3(OffsetFromBackground.x, -OffsetFromBackground.y, 0f);
	}

	public void RegisterUnitClick(OnUnitClick callback)
	{
		_onUnitClick = callback;
	}

	public void SetCommandableUnits(List<int> unitIds)
	{
		_commandableUnits = unitIds;
		foreach (KeyValuePair<int, StatusButton> pair in _buttons)
		{
			pair.Value.SetImageColor(IsTroopCommandable(pair.Key) ? Color.white : Color.grey);
		}
	}

	public bool IsTroopCommandable(int unitId)
	{
		return _commandableUnits.Contains(unitId);
	}

	/// <summary>
	/// Shows each unit of the pool with its count, adding buttons for units not seen before.
	/// </summary>
	public void ModelUpdate(List<UnitInfo> troopPool)
	{
		foreach (UnitInfo unit in troopPool)
		{
			StatusButton button;
			if (!_buttons.TryGetValue(unit.Id, out button))
			{
				button = Utilities.InstantiatePrefab("StatusButton", _grid.gameObject, true).GetComponent<StatusButton>();
				button.name = unit.Id.ToString();
				button.SetImageSprite("troop_icon_" + unit.Id);
				button.onClick += OnButtonClick;
				_buttons[unit.Id] = button;
			}
			button.SetBottomText(L10NUtils.LocalizeNumber(unit.Count));
			button.SetImageColor(IsTroopCommandable(unit.Id) ? Color.white : Color.grey);
		}
		_grid.Reposition();
		SelectUnit(_selectedUnitId);
	}

	public void SelectUnit(int unitId)
	{
		_selectedUnitId = unitId;
		_emptyButton.Selected = unitId == 0;
		foreach (KeyValuePair<int, StatusButton> pair in _buttons)
		{
			pair.Value.Selected = pair.Key == unitId;
		}
	}

	private void OnButtonClick(GameObject go)
	{
		int unitId = go == _emptyButton.gameObject ? 0 : int.Parse(go.name);
		if (_onUnitClick != null && _onUnitClick(unitId))
		{
			SelectUnit(unitId);
		}
	}
}
