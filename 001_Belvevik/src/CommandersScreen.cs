using UnityEngine;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI.API;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Client.Events;

/// <summary>
/// The commanders screen: the roster panel in ROSTER mode, the army panel in the army management
/// modes. Modes change through CommandersScreenEvent.TriggerSetScreenMode; a change asked with
/// recordHistory pushes the mode left behind, which the state manager's back step restores.
/// Switching commander with unsaved army changes asks first.
/// </summary>
public class CommandersScreen : MonoBehaviour, IUIManaged
{
	public static readonly string RES_ID = "CommandersScreen";

	public enum ScreenMode
	{
		ROSTER,
		ARMY_MANAGEMENT,
		ARMY_MANAGEMENT_EDIT_TROOPS,
		ARMY_MANAGEMENT_EDIT_EQUIP
	}

	[SerializeField]
	private PrefabInstantiator _rosterHolder;
	[SerializeField]
	private PrefabInstantiator _armyHolder;
	[SerializeField]
	private UIImageButton _closeButton;
	[SerializeField]
	private TweenGroup _showHideTween;

	private IUIStateManager _stateManager;
	private CommanderRosterPanel _rosterPanel;
	private CommanderArmyPanel _armyPanel;
	private ScreenMode _mode = ScreenMode.ROSTER;
	private int _pendingCommanderId;

	void Awake()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
		UIEventListener.Get(_closeButton.gameObject).onClick -= OnCloseClick;
		UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;

		_rosterPanel = _rosterHolder.InstantiatePrefab<CommanderRosterPanel>();
		_armyPanel = _armyHolder.InstantiatePrefab<CommanderArmyPanel>();
		_armyPanel.onCommanderSwitch -= OnCommanderSwitch;
		_armyPanel.onCommanderSwitch += OnCommanderSwitch;

		CommandersScreenEvent.OnSetScreenModeDelegate -= SetScreenMode;
		CommandersScreenEvent.OnSetScreenModeDelegate += SetScreenMode;
		UIStateManagerEvents.OnScreenHistoryStateChangeDelegate -= OnHistoryStateChange;
		UIStateManagerEvents.OnScreenHistoryStateChangeDelegate += OnHistoryStateChange;
	}

	void OnDestroy()
	{
		CommandersScreenEvent.OnSetScreenModeDelegate -= SetScreenMode;
		UIStateManagerEvents.OnScreenHistoryStateChangeDelegate -= OnHistoryStateChange;
	}

	/// <summary>
	/// args[0], when given, is a CommanderScreenArgs naming the mode and the commander to show.
	/// </summary>
	public void InitUI(params object[] args)
	{
		// Every mediated widget below (the two panels, the equipment lists inside them) gets its mediator.
		foreach (IMediatedWidget widget in GetComponentsInChildren<IMediatedWidget>(true))
		{
			widget.InitWidgetMediator();
		}

		if (args != null && args.Length > 0 && args[0] is CommanderScreenArgs)
		{
			CommanderScreenArgs screenArgs = (CommanderScreenArgs)args[0];
			SetScreenMode(screenArgs.mode, false, screenArgs);
		}
		else
		{
			SetScreenMode(ScreenMode.ROSTER, false);
		}
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
		_showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideTween.Play(true);
	}

	public void HideUI(OnAnimationCompleted callback)
	{
		_showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideTween.Play(false);
		foreach (IMediatedWidget widget in GetComponentsInChildren<IMediatedWidget>(true))
		{
			widget.DestroyWidgetMediator();
		}
	}

	private void SetScreenMode(ScreenMode mode, bool recordHistory, params object[] args)
	{
		if (recordHistory)
		{
			_stateManager.PushTopmostScreenState(new HistoryState((int)_mode));
		}
		_mode = mode;
		_rosterPanel.gameObject.SetActive(mode == ScreenMode.ROSTER);
		_armyPanel.gameObject.SetActive(mode != ScreenMode.ROSTER);
		CommandersScreenEvent.TriggerOnScreenModeChanged(mode, args);
	}

	/// <summary>
	/// A state taken off this screen's history brings back the mode it recorded.
	/// </summary>
	private void OnHistoryStateChange(string resourceId, bool added, HistoryState oldState, HistoryState newState, int stateSizeRemaining)
	{
		if (!added && resourceId == RES_ID && oldState.IsValid())
		{
			SetScreenMode((ScreenMode)oldState.id, false);
		}
	}

	private void OnCommanderSwitch(int commanderId)
	{
		if (_armyPanel.CurrentCommanderId != 0 && _armyPanel.HasArmyChanged)
		{
			_pendingCommanderId = commanderId;
			GameObject popup = _stateManager.InstantiateUI("ConfirmCancelArmyChanges",
				new ConfirmCancelArmyChanges.HandlePopupDelegate(OnDiscardChangesAnswer), "commander_army_discard_changes");
			_stateManager.ShowUI(popup);
		}
		else
		{
			_armyPanel.SwitchCommander(commanderId);
		}
	}

	private void OnDiscardChangesAnswer(bool yes)
	{
		if (yes)
		{
			_armyPanel.Reset();
			_armyPanel.SwitchCommander(_pendingCommanderId);
		}
		else
		{
			_armyPanel.DontSwitchCommander();
		}
	}

	private void OnCloseClick(GameObject go)
	{
		_stateManager.HideUI(gameObject);
	}
}
