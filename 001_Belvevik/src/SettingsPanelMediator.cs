/*
 * Connects SettingsPanel to the accounts, payment gateway and settlement services. RegisterEvents,
 * which the panel calls in Awake, subscribes a total-spend callback and a CHANGE_NAME_RESPONSE
 * handler. The callback stores the spend in a field the panel polls, and the handler shows the
 * result of a name change and calls SettingsPanel.SetName on success. OnDestroy removes the spend
 * callback before the base cleanup.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.View.Common;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class SettingsPanelMediator : BaseMediator
{

	protected SettingsPanel _ui;
	
	/// <summary>
	/// Null means no answer has arrived yet or the last answer was invalid. The panel resets it to
	/// null before each request.
	/// </summary>
	public double? lifeTimeSpend;



	public SettingsPanelMediator (SettingsPanel ui)
	{
		this._ui = ui;
	}
	
	public override void RegisterEvents ()
	{
		base.RegisterEvents ();
		this.PaymentGatewayService.RegisterTotalSpendCallback(TotalSpendCallback);
		this.AddContextHandler (EventTypes.CHANGE_NAME_RESPONSE, NameChanged);
	}

	/// <summary>
	/// An invalid reply resets the value to null, so the panel's wait runs its full five seconds
	/// and then sends a spend of 0.
	/// </summary>
	private void TotalSpendCallback (bool valid, double spend)
	{
		if (valid) {
			lifeTimeSpend = spend;
		} else {
			lifeTimeSpend = null;
		}
	}
	
	public override void OnDestroy ()
	{
		if (this.PaymentGatewayService != null) {
			this.PaymentGatewayService.UnRegisterTotalSpendCallback(TotalSpendCallback);
		}
		base.OnDestroy ();
	}
	

	void NameChanged (Belvevik.RoboPuppy.Event evt)
	{
		// The cast assumes every event sent for CHANGE_NAME_RESPONSE is a ChangeNameResponse.
		ChangeNameResponse response = (ChangeNameResponse)evt;

		// Two error codes get their own alert text. Any other error code gets the invalid-name
		// text.
		if (response.Error) {
			if (response.ErrorCode == (int)Errors.NAME_ALREADY_CHANGED) {
				Utilities.ShowAlert(Alert.AlertType.confirmOnly,
		                            L10NUtils.Localize("player_change_name_result_error_title"),
			                        L10NUtils.Localize("player_change_name_result_error_body_already"));
			} else if(response.ErrorCode == (int)Errors.NAME_ALREADY_TAKEN) {
				Utilities.ShowAlert(Alert.AlertType.confirmOnly,
				                    L10NUtils.Localize("player_change_name_result_error_title"),
				                    L10NUtils.Localize("player_change_name_result_error_body_name_taken"));
			} else {
				Utilities.ShowAlert(Alert.AlertType.confirmOnly,
		                            L10NUtils.Localize("player_change_name_result_error_title"),
			                        L10NUtils.Localize("player_change_name_result_error_body_invalid"));
			}

		} else {

			Utilities.ShowAlert(Alert.AlertType.confirmOnly,
			                    L10NUtils.Localize("player_change_name_result_ok_title"),
			                    L10NUtils.Localize("player_change_name_result_ok_body"));
			this._ui.SetName(response.UserName);
		}
	}

	public string GetAccountId()
	{
		// The returned id becomes the suffix of the panel's PlayerPrefs keys.
		return AccountsService.GetUserAccount().InstanceAccountId;
	}

	/// <summary>
	/// Does nothing when there is no user account. Otherwise the reply arrives later through
	/// TotalSpendCallback.
	/// </summary>
	public void RequestLifeTimeSpendDollars()
	{
		UserAccount account = GetUserAccount();
		
		if(account != null)
			this.PaymentGatewayService.GetTotalSpend(account.MasterId, account.MasterSessionId);
	}

	/// <summary>
	/// This server-side count lets InitUI lock the change-name button for accounts with no stored
	/// flag.
	/// </summary>
	public int GetTimesNameChanged()
	{
		return KotrContext.Instance.Model.Kingdom.NameChangeCount;
	}

	public void RequestNameChange(string newName)
	{
		this.AccountsService.ChangeName(newName);
	}

	public string GetKingdomName()
	{
		return this.SettlementService.GetKingdomName();
	}

	public UserAccount GetUserAccount()
	{
		return this.AccountsService.GetUserAccount();
	}
}
