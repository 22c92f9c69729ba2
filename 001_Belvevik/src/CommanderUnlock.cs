/*
 * Shows the silver cost of unlocking a commander, and an unlock button that is enabled only while
 * current silver covers that cost. A click copies the shown commander's id into the pending-unlock
 * id and asks CommanderService to unlock it. OnNetworkActivityComplete resets the button and
 * clears that id. The IMediatedWidget methods create and remove the widget's mediator.
 */
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using UnityEngine;

public class CommanderUnlock : MediatedUi, IMediatedWidget
{
    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private UILabel _costLabel;
    [SerializeField]
    private UISprite _silverIcon;
    [SerializeField]
    private UINetworkImageButton _unlockButton;
    [SerializeField]
    private UIEventListener _unlockEventListener;
    /// <summary>
    /// -1 means no unlock is in flight; UnlockHandler sets it and OnNetworkActivityComplete clears
    /// it.
    /// </summary>
    private int _unlockingCommanderId = -1;
    /// <summary>
    /// Id of the commander last given to SetCommanderData; UnlockHandler unlocks this one, and it
    /// stays -1 until data arrives.
    /// </summary>
    private int _showingCommanderId = -1;

    public void SetCost(int silverCost)
    {
        this._costLabel.text = L10NUtils.LocalizeNumber(silverCost);
    }

    public void SetCommanderData(Belvevik.Kotr.Model.CommanderData commander)
    {
        this._showingCommanderId = commander.Id;
        this._costLabel.text = L10NUtils.LocalizeNumber(commander.Spec.Cost);
        // Equal amounts count as affordable; for example, 500 silver against a cost of 500 enables
        // the button.
        if (SettlementService.GetCurrentResources().Silver >= commander.Spec.Cost)
        {
            // Removing the handler before adding it keeps exactly one subscription when
            // SetCommanderData is called many times.
            this.GetEventListener().onClick -= this.UnlockHandler;
            this.GetEventListener().onClick += this.UnlockHandler;
            this._costLabel.color = Color.white;
            this._unlockButton.enabled = true;
            this._unlockButton.SetState(UINetworkImageButton.State.kNormal);
        }
        else
        {
            // The click handler is left as it was, so any subscription from an earlier affordable
            // call remains; only the label colour, the button component and its state change.
            this._costLabel.color = Color.red;
            this._unlockButton.enabled = false;
            this._unlockButton.SetState(UINetworkImageButton.State.kDisabled);
        }
    }

    public void OnNetworkActivityComplete()
    {
        this._unlockButton.OnNetworkActivityComplete();
        this._unlockingCommanderId = -1;
    }

	public UIEventListener GetEventListener()
	{
		return this._unlockEventListener;
	}

    public void UnlockHandler(GameObject go)
    {
        this._unlockingCommanderId = this._showingCommanderId;
        CommanderService.UnlockCommander(this._unlockingCommanderId);
    }

	public void InitWidgetMediator()
	{
		this._mediator = new CommanderUnlockMediator(this);
		// Sets the mediator's update interval to 1 right after the mediator is created.
		UpdateInterval = 1f;
	}

	public void DestroyWidgetMediator()
	{
		this.RemoveMediator();
	}
}
