using UnityEngine;

/// <summary>
/// The tutorial's cinematic window: shows the advisor's page for a state, and when the player
/// dismisses it records that state as the last one completed, which the tutorial tree waits for.
/// </summary>
public class TutorialWindow : MonoBehaviour
{
	public enum TutorialWindowState
	{
		TWS_NONE,
		TWS_WELCOME,
		TWS_WELCOME_1,
		TWS_BUILDINGS,
		TWS_RECRUIT,
		TWS_ORCS,
		TWS_MEREK,
		TWS_MEREK_ATTACKING,
		TWS_END_TUTORIAL
	}

	public static TutorialWindowState LastCompletedState = TutorialWindowState.TWS_NONE;

	[SerializeField] GameObject _continueButton;

	TutorialWindowState _state = TutorialWindowState.TWS_NONE;

	void Start()
	{
		UIEventListener.Get(_continueButton).onClick += OnContinueClick;
	}

	public void Show(TutorialWindowState state)
	{
		_state = state;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	void OnContinueClick(GameObject go)
	{
		LastCompletedState = _state;
	}
}
