/*
 * Shows the result of attacks on the player's keep at login, and the UI state manager drives it
 * through InitUI, ShowUI and HideUI in that order. InitUI stores the LoginReportData, creates the
 * mediator if needed, and fills the title, the attacker widget and the commander/report panel. For
 * a defended keep ShowUI plays the title and the title callback then shows the commander panel;
 * for a lost keep the title is skipped and the attacker widget and panel appear at once. Update
 * refreshes the shield countdown every frame, and HideUI acknowledges the notifications through
 * the mediator before removing it.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.BattleReport.Mediators;
using Belvevik.Shared;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using UnityEngine;

public class LoginDefenseReportScreen : MediatedUi, IUIManaged
{
    #region  Const
    
    public static readonly string RES_ID = "LoginDefenseReportScreen";

    #endregion

    #region Variables

    [SerializeField]
    private TweenGroup _showHideTween;

    [SerializeField]
    private PrefabInstantiator _defeatedHolder;

    [SerializeField]
    private PrefabInstantiator _titleHolder;
    
    [SerializeField]
    private PrefabInstantiator _commandersAndReportListHolder;

    private LoginReportData _data;

    private DefenseReportTitle _title;
    private LoginDefenseReportWidget _defenseReportWidget;
    private CommandersAndReportListWidget _commandersReportsWidget;
    private AudioClip _openSfx;

    private bool _showDefenseReportOnComplete;

    #endregion

    protected override void Awoken()
    {
        base.Awoken();

        // The sound is loaded once here and played on every ShowUI; the as-cast yields null if the
        // asset is not an AudioClip.
        _openSfx = ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/defense_result_01", typeof(AudioClip)) as AudioClip;

        _title = _titleHolder.InstantiatePrefab<DefenseReportTitle>();
        _defenseReportWidget = _defeatedHolder.InstantiatePrefab<LoginDefenseReportWidget>();
        _defenseReportWidget.gameObject.SetActive(false);

        _commandersReportsWidget = _commandersAndReportListHolder.InstantiatePrefab<CommandersAndReportListWidget>();
        _commandersReportsWidget.gameObject.SetActive(false);
    }

    /// <summary>
    /// This expects InitUI to have set _data, and while attacker and shield data exist it pushes
    /// the countdown to the attacker widget each frame.
    /// </summary>
    private void Update()
    {
        if (_data.AttackerInfo != null && _data.AttackerInfo.griefShieldData != null)
        {
            _defenseReportWidget.UpdateTimeRemaining(_data.AttackerInfo.griefShieldData.ShieldDuration, _data.AttackerInfo.griefShieldData.TimeRemaining);
        }
    }

    #region IUIManaged

    public void InitUI(params object[] args)
    {
        // args[0] must be a LoginReportData, or the cast throws.
        _data = (LoginReportData)args[0];

        if (_mediator == null)
        {
            _mediator = new LoginDefenseReportMediator(this);
        }

        _title.Init(_data.KeepDefended, 0.175f);

        // The attacker widget is filled only when both attacker info and shield data exist, and
        // the mediator decides whether the attacker's level is in range.
        if(_data.AttackerInfo != null && _data.AttackerInfo.griefShieldData != null)
        {
            _defenseReportWidget.SetData(_data.AttackerInfo, (_mediator as LoginDefenseReportMediator).IsAttackerInLevelRange(_data.AttackerInfo.kingdomInfo.Level));
        }
        _commandersReportsWidget.SetData(_data);
        // Removing before adding keeps a single subscription when InitUI runs again on the same
        // screen.
        _title.ShowHideTweenGroup.onFinished -= OnTitleShowHideComplete;
        _title.ShowHideTweenGroup.onFinished += OnTitleShowHideComplete;
    }

    public void ShowUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
    {
        //Show the parent
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        // The line above rebuilds the state manager's callback as a TweenGroup delegate from its
        // target and method, so the callback runs when this show tween finishes.
        _showHideTween.Play(true);

        if (_data.KeepDefended)
        {
            _title.ShowHideTweenGroup.Play(true);
        }
        else
        {
            //Show the defence report
            _title.gameObject.SetActive(false);
            _defenseReportWidget.Show();
            _commandersReportsWidget.ShowHideTween.Play(true);
        }

        ClientSingleton.Instance.AudioManager.PlaySound(_openSfx);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        // The null check covers a hide before InitUI; acknowledgement goes through the mediator,
        // so it must happen before RemoveMediator.
        if (_data != null)
        {
            (_mediator as LoginDefenseReportMediator).AckNotifications(_data);
        }

        RemoveMediator();
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(false);

        // After hiding, title tween completions no longer run OnTitleShowHideComplete.
        _title.ShowHideTweenGroup.onFinished -= OnTitleShowHideComplete;
    }

    #endregion

    /// <summary>
    /// Steps the title sequence. For a defended keep, the title finishing starts the commander
    /// panel. For a lost keep, the first finish plays the title out and sets the flag, and the
    /// second finish clears the flag and shows the attacker widget and the panel.
    /// </summary>
    private void OnTitleShowHideComplete(MonoBehaviour tweenGroup)
    {
        if (_showDefenseReportOnComplete)
        {
            _showDefenseReportOnComplete = false;

            _defenseReportWidget.Show();
            _commandersReportsWidget.ShowHideTween.Play(true);
        }
        else
        {
            if (_data.KeepDefended == false)
            {
                _title.ShowHideTweenGroup.Play(false);
                _showDefenseReportOnComplete = true;
            }
            else
            {
                _commandersReportsWidget.ShowHideTween.Play(true);
            }
        }
    }
}
