/*
 * Shows one resource-fill offer: a resource icon, a localized amount, the share of capacity it
 * fills, and a premium buy button that passes the row's id back through a callback. The owner
 * calls SetupRow to fill or refill the row, then calls BuyUnderway and BuyCompleted to drive the
 * button's spinner while a purchase runs.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Shared.Utility.Locale;

public class FillResourcesRow : MonoBehaviour
{
	/// <summary>
	/// Receives the id given to SetupRow and this row's buy button when that button is clicked.
	/// </summary>
	public delegate void PurchaseFillCallback(int id, PremiumButton button);
	
	[SerializeField] private UILabel _qtyLabel;
	[SerializeField] private UILabel _percentLabel;
	[SerializeField] private SingleResource _singleResource;
	
	private PremiumButton _buyButton;
	/// <summary>
	/// True between BuyUnderway and BuyCompleted; while it is set, SetupRow leaves the button's
	/// spinner showing instead of resetting it.
	/// </summary>
	private bool _buyUnderway;
	
	private int _id;
	private PurchaseFillCallback _purchaseFillCallback;
	
	public void SetupRow(int id, ResourceTypes resType, ResourcePurchaseItem item, PurchaseFillCallback buttonCallback)
	{
		SetupRow(id, resType, item.NumResources, item.PercentageCapacity, item.GoldCost, buttonCallback);
	}
	
	public void BuyCompleted()
	{
		_buyUnderway = false;
		if (_buyButton != null)
		{
			_buyButton.ResetButton();
		}
	}
	
	public void BuyUnderway()
	{
		_buyUnderway = true;
		if(_buyButton != null)
		{
			_buyButton.ForceSpinner();
		}
	}
	
	private void ButtonPressed(GameObject button)
	{
		if(_purchaseFillCallback != null)
		{
			_purchaseFillCallback(_id, _buyButton);
		}
	}
	
	private void SetupRow(int id, ResourceTypes resType, int numResources, int percentageCapacity, int goldCost, PurchaseFillCallback buttonCallback)
	{
		// The button is instantiated once per row and reused by later SetupRow calls.
		if (_buyButton == null)
		{
			_buyButton = Belvevik.Shared.Utility.Utilities.InstantiatePrefab("PremiumbuttonWidget", gameObject, true).GetComponent<PremiumButton>();
			_buyButton.transform.localPosition = new Vector3(239, -32, -5);
			_buyButton.PremiumValue = goldCost;
			_buyButton.PremiumButtonType = PremiumButton.ButtonType.Premium;
		}
		
		_id = id;
		// Removing before adding keeps a single subscription when the same callback is passed
		// again; a different callback is added alongside the earlier one.
		_purchaseFillCallback -= buttonCallback;
		_purchaseFillCallback += buttonCallback;
		
		_singleResource.Init(resType, SingleDistrictGridItem.Variant.ACTIVE, SingleDistrictGridItem.Size.LARGE, 0, true);
			
		_qtyLabel.text = L10NUtils.LocalizeNumber(numResources);
		_percentLabel.text = string.Format(L10NUtils.Localize("fill_resources_percent_cap"), L10NUtils.LocalizeNumber(percentageCapacity));
		_buyButton.PremiumValue = goldCost;
		
		_buyButton.OnClick -= new PremiumButton.OnPremiumButtonClick(ButtonPressed);
		_buyButton.OnClick += new PremiumButton.OnPremiumButtonClick(ButtonPressed);
		
		if (!_buyUnderway)
		{
			_buyButton.ResetButton();
		}
	}

}
