/*
 * Popup for disbanding part of one troop type: InitUI takes the unit id as args[0], passes it to
 * the mediator and shows that unit's visuals, and SetData bounds the number input by the available
 * count. Disband sends the unit id and chosen count through the mediator. The result comes back
 * through DispandComplete, which hides the popup, or through DispandFailed, which only resets the
 * disband button.
 */
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using UnityEngine;

public class DisbandTroopPopup : MediatedUi, IUIManaged
{
    [SerializeField]
    private UILabel _titleLabel;

    [SerializeField]
    private GameObject _troopHolder;

    [SerializeField]
    private NumberInput _numberInput;

    [SerializeField]
    private UINetworkImageButton _disbandButton;

    [SerializeField]
    private UIImageButton _closeButton;

    private TroopsVisuals _troopVisual;

    private int _unitId;

    private IUIStateManager _stateManager;

    private DisbandTroopPopupMediator _disbandTroopPopupMediator;

    protected override void Awoken()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        // Awoken and InitUI both create the mediator when it is missing, so whichever runs first
        // sets it up and the other keeps it.
        if (_mediator == null)
        {
            _mediator = new DisbandTroopPopupMediator(this);
            _disbandTroopPopupMediator = (DisbandTroopPopupMediator)_mediator;
        }

        UIEventListener.Get(_disbandButton.gameObject).onClick += DisbandClick;
        UIEventListener.Get(_closeButton.gameObject).onClick += CloseClick;
    }

    public void SetData(int maxAvailableTroopsToDisband)
    {
        // The input is set up from 1 and the available count.
        _numberInput.Setup(1, maxAvailableTroopsToDisband, maxAvailableTroopsToDisband, 1);
    }

    private void DisbandClick(GameObject go)
    {
        // Without a mediator the click does nothing.
        if (_disbandTroopPopupMediator != null)
        {
            _disbandTroopPopupMediator.DisbandTroops(_unitId, _numberInput.CurrentValue);
        }
    }

    public void DispandFailed()
    {
        ResetUI();
    }

    public void DispandComplete()
    {
        _disbandButton.OnNetworkActivityComplete();
        _stateManager.HideUI(this.gameObject);
    }

    private void CloseClick(GameObject go)
    {
        _stateManager.HideUI(this.gameObject);
    }

    public void ResetUI()
    {
        _disbandButton.OnNetworkActivityComplete();
    }

    #region IUIManaged Members

    public void InitUI(params object[] args)
    {
        ResetUI();

        if (_mediator == null)
        {
            _mediator = new DisbandTroopPopupMediator(this);
            _disbandTroopPopupMediator = (DisbandTroopPopupMediator)_mediator;
        }

        // With no arguments only the button is reset, and the troop view is left as it was.
        if (args.Length >= 1)
        {
            _unitId = (int)args[0];
            _disbandTroopPopupMediator.SetTroopId(_unitId);

            var _unitSpec = _disbandTroopPopupMediator.GetUnitSpec(_unitId);
            // The troop visuals are instantiated once under _troopHolder, with equipment and costs
            // hidden, and reused on later InitUI calls.
            if (_troopVisual == null)
            {
                _troopVisual = Utilities.InstantiatePrefab("TroopsVisuals", _troopHolder, true).GetComponent<TroopsVisuals>();
                _troopVisual.ShowEquipmentAndCosts(showEquipment: false, showCosts: false, showUpgradeWarning: true);
            }

            _troopVisual.SetData(_unitId, _unitSpec.BattleStats, _unitSpec, true, 0);
            _troopVisual.OverrideOverlayPosition(0, -245);
        }
    }

    /// <summary>
    /// No show or hide animation is played here.
    /// </summary>
    public void ShowUI(OnAnimationCompleted callback)
    {

    }

    public void HideUI(OnAnimationCompleted callback)
    {

    }
    #endregion
}
