using System.Collections.Generic;
using Belvevik.Shared.Utility;
using UnityEngine;

/// <summary>
/// A row of tabs made from the prefab named TabResourceId. Tabs share the given width between the
/// start and end padding, each kept between MinTabWidth and MaxTabWidth; clicking a tab selects it
/// and raises onTabWidgetClick with the tab's id.
/// </summary>
public class DigitScrollTabsWidget : MonoBehaviour
{
	public delegate void OnTabWidgetClick(GameObject go, string id);

	public OnTabWidgetClick onTabWidgetClick;

	[SerializeField]
	private GameObject _tabParent;
	[SerializeField]
	private UIDraggablePanel _dragPanel;
	[SerializeField]
	private UIFont _tabFont;

	public string TabResourceId = "DigitTabWidget";
	public float StartEndPadding;
	public float TabPadding;
	public float TabHeight;
	public float MinTabWidth;
	public float MaxTabWidth;
	public bool CenterTabs;
	public bool ClipToFitTab = true;
	public bool AutoScrollEnabled;

	private List<DigitTabWidget> _tabs = new List<DigitTabWidget>();
	private int _selectedIndex = -1;

	public UIFont TabFont
	{
		get { return _tabFont; }
	}

	public bool DraggingEnabled
	{
		get { return _dragPanel.enabled; }
		set { _dragPanel.enabled = value; }
	}

	public int SelectedIndex
	{
		get { return _selectedIndex; }
		set
		{
			_selectedIndex = value;
			for (int i = 0; i < _tabs.Count; i++)
			{
				_tabs[i].RadioButton.isChecked = i == _selectedIndex;
			}
		}
	}

	public DigitTabData SelectedTabData
	{
		get { return _tabs[_selectedIndex].Data; }
	}

	/// <summary>
	/// Replaces the tabs with one per entry of data, laid out across width.
	/// </summary>
	public void Init(DigitTabData[] data, float width)
	{
		foreach (DigitTabWidget tab in _tabs)
		{
			Destroy(tab.gameObject);
		}
		_tabs.Clear();

		int count = data.Length;
		float tabWidth = count > 0 ? (width - 2f * StartEndPadding - (count - 1) * TabPadding) / count : 0f;
		tabWidth = Mathf.Clamp(tabWidth, MinTabWidth, MaxTabWidth);
		float rowWidth = count * tabWidth + (count - 1) * TabPadding;
		float x = CenterTabs ? -rowWidth / 2f : -width / 2f + StartEndPadding;

		for (int i = 0; i < count; i++)
		{
			DigitTabWidget tab = Utilities.InstantiatePrefab(TabResourceId, _tabParent, true).GetComponent<DigitTabWidget>();
			tab.transform.localPosition = new Vector3(x + tabWidth / 2f, 0f, 0f);
			tab.Dimensions = new Vector2(tabWidth, TabHeight);
			tab.Data = data[i];
			UIEventListener.Get(tab.gameObject).onClick -= OnTabClick;
			UIEventListener.Get(tab.gameObject).onClick += OnTabClick;
			_tabs.Add(tab);
			x += tabWidth + TabPadding;
		}
		_selectedIndex = -1;
	}

	public void UpdateTab(DigitTabData data, int index)
	{
		_tabs[index].Data = data;
	}

	private void OnTabClick(GameObject go)
	{
		int index = _tabs.FindIndex(tab => tab.gameObject == go);
		if (index < 0)
		{
			return;
		}
		SelectedIndex = index;
		if (onTabWidgetClick != null)
		{
			onTabWidgetClick(go, _tabs[index].Data.id);
		}
	}
}
