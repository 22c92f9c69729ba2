/*
 * Displays the current quest (an Objective) in a tweened panel. UpdateCurrentQuest stores a quest,
 * and UpdateUI rebuilds the labels, the advisor portrait and the reward rows from it, or shows a
 * "no quest" layout when it is null. Show and Hide play the same TweenGroup forward or backward,
 * and AnimationFinished reports the end to the most recently stored OnAnimationCompleted callback.
 * The collect button carries the quest's reward id as its GameObject name. Pressing it disables
 * the button and passes that name to the registered collect delegate.
 */
using System;
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.Model;

/// <summary>
/// RequireComponent only makes sure a TweenGroup exists on this object; _appearTweenGroup is still
/// a separate inspector reference and must be assigned.
/// </summary>
[RequireComponent(typeof(TweenGroup))]
public class QuestsScreen : Belvevik.Shared.UI.MediatedUi, IUIManaged
{
    /// <summary>
    /// Shown whenever the quest's Character matches none of the four advisor names in SetAdvisor,
    /// including when there is no quest.
    /// </summary>
    public GameObject _wizard;
    public UITexture _nonWizardAdvisior;
    public UILabel _currentQuestNumber = null;
    public UILabel _currentQuestTitle = null;
    public UILabel _currentQuestDesc = null;
    public UILabel _currentQuestDescComplete = null;
    public UILabel _currentQuestHint = null;
    public GameObject _closeButton = null;
    /// <summary>
    /// UpdateUI renames this button's GameObject to the reward id, and Collect reads that name
    /// back, so the name doubles as data.
    /// </summary>
    public UINetworkImageButton _collectButton = null;
    public GameObject _completeGroupGO = null;
    public GameObject _underwayGroupGO = null;
    public UIGrid _grid = null;
    public GameObject _goldGroup = null;
    public GameObject _silverGroup = null;
    public GameObject _xpGroup = null;
    public GameObject _timberGroup = null;
    public GameObject _stoneGroup = null;
    public GameObject _oreGroup = null;
    public GameObject _foodGroup = null;
    public UILabel _rewardGold = null;
    public UILabel _rewardSilver = null;
    public UILabel _rewardXP = null;
    public UILabel _rewardTimber = null;
    public UILabel _rewardStone = null;
    public UILabel _rewardOre = null;
    public UILabel _rewardFood = null;
    public TweenGroup _appearTweenGroup = null;
    /// <summary>
    /// Receives the collect button's GameObject name, which is the quest's RewardId, or
    /// "NoCollectButton" while there is no quest.
    /// </summary>
    public delegate void OnAttemptRewardCollectDelegate(string rewardId);
    private Objective _currentQuest = null;
    private OnAttemptRewardCollectDelegate _onAttemptRewardCollectDelegate = null;
    
    //callback called after show/hide transition animation
    private OnAnimationCompleted _callback;
    
    private IUIStateManager _stateManager;
    private AssetBundleManager _assetManager;
    
    /// <summary>
    /// The services are fetched in Awake so they are ready before Start, CloseClicked or
    /// SetNonWizardAdvisior use them.
    /// </summary>
    void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        _assetManager = ClientSingleton.Instance.AssetBundleManager;
    }
    
    void Start()
    {
        // The mediator only exists from Start onward, which is why ShowUI checks it for null.
        _mediator = new QuestsScreenMediator(this);
        UpdateInterval = 1; //time between Mediator.UpdateView calls

        _appearTweenGroup.onFinished += AnimationFinished;
        
        UIEventListener listener = _collectButton.gameObject.GetComponent<UIEventListener>();
        // Removing the handler before adding it leaves exactly one Collect subscription, even if
        // one was already attached.
        listener.onClick -= Collect;
        listener.onClick += Collect;

        listener = _closeButton.GetComponent<UIEventListener>();
        listener.onClick -= CloseClicked;
        listener.onClick += CloseClicked;
        
        // Draws the initial state: the no-quest layout, unless UpdateCurrentQuest already set a
        // quest before Start.
        UpdateUI();
    }
    
    /// <summary>
    /// Pairs with Collect, which forces the button to kDisabled before invoking the delegate; this
    /// tells the button that the network activity has ended.
    /// </summary>
    public void OnCollectCompleted()
    {
        _collectButton.OnNetworkActivityComplete();
    }

    /// <summary>
    /// Passing null switches the screen to the no-quest layout on the next line.
    /// </summary>
    public void UpdateCurrentQuest(Objective quest)
    {
        _currentQuest = quest;
        UpdateUI();
    }

    public void ObjectiveComplete()
    {
    }

    /// <summary>
    /// Only one callback is kept, so a Hide issued before this tween ends replaces it, and only the
    /// later caller is notified.
    /// </summary>
    public void Show(OnAnimationCompleted callback)
    {
        _callback = callback;
        _appearTweenGroup.Play(true);
    }
    
    void Collect(GameObject gameObject)
    {
        // Disabling before invoking the delegate blocks further presses until ForceState(kNormal)
        // runs again in InitUI or in UpdateUI for a quest that has a reward.
        _collectButton.ForceState(UINetworkImageButton.State.kDisabled);
        if (_onAttemptRewardCollectDelegate != null)
        {
            _onAttemptRewardCollectDelegate(_collectButton.gameObject.name);
        }
    }
    
    public void Hide(OnAnimationCompleted callback)
    {
        _callback = callback;
        _appearTweenGroup.Play(false);
    }
    
    /// <summary>
    /// Runs at the end of both the forward and the backward tween, so the same stored callback
    /// serves Show and Hide.
    /// </summary>
    void AnimationFinished(MonoBehaviour tweenGroup)
    {
        if(_callback != null) 
            _callback(this);
    }
    
    private void CloseClicked(GameObject gameObject)
    {
        // base.gameObject is needed because the handler's parameter named gameObject hides the
        // component's own property.
        _stateManager.HideUI(base.gameObject);
    }

    public void RegisterOnCollectPressed(OnAttemptRewardCollectDelegate callback)
    {
        // Removing first means a callback registered twice is still invoked only once per press.
        _onAttemptRewardCollectDelegate -= callback;
        _onAttemptRewardCollectDelegate += callback;
    }

    /// <summary>
    /// Loads the full-size commander image by id, sizes the widget to the texture, and keeps the
    /// caller's x. For example, a texture 600 high gives y = 600 * 0.5 - 233 = 67, so taller images
    /// sit higher.
    /// </summary>
    private void SetNonWizardAdvisior(int commanderId)
    {
        Texture importedTexture = _assetManager.LoadAsset("commanderImages/commander_fullsize_" + commanderId, 
            typeof(Texture2D)) as Texture2D;
        _nonWizardAdvisior.mainTexture = importedTexture;
        _nonWizardAdvisior.color = Color.white;
        Vector3 p = _nonWizardAdvisior.transform.localPosition;
        _nonWizardAdvisior.transform.localPosition = new Vector3(p.x, importedTexture.height * 0.5f - 233f, p.z);
        _nonWizardAdvisior.width = importedTexture.width;
        _nonWizardAdvisior.height = importedTexture.height;
    }
    
    /// <summary>
    /// The name comparisons are exact and case-sensitive. A null name, or "Wizard" as passed by
    /// UpdateUI, falls through to the wizard branch. Each named branch sets x first (78 for
    /// "corban", 122 for the rest), because SetNonWizardAdvisior keeps x and replaces only y.
    /// </summary>
    private void SetAdvisor(string advisorName)
    {
        // Only y and z are reused from the current position; each branch supplies its own x.
        Vector3 originalLocalPosition = _nonWizardAdvisior.gameObject.transform.localPosition;
        
        if ("corban".Equals(advisorName))
        {
            _wizard.SetActive(false);
            _nonWizardAdvisior.gameObject.SetActive(true);
            _nonWizardAdvisior.gameObject.transform.localPosition = 
                new Vector3(78f, originalLocalPosition.y, originalLocalPosition.z);
            _nonWizardAdvisior.enabled = true;
            SetNonWizardAdvisior(4);
        }
        else if ("merek".Equals(advisorName))
        {
            _wizard.SetActive(false);
            _nonWizardAdvisior.gameObject.SetActive(true);
            _nonWizardAdvisior.gameObject.transform.localPosition = 
                new Vector3(122f, originalLocalPosition.y, originalLocalPosition.z);
            _nonWizardAdvisior.enabled = true;
            SetNonWizardAdvisior(1);
        }
        else if ("trellan".Equals(advisorName))
        {
            _wizard.SetActive(false);
            _nonWizardAdvisior.gameObject.SetActive(true);
            _nonWizardAdvisior.gameObject.transform.localPosition = 
                new Vector3(122f, originalLocalPosition.y, originalLocalPosition.z);
            _nonWizardAdvisior.enabled = true;
            SetNonWizardAdvisior(2);
        }
        else if ("prailens".Equals(advisorName))
        {
            _wizard.SetActive(false);
            _nonWizardAdvisior.gameObject.SetActive(true);
            _nonWizardAdvisior.gameObject.transform.localPosition = 
                new Vector3(122f, originalLocalPosition.y, originalLocalPosition.z);
            _nonWizardAdvisior.enabled = true;
            SetNonWizardAdvisior(5);
        }
        else
        {
            // The x is reset to 122 here too, so the next named advisor starts from that position
            // if it does not set its own.
            _nonWizardAdvisior.gameObject.SetActive(false);
            _nonWizardAdvisior.gameObject.transform.localPosition = 
                new Vector3(122f, originalLocalPosition.y, originalLocalPosition.z);
            _wizard.SetActive(true);
        }
    }

    private void UpdateUI()
    {
        if (_currentQuest != null)
        {
            SetAdvisor(_currentQuest.Character);
            _currentQuestNumber.gameObject.SetActive(true);
            // Fills the localized "obj_number_tile" format string with the quest number, itself
            // formatted through LocalizeNumber.
            _currentQuestNumber.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("obj_number_tile"),
                                                     Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(_currentQuest.QID));
            _collectButton.gameObject.name = _currentQuest.RewardId;
            _currentQuestTitle.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize(_currentQuest.Title);
            _currentQuestDesc.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize(_currentQuest.Description);
            _currentQuestDescComplete.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize(_currentQuest.Description);
            _currentQuestHint.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize(_currentQuest.Requirements);
            _grid.gameObject.SetActive(true);

            // The gold row is always hidden, and _rewardGold is never written here.
            _goldGroup.SetActive(false);

            int silverAmount = _currentQuest.RewardChoice.SilverAmount;
            // Each row is shown only for a positive amount; the text is still written when the row
            // is hidden.
            _silverGroup.SetActive(silverAmount > 0);
            _rewardSilver.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(silverAmount);

            int xpAmount = _currentQuest.RewardChoice.XpAmount;
            _xpGroup.SetActive(xpAmount > 0);
            _rewardXP.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(xpAmount);

            int foodAmount = _currentQuest.RewardChoice.FoodAmount;
            _foodGroup.SetActive(foodAmount > 0);
            _rewardFood.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(foodAmount);

            int timberAmount = _currentQuest.RewardChoice.TimberAmount;
            _timberGroup.SetActive(timberAmount > 0);
            _rewardTimber.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(timberAmount);

            int stoneAmount = _currentQuest.RewardChoice.StoneAmount;
            _stoneGroup.SetActive(stoneAmount > 0);
            _rewardStone.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(stoneAmount);

            int oreAmount = _currentQuest.RewardChoice.OreAmount;
            _oreGroup.SetActive(oreAmount > 0);
            _rewardOre.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(oreAmount);

            // Any non-null RewardId, including an empty string, counts as complete and shows the
            // collect button.
            bool complete = _currentQuest.RewardId != null;
            
            _collectButton.gameObject.SetActive(complete);
            if (complete)
            {
                // Re-enables a button that an earlier Collect left in kDisabled, so a new reward
                // can be collected.
                _collectButton.ForceState(UINetworkImageButton.State.kNormal);
            }

            // Called after the reward rows are toggled, so the grid lays out the current set of
            // active rows.
            _grid.Reposition();
            
            _completeGroupGO.SetActive(complete);
            _underwayGroupGO.SetActive(!complete);
        }
        else
        {
            SetAdvisor("Wizard");
            _currentQuestNumber.gameObject.SetActive(false);
            _grid.gameObject.SetActive(false);
            // A fixed name, so Collect would never report a stale reward id; the button is hidden
            // on the next lines anyway.
            _collectButton.gameObject.name = "NoCollectButton";
            _currentQuestTitle.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("obj_none_title");
            _currentQuestDesc.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("obj_none_desc_long");
            _currentQuestDescComplete.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("obj_none_desc_long");
            _currentQuestHint.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("obj_none_requires");
            _collectButton.gameObject.SetActive(false);
            _completeGroupGO.SetActive(false);
            _underwayGroupGO.SetActive(true);
        }
    }
    
    #region IUIManaged implementation
    public void InitUI(params object[] args)
    {
        _collectButton.ForceState(UINetworkImageButton.State.kNormal);
    }
    
    public void ShowUI(OnAnimationCompleted callback)
    {
        // Asks the mediator for a fresh quest before the tween starts; before Start has run there
        // is no mediator, and the screen shows whatever quest it already holds.
        if(_mediator != null)
            ((QuestsScreenMediator)_mediator).RefreshCurrentQuest();
        Show(callback);
    }
    
    public void HideUI(OnAnimationCompleted callback)
    {
        Hide(callback);
        // Only the cached quest is cleared. The labels keep their text until the next UpdateUI, so
        // the hide tween still shows the old quest.
        _currentQuest = null;
    }
    #endregion
}
