/*
 * Shows the keep's troop and recruitment status and opens other screens from its buttons. InitUI
 * must run first, since it creates the mediator and sets the district name from args[0]. Start
 * takes the UI state manager, which both button clicks later use to create and show "TechTree" or
 * "MilitaryScreen". SetAll fills the progress bar, idle count, recruiting count and recruiting
 * time together. ShowUI and HideUI play the same tween group forward or backward and report
 * completion through the given callback.
 */
using System;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using Belvevik.StateManager.API;
using UnityEngine;



public class KeepPanel : MediatedUi, IUIManaged, IKeepPanel
{
    public UILabel _idleTroopsCount;
	public UILabel _districtName;
	public UILabel _troopsRecruitingQTY;
	public UILabel _recruitingTimeQTY;
	public ProgressBar _recruitProgressBar;
	public GameObject _noRecruitmentGroup;
	public GameObject _troopsRecruitingGroup;
	public UIImageButton _recruitButton;
	public UIImageButton _sideRecruitButton;
	public UIImageButton _buildButton;
	public UIImageButton _queueButton;
    public TweenGroup _showHideGroup;

    private IUIStateManager _stateManager;

    void Start()
	{
	    _stateManager = ClientSingleton.Instance.UIStateManager;
        UIEventListener.Get(_buildButton.gameObject).onClick += BuildButtonClick;
		UIEventListener.Get(_recruitButton.gameObject).onClick += RecruitButtonClick;
        // Both recruit buttons share one click handler, so they open the same screen.
        UIEventListener.Get(_sideRecruitButton.gameObject).onClick += RecruitButtonClick;
    }

    private void BuildButtonClick(GameObject go)
    {
        var goPanel = _stateManager.InstantiateUI("TechTree");
        _stateManager.ShowUI(goPanel);
    }

    private void RecruitButtonClick(GameObject go)
    {
        var goPanel = _stateManager.InstantiateUI("MilitaryScreen");
        _stateManager.ShowUI(goPanel);
    }

    public void SetDistrictName(string districtName)
	{
		_districtName.text = districtName;
	}

	public void SetAll( int idleTroopCount, float recruitProgress, long troopsRecruiting, long recruitingTime ) 
	{
		_recruitProgressBar.ProgressUpdate( recruitProgress );
		// The idle count is written as plain digits, while the recruiting count uses localized
		// number formatting.
		_idleTroopsCount.text = "" + idleTroopCount;
		SetTroopsRecruiting( troopsRecruiting );
		SetRecruitingTime( recruitingTime );
	}

	public void SetTroopsRecruiting( long troopsRecruiting ) 
	{
		_troopsRecruitingQTY.text = L10NUtils.LocalizeNumber( troopsRecruiting );
		// A count above zero shows the recruiting group and hides the no-recruitment group; zero
		// or less does the reverse.
		bool recruits = troopsRecruiting > 0;
		NGUITools.SetActive( _troopsRecruitingGroup, recruits );
		NGUITools.SetActive( _noRecruitmentGroup, !recruits );
	}

	public void SetRecruitingTime( long recruitingTime )
	{
		// A time of zero or less shows the localized "indefinite_label" text instead of a
		// duration.
		_recruitingTimeQTY.text = recruitingTime > 0 ? L10NUtils.LocalizeTime( recruitingTime ) : L10NUtils.Localize( "indefinite_label" );
	}

    public void InitUI(params object[] args)
    {
        _mediator = new KeepPanelMediator(this);

        // args[0] must be the district id as a string, so a missing or non-string argument throws
        // here; for example, an id "keep" is localized through the key "settlement_district_keep".
        _districtName.text = L10NUtils.Localize("settlement_district_"+(string)args[0]);
        UpdateInterval = 1;
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // Builds a tween-group delegate from the callback's own target and method, so the
        // callback's signature must match TweenGroup.AllTweensCompleted; this replaces any earlier
        // onFinished value.
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideGroup.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        // Playing the group with false runs the show tweens in reverse to hide the panel.
        _showHideGroup.Play(false);
    }
}
