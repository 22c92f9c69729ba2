using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using UnityEngine;

/// <summary>
/// The tutorial's overlay in a scene: the cinematic window, the click marker with its arrow and
/// circle, the input blockers and the skip button. It registers itself with the tutorial manager,
/// which drives it.
/// </summary>
public class TutorialHolder : MonoBehaviour
{
	[SerializeField] TutorialWindow _tutorialWindow;
	[SerializeField] GameObject _clickMarker;
	[SerializeField] GameObject _clickCircle;
	[SerializeField] GameObject _arrow;
	[SerializeField] GameObject _blockers;
	[SerializeField] GameObject _allInputBlocker;
	[SerializeField] GameObject _skipButton;

	bool _isCinematicOpen;

	public bool IsCinematicOpen
	{
		get { return _isCinematicOpen; }
	}

	void Awake()
	{
		ClientSingleton.Instance.TutorialManager.RegisterTutorialHolder(this);
		UIEventListener.Get(_skipButton).onClick += OnSkipClick;
		ClearAll();
	}

	void OnDestroy()
	{
		if (ClientSingleton.Instance != null)
		{
			ClientSingleton.Instance.TutorialManager.UnregisterTutorialHolder();
		}
	}

	public void SetSkipButtonVisible(bool visible)
	{
		_skipButton.SetActive(visible);
	}

	/// <summary>
	/// Places the marker at the world position plus the offset, with the arrow on the given side.
	/// </summary>
	public void SetClickPosition(Vector2 position, Vector2 offset, bool showCircle, TutorialManager.TutorialArrowPosition arrowPosition)
	{
		_clickMarker.transform.position = new Vector3(position.x, position.y, 0);
		_clickMarker.transform.localPosition += new Vector3(offset.x, offset.y, 0);
		_clickCircle.SetActive(showCircle);
		_arrow.transform.localRotation = Quaternion.Euler(0, 0, 90 * (int)arrowPosition);
		_clickMarker.SetActive(true);
	}

	public void SetBlockersActive(bool active)
	{
		_blockers.SetActive(active);
	}

	public void BlockAllInput(bool block)
	{
		_allInputBlocker.SetActive(block);
	}

	/// <summary>
	/// A new cinematic also hides the marker and blocks the scene behind it; an update only changes
	/// the page.
	/// </summary>
	public void ShowCinematic(TutorialWindow.TutorialWindowState state, bool isNew)
	{
		if (isNew)
		{
			_clickMarker.SetActive(false);
			_blockers.SetActive(true);
		}
		_tutorialWindow.Show(state);
		_isCinematicOpen = true;
	}

	public void HideCinematic()
	{
		_tutorialWindow.Hide();
		_blockers.SetActive(false);
		_isCinematicOpen = false;
	}

	public void ClearAll()
	{
		_tutorialWindow.Hide();
		_isCinematicOpen = false;
		_clickMarker.SetActive(false);
		_blockers.SetActive(false);
		_allInputBlocker.SetActive(false);
		_skipButton.SetActive(false);
	}

	void OnSkipClick(GameObject go)
	{
		ClientSingleton.Instance.TutorialManager.SkipTutorial();
	}
}
