/*
 * Manages a three-tab screen (recruitment, equipment, assignment) above two instantiated panels.
 * Awake builds the tab bar and panels, and InitUI creates the mediators. ShowUI and HideUI play
 * the show/hide tween, and HideUI also resets the mediators. Tab clicks set CurrentViewMode, which
 * toggles panel visibility and raises a view-mode event when the mode changes. The assignment tab
 * reuses the recruit panel.
 */
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Top level manager for what is displayed when you tap on the 'Militia' building
/// </summary>
[RequireComponent(typeof(CachedUIMediatorManager))]
public class MilitaryScreen : MonoBehaviour, IUIManaged
{
	public enum View
	{
		RECRUITMENT,
		EQUIPMENT,
		ASSIGNMENT
	}

	[SerializeField]
	private UISprite _bg;
	[SerializeField]
	private UIImageButton _closeButton;
	[SerializeField]
	private PrefabInstantiator _tabHolder;
	[SerializeField]
	private PrefabInstantiator _recruitGroup;
	[SerializeField]
	private PrefabInstantiator _equipGroup;
	[SerializeField]
	private TweenGroup _showHideTween;

	private IUIStateManager _stateManager;
	private CachedUIMediatorManager _mediatorManager;
	private DigitScrollTabsWidget _tabWidget;

	private RecruitPanel _recruitPanel;
	private EquipmentResearchPanel _equipPanel;

	private View _viewMode;

	/// <summary>
	/// An unchanged value does nothing: no event fires and the panels are not refreshed.
	/// </summary>
	public View CurrentViewMode
	{
		get
		{
			return _viewMode;
		}
		set
		{
			if(_viewMode != value)
			{
				_viewMode = value;
				UpdateViewActiveState();
				MilitaryScreenEvent.TriggerOnViewModeChanged(_viewMode);
			}
		}
	}

	void Awake()
	{
		UIEventListener.Get(_closeButton.gameObject).onClick -= OnCloseClick;
		UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;

		// RequireComponent guarantees this manager is on the same GameObject.
		_mediatorManager = gameObject.GetComponent<CachedUIMediatorManager>();
		_stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;

		_tabWidget = _tabHolder.InstantiatePrefab<DigitScrollTabsWidget>();

		// Tab ids are the enum names, and labels come from keys built from the lowercased name.
		// For example, EQUIPMENT gives the id "EQUIPMENT" and the key "military_screen_equipment".
		DigitTabData[] tabData = new DigitTabData[3];

		tabData[0].id = View.RECRUITMENT.ToString();
		tabData[0].label = L10NUtils.Localize(string.Format("military_screen_{0}",View.RECRUITMENT.ToString().ToLower()));

		tabData[1].id = View.EQUIPMENT.ToString();
		tabData[1].label = L10NUtils.Localize(string.Format("military_screen_{0}",View.EQUIPMENT.ToString().ToLower()));

		tabData[2].id = View.ASSIGNMENT.ToString();
		tabData[2].label = L10NUtils.Localize(string.Format("military_screen_{0}",View.ASSIGNMENT.ToString().ToLower()));


		_tabWidget.StartEndPadding = 215;
		_tabWidget.TabPadding = 5;
		_tabWidget.TabHeight = 40;
		_tabWidget.MinTabWidth = 130;
		_tabWidget.MaxTabWidth = 130;

		_tabWidget.onTabWidgetClick -= OnTabClick;
		_tabWidget.onTabWidgetClick += OnTabClick;

		_tabWidget.CenterTabs = false;
		_tabWidget.Init(tabData,890);
		_tabWidget.DraggingEnabled = false;

		_recruitPanel = _recruitGroup.InstantiatePrefab<RecruitPanel>();
		_equipPanel = _equipGroup.InstantiatePrefab<EquipmentResearchPanel>();

		_mediatorManager.InitWidgetList();
	}
	
	public void InitUI(object[] args)
	{
		_mediatorManager.CreateMediators();
	}

	/// <summary>
	/// callback must not be null, since its Target and Method are read. It replaces any earlier
	/// onFinished handler rather than being added to it.
	/// </summary>
	public void ShowUI(OnAnimationCompleted callback)
	{
		_showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideTween.Play(true);
		_tabWidget.SelectedIndex = 0;
		CurrentViewMode = View.RECRUITMENT;
		// _viewMode starts as RECRUITMENT, the enum's first value. On a first show, or a reshow
		// already in recruitment, the setter changes nothing, so this call sets the panels anyway.
		UpdateViewActiveState();
	}
	
	public void HideUI(OnAnimationCompleted callback)
	{
		_showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideTween.Play(false);
		_mediatorManager.ResetMediators();
	}

	private void UpdateViewActiveState()
	{
		// we always want the recruitment panel active when showing the assignment tab.
		_recruitPanel.gameObject.SetActive(_viewMode == View.RECRUITMENT || _viewMode == View.ASSIGNMENT);
		_equipPanel.gameObject.SetActive(_viewMode == View.EQUIPMENT);
	}

	private void OnCloseClick(GameObject go)
	{
		_stateManager.HideUI(gameObject);
	}

	private void OnTabClick(GameObject go, string id)
	{
		// Any id other than the recruitment or equipment name falls through to ASSIGNMENT.
		bool doRecruit = id.Equals(View.RECRUITMENT.ToString());
		bool doEquipment = id.Equals(View.EQUIPMENT.ToString());

		if
			(doRecruit)
		{
			CurrentViewMode = View.RECRUITMENT;
		}
		else if (doEquipment)
		{
			CurrentViewMode = View.EQUIPMENT;
		}
		else
		{
			CurrentViewMode = View.ASSIGNMENT;
		}
	}
}
