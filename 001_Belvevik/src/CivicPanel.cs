/*
 * Civic panel view showing a district's name, its worker count against a cap, and its recruitment
 * time and progress; its buttons open the TechTree or WorkerScreen UI through the UI state
 * manager. InitUI creates a CivicPanelMediator and reads the district id from its first argument,
 * while Start fetches the state manager that the click handlers use. ShowUI and HideUI play the
 * show/hide tween group and run the given callback when it finishes.
 */
using UnityEngine;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Action = System.Action;

//---------------------------
// Civic Panel View
//--------------------------
public class CivicPanel : MediatedUi, IUIManaged, ICivicPanel
{
	public UILabel _workerCount;
	public UILabel _districtName;

	public UILabel _recruitingTimeQTY;
	public GameObject _noRecruitmentGroup;
	public GameObject _workersRecruitingGroup;
	public ProgressBar _recruitProgressBar;	

	public UIImageButton _recruitButton;
	public UIImageButton _sideRecruitButton;
	public UIImageButton _buildButton;
	public UIImageButton _queueButton;

	public TweenGroup _showHideGroup;


	//Tutorial variables
	public GameObject _recruitWorkersButtonTutorialArrow;

	public GameObject _tutorialRecruitHighlight;

	private TutorialManager _tutorialManager;
	private bool _tutorialActive = false;

	private IUIStateManager _stateManager;


	public void SetDistrictName(string districtName)
	{
		_districtName.text = districtName;
	}

	
	//---------------------------
	// Mono Overrides
	//--------------------------
	private void Start()
	{
		// Cast to IUIStateManager, which both click handlers use to create and show screens, so
		// clicks must not arrive before Start.
		_stateManager = (IUIStateManager)ClientSingleton.Instance.UIStateManager;

		UIEventListener.Get(_buildButton.gameObject).onClick += BuildButtonClick;
		UIEventListener.Get(_recruitButton.gameObject).onClick += RecruitButtonClick;
		// The side button and the main recruit button open the same WorkerScreen.
		UIEventListener.Get(_sideRecruitButton.gameObject).onClick += RecruitButtonClick;
	}

	private void BuildButtonClick(GameObject go)
	{
		GameObject TechTree = _stateManager.InstantiateUI("TechTree");
		_stateManager.ShowUI(TechTree);
	}

	private void RecruitButtonClick(GameObject go)
	{
		GameObject WorkerScreen = _stateManager.InstantiateUI("WorkerScreen");
		_stateManager.ShowUI(WorkerScreen);
	}

	//---------------------------
	// Gameplay Logic
	//--------------------------
	public void SetAll(float recruitProgress, long recruitingTime, long totalWorkers, long populationCap)
	{
		// Zero or negative time selects the no-recruitment group; e.g. 120 shows the recruiting
		// group along with its localized time.
		bool showingRecruitingTime = recruitingTime > 0;
		NGUITools.SetActive(_workersRecruitingGroup, showingRecruitingTime);
		NGUITools.SetActive(_noRecruitmentGroup, !showingRecruitingTime);
		_recruitProgressBar.ProgressUpdate(recruitProgress);
		// The long values are narrowed to int here, so counts outside int range would wrap.
		SetWorkerCount((int) totalWorkers, (int) populationCap);
		SetRecruitingTime(recruitingTime);
	}

	/// <summary>
	/// Format argument 0 is a colour, white when there are workers and red at zero or below;
	/// arguments 1 and 2 are the localized count and cap.
	/// </summary>
	public void SetWorkerCount(int workerCount, int districtWorkerCap)
	{
		// no leading zero on label so that justify works on text alignment
		_workerCount.text = string.Format(L10NUtils.Localize("radial_workers_pop"),
		                                  workerCount > 0 ? Utilities.COLOR_White : Utilities.COLOR_Red,
		                                  L10NUtils.LocalizeNumber(workerCount),
		                                  L10NUtils.LocalizeNumber(districtWorkerCap));
	}
	
	public void SetRecruitingTime(long recruitingTime)
	{
		// Zero or less shows the localized indefinite label instead of a duration.
		_recruitingTimeQTY.text = recruitingTime > 0 ? L10NUtils.LocalizeTime(recruitingTime) : L10NUtils.Localize("indefinite_label");
	}
	
	public void InitUI(params object[] args)
	{
		_mediator = new CivicPanelMediator(this);
		
		UpdateInterval = 1.0f;
		// The tutorial manager is looked up only on the first InitUI; later calls keep it.
		if (_tutorialManager == null)
		{
			_tutorialManager = ClientSingleton.Instance.TutorialManager;
		}
		// args[0] must be a string district id; it is appended to a localization key, so an id x
		// gives settlement_district_x.
		_districtName.text = L10NUtils.Localize("settlement_district_" + (string)args[0]);
	}
	

	public void ShowUI(OnAnimationCompleted callback)
	{
		// Rebuilds the callback as an AllTweensCompleted delegate on the same target and method,
		// so both delegate types must share a signature; a null callback fails when it reads
		// Target.
		_showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideGroup.Play(true);
	}
	
	public void HideUI(OnAnimationCompleted callback)
	{
		// Replaces whatever ShowUI set, so only the latest show or hide completion is reported.
		_showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideGroup.Play(false);
	}
}
