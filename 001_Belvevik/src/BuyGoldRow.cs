/*
 * Shows one gold package row with its localized quantity and price. A buy click goes to the
 * owner's callback with the row's price id and buy button.
 */
using UnityEngine;

using Belvevik.Kotr.Model.Platform;

using Belvevik.Shared.Utility.Locale;

public class BuyGoldRow : MonoBehaviour 
{
	[SerializeField] UILabel _qtyLabel;
	[SerializeField] UILabel _priceLabel;
	[SerializeField] UINetworkImageButton _buyButton;
	[SerializeField] UIEventListener _buyButtonListener;

	private int _id;
	private PurchaseGoldCallback _purchaseGoldCallback;
    
    public delegate void PurchaseGoldCallback(int id, UINetworkImageButton button);

	public void SetupRow(PremiumItem item, PurchaseGoldCallback buttonCallback)
	{
		string priceAndCurrencyCodeLocalized = item.LocalizedPrice;
		// Only a null localized price falls back to formatting the price and currency; an empty
		// string is shown as is.
		if(priceAndCurrencyCodeLocalized == null)
		{
			priceAndCurrencyCodeLocalized = L10NUtils.LocalizeMoney(item.Price, item.Currency);
		}
		SetupRow(item.PriceId, item.VirtualGoodQuantity, priceAndCurrencyCodeLocalized, item.LocalizedTitle, item.LocalizedDescription, buttonCallback);
	}

	private void ButtonPressed(GameObject button)
	{
		if(_purchaseGoldCallback != null)
		{
			_purchaseGoldCallback.Invoke(_id, _buyButton);
		}
	}

	private void SetupRow(int id, int qty, string combinedPriceAndCurrency,
					string localizedTitle, string localizedDescription, PurchaseGoldCallback buttonCallback)
	{
		_id = id;
		// Removing before adding keeps each callback and click handler attached once even when a
		// row is set up again; the button is then reset to its normal, idle state.
		_purchaseGoldCallback -= buttonCallback;
		_purchaseGoldCallback += buttonCallback;
		_qtyLabel.text = L10NUtils.LocalizeNumber(qty);
		_priceLabel.text = combinedPriceAndCurrency;
		_buyButtonListener.onClick -= ButtonPressed;
		_buyButtonListener.onClick += ButtonPressed;
		_buyButton.SetState(UINetworkImageButton.State.kNormal);
		_buyButton.OnNetworkActivityComplete();
    }
}
