/*
 * Shows the silver cost of enlisting a commander and switches between two buttons according to
 * whether the player's silver covers that cost. The enlist button forwards clicks to
 * EnlistClickDelegate, and the other button opens the market trade screen.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using UnityEngine;

public class BuyCommanderWidget : MonoBehaviour
{
    [SerializeField] private UINetworkImageButton 	_enlistButton;
	[SerializeField] private UIImageButton 			_buyResourcesButton;
	[SerializeField] private UILabel       	        _costLabel;
    [SerializeField] private UISprite   _costSprite;

    private IUIStateManager _stateManager;

    /// <summary>
    /// Assigned by the owner. When it is null, enlist clicks do nothing, and when set it is invoked
    /// with a null GameObject rather than the clicked button.
    /// </summary>
    public UIEventListener.VoidDelegate EnlistClickDelegate;
 
    public void Awake()
    {
        UIEventListener.Get(_enlistButton.gameObject).onClick += HandleEnlistClick;
		UIEventListener.Get(_buyResourcesButton.gameObject).onClick += HandleBuyResourcesClick;

        _stateManager = ClientSingleton.Instance.UIStateManager;
    }

    public void HandleEnlistClick(GameObject go)
    {
        if (EnlistClickDelegate != null)
        {
            EnlistClickDelegate(null);
        }
    }

	public void HandleBuyResourcesClick(GameObject go)
	{
		GameObject buyresources = _stateManager.InstantiateUI("MarketTradeScreen", 1);
        _stateManager.ShowUI(buyresources);
	}

    /// <summary>
    /// Forwards the end of network activity to the enlist button.
    /// </summary>
    public void NotifyNetworkActivityComplete()
    {
        _enlistButton.OnNetworkActivityComplete();
    }

    public void SetData(int silverCost, Belvevik.Kotr.Model.Resources resources)
    {
        // A cost equal to the silver counts as affordable: a cost of 500 with 500 silver shows the
        // enlist button and a white label, while a cost of 501 shows the buy-resources button and
        // a red label.
        bool couldBuy = silverCost <= resources.Silver;

        _costLabel.color = couldBuy ? Color.white : Utilities.KOTR_Red_Color;

        _costLabel.text = L10NUtils.LocalizeNumber(silverCost);


        // move the silver sprite to the left of the label, with some padding
        _costSprite.transform.localPosition = new Vector3(_costLabel.transform.localPosition.x -  _costLabel.width/2 - 15, _costSprite.transform.localPosition.y, _costSprite.transform.localPosition.z);

        _enlistButton.gameObject.SetActive(couldBuy);
		_buyResourcesButton.gameObject.SetActive(!couldBuy);
    }
}
