/*
 * Shows one trade offer: a silver amount and a resource amount, each with an icon, plus a buy
 * button. SetupRow stores the quantities, the affordability flags and the click callback.
 * BuyUnderway and BuyCompleted set or clear a busy flag. CorrectButtonState derives label colours
 * and the button state from these fields. Before Start, those three methods only record state, and
 * Start (or OnEnable) applies it.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class TradeResourcesRow : MonoBehaviour
{
#pragma warning disable 0649
	[SerializeField]
	UILabel _qtySilverLabel;

	[SerializeField]
	UILabel _qtyRestSilverLabel;

	[SerializeField]
	UINetworkImageButton _buyButton;

	[SerializeField]
	UIEventListener _buyButtonListener;

	[SerializeField]
	SingleResource _silverSingleResource;

	[SerializeField]
	SingleResource _resSingleResource;
#pragma warning restore 0649

    private int _silverQty;
	private int _resQty;
	private ResourceTypes _resType;
	
	/// <summary>
	/// Invoked on click with this row's resource type, both quantities and the buy button.
	/// </summary>
	private TradeResourcesCallback _tradeCallback;

	/// <summary>
	/// While true, the buy button stays disabled whatever the affordability flags say.
	/// </summary>
	private bool _buyUnderway;
	private bool _canAffordSilver;
	private bool _canAffordResource;

	/// <summary>
	/// Guards calls to CorrectButtonState from SetupRow, BuyUnderway and BuyCompleted until Start
	/// has run.
	/// </summary>
	private bool _started;

	void ButtonPressed(GameObject button)
	{
		if(_tradeCallback != null)
		{
			// The button is passed along so the callback can drive its network-activity state.
			_tradeCallback(_resType, _silverQty, _resQty, _buyButton);
		}
	}

	void Start ()
	{
		_started = true;
		CorrectButtonState();
	}
	
	void OnEnable()
	{
		CorrectButtonState();
	}

	public void BuyCompleted()
	{
		_buyUnderway = false;
		
		if(_started)
		{
			CorrectButtonState();
		}
	}

	public void BuyUnderway()
	{
		_buyUnderway = true;
		
		if(_started)
		{
			CorrectButtonState();
		}
	}

	/// <summary>
	/// When not busy, a label turns red if its side cannot be afforded, and the button is normal
	/// only when both sides can. For example, silver affordable and resource not gives a white
	/// silver label, a red resource label and a disabled button.
	/// </summary>
	void CorrectButtonState()
	{
	
		if(!_buyUnderway)
		{
			_buyButton.OnNetworkActivityComplete();
			_qtySilverLabel.color = (_canAffordSilver)? Color.white: Utilities.KOTR_Red_Color;
			_qtyRestSilverLabel.color = (_canAffordResource)? Color.white: Utilities.KOTR_Red_Color;
			_buyButton.ForceState((_canAffordSilver && _canAffordResource)? UINetworkImageButton.State.kNormal: UINetworkImageButton.State.kDisabled);
		}
		else
		{
			_buyButton.ForceState(UINetworkImageButton.State.kDisabled);
		}
	}

	public void SetupRow(int id, ResourceTypes resType, int silverQty ,int resQty, TradeResourcesCallback buttonCallback, bool canAffordSilver, bool canAffordResource)
	{
		_silverQty = silverQty;
		_resQty = resQty;
		_resType = resType;
		// Removing before adding keeps one copy of the same delegate. A different delegate passed
		// in a later call is added alongside the earlier one.
		_tradeCallback -= buttonCallback;
		_tradeCallback += buttonCallback;
		_canAffordSilver = canAffordSilver;
		_canAffordResource = canAffordResource;
		
		_silverSingleResource.Init(ResourceTypes.SILVER, Belvevik.Kotr.View.Shared.Mil2.SingleDistrictGridItem.Variant.ACTIVE, Belvevik.Kotr.View.Shared.Mil2.SingleDistrictGridItem.Size.LARGE, 0, true);

		_qtySilverLabel.text = L10NUtils.LocalizeNumber(silverQty);
		
		_resSingleResource.Init(resType, Belvevik.Kotr.View.Shared.Mil2.SingleDistrictGridItem.Variant.ACTIVE, Belvevik.Kotr.View.Shared.Mil2.SingleDistrictGridItem.Size.LARGE, 0, true);
		
		_qtyRestSilverLabel.text = L10NUtils.LocalizeNumber(resQty);
		
		// Re-subscribing the same way keeps a single ButtonPressed handler however often the row
		// is set up.
		_buyButtonListener.onClick -= ButtonPressed;
		_buyButtonListener.onClick += ButtonPressed;
		
		if(_started)
		{
			CorrectButtonState();
		}
	}

	public delegate void TradeResourcesCallback (ResourceTypes resType, int silverQty, int resQty, UINetworkImageButton button);
}
