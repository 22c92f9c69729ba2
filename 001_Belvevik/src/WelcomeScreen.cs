/*
 * Shows one of three tutorial screens, picked by the state passed to InitUI, which sets the title,
 * the body text and which of the two buttons is visible. Both buttons share HandleButtonPressed,
 * which acts on the stored state. The welcome screen sends a funnel metric and hides itself, the
 * play screen just hides, and the settlement screen asks Startup to load the game.
 */
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Events;

public class WelcomeScreen : MonoBehaviour, IUIManaged
{
	[SerializeField]
	private UILabel _titleText;

	[SerializeField]
	private UIImageButton _continueButton;

	[SerializeField]
	private UIImageButton _playButton;

	[SerializeField]
	private UILabel _bodyText;

	private WelcomeScreenState _state;
	private IUIStateManager _stateManager;
	private MetricsManager _metricsManager;

	public enum WelcomeScreenState
	{
		WSS_WELCOME,
		WSS_GO_TO_SETTLEMENT,
		WSS_PLAY
	}

	private void Awake()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
		_metricsManager = ClientSingleton.Instance.MetricsManager;
		UIEventListener.Get(_continueButton.gameObject).onClick += HandleButtonPressed;
		UIEventListener.Get(_playButton.gameObject).onClick += HandleButtonPressed;
	}

	private void HandleButtonPressed(GameObject go)
	{
		switch (_state)
		{
		case WelcomeScreenState.WSS_WELCOME:
			_metricsManager.SendMetricsEvent("funnel.fte.tutorial_welcome_dismissed", new object[0]);
			_stateManager.HideUI(gameObject);
			break;
		case WelcomeScreenState.WSS_PLAY:
			_stateManager.HideUI(gameObject);
			break;
		// This case does not hide the screen; it stays up while the game load is requested.
		case WelcomeScreenState.WSS_GO_TO_SETTLEMENT:
			Startup.TriggerRequestToLoadGame();
			break;
		}
	}

	public void InitUI(params object[] args)
	{
		// args[0] must hold the state as a boxed int or enum value; an empty array throws. The
		// state stays in force for every button press until the next InitUI call.
		_state = (WelcomeScreenState)(int)args[0];
		switch (_state)
		{
		case WelcomeScreenState.WSS_WELCOME:
			_titleText.text = L10NUtils.Localize("tut_welcome_title");
			_bodyText.text = L10NUtils.Localize("tut_welcome_body");
			_playButton.gameObject.SetActive(false);
			_continueButton.gameObject.SetActive(true);
			break;
		case WelcomeScreenState.WSS_GO_TO_SETTLEMENT:
			_titleText.text = L10NUtils.Localize("tut_end_title");
			_bodyText.text = L10NUtils.Localize("tut_end_body");
			_playButton.gameObject.SetActive(false);
			_continueButton.gameObject.SetActive(true);
			break;
		case WelcomeScreenState.WSS_PLAY:
			_titleText.text = L10NUtils.Localize("tut_end_title_2");
			_bodyText.text = L10NUtils.Localize("tut_end_body_2");
			_playButton.gameObject.SetActive(true);
			_continueButton.gameObject.SetActive(false);
			break;
		}
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
	}

	public void HideUI(OnAnimationCompleted callback)
	{
	}
}
