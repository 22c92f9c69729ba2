/*
 * Lets the player rename their kingdom once, and offers the option only after the tutorial is
 * complete. A per-account PlayerPrefs flag hides the button and blocks further prompts. The flag
 * is set after a successful change, or when the kingdom model already shows a prior change.
 * Confirmed input without profanity goes to the mediator, and flagged input shows an error. While
 * the kingdom keeps a default-looking name, the name label alternates with an info hint.
 */
using UnityEngine;
using System;
using System.Collections;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Services.Tutorial;

public class ChangeNameButton : MediatedUi 
{


	[SerializeField] private UIEventListener _listener;
	[SerializeField] private UILabel _infoLabel;
	[SerializeField] private UILabel _nameLabel;

	[SerializeField] private GameObject _button;
	

	/// <summary>
	/// Only SuccessfulNameChange sets this, which ends the FadeInOutInfo loop.
	/// </summary>
	private bool _nameHasChanged = false;
	
	TutorialManager _tutorialManager;
	bool _animationStarted = false;
	
	private void Start()
	{
		_tutorialManager = ClientSingleton.Instance.TutorialManager;
		
		_mediator = new ChangeNameButtonMediator(this);
		_mediator.RegisterEvents();
		
		_listener.onClick = delegate(GameObject go) {
			bool isOK = true;
			string key = GetNameKey();
			// A stored 1 means the rename is used up. If there is no key but the model count is
			// above zero, 1 is cached so later checks skip the model.
			if(PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key)== 1) {
				isOK = false;
			}
			else if(!PlayerPrefs.HasKey(key) && GetTimesNameChanged()>0){
				isOK = false;
				PlayerPrefs.SetInt(key, 1);
				PlayerPrefs.Save();
			}
			
			if(isOK) {
				Utilities.ShowInputAlert(
				L10NUtils.Localize("player_change_name_dialog_title"),                    
				L10NUtils.Localize("player_change_name_dialog_body"),
				L10NUtils.Localize("player_change_name_dialog_default"),
				18,
				true,
				delegate(InputAlert.Action action, string input) {
					if (action == InputAlert.Action.confirmed) {
		
						if(!ClientSingleton.Instance.SwearFilter.ContaintsProfanity(input)) {
							((ChangeNameButtonMediator)_mediator).RequestNameChange(input);
						}
						else {
							StartCoroutine(ShowAlert());
						}
					}
				});
			}
			else {
				_button.SetActive(false);
			}
		};
		
		if(_tutorialManager.TutorialComplete) {
			ShowInfo();
		}
		else {
			// Polls every second, starting after one second, until CheckIfTutorialComplete sees
			// completion and cancels itself.
			InvokeRepeating("CheckIfTutorialComplete", 1f, 1);
		}
	}

	

	private void CheckIfTutorialComplete() {
		if(_tutorialManager.TutorialComplete) {
			ShowInfo();
			
			try {
				if(IsInvoking("CheckIfTutorialComplete"))
					CancelInvoke("CheckIfTutorialComplete");
			}
			catch(Exception e) {
				Logger.LogUi(LogLevel.ERROR, string.Format("Exception occurred from CancelInvoke CheckIfTutorialComplete (msg: {0})", e.Message));
			}
		}
	}
	
	public void SuccessfulNameChange() {
		_nameHasChanged = true;
		_button.SetActive(false);
		
		PlayerPrefs.SetInt(GetNameKey(), 1);
		PlayerPrefs.Save();
	}
	
	IEnumerator ShowAlert() {
		yield return new WaitForSeconds(0.35f);
		Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("player_change_name_result_error_title"),									                     
			L10NUtils.Localize("player_change_name_result_error_body_invalid"));
	}
	
	private void ShowInfo() {
		

		bool isOK = true;
		string key = GetNameKey();
		if(PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key)== 1) {
			isOK = false;
		}
		else if(!PlayerPrefs.HasKey(key) && GetTimesNameChanged()>0){
			isOK = false;
			PlayerPrefs.SetInt(key, 1);
			PlayerPrefs.Save();
		}
		
		if(isOK) {
			// Only names starting with "kingdom" in any case, e.g. "Kingdom of X", start the hint
			// animation.
			if(SettlementService.GetKingdomName().ToLower().StartsWith("kingdom") 
				&& _tutorialManager.TutorialComplete)	
				StartCoroutine(FadeInOutInfo());
		} 
		else {
			_infoLabel.enabled = false;
			_nameLabel.alpha = 1f;
			_button.SetActive(false);
		}
	}
	
	private IEnumerator FadeInOutInfo() {
		_animationStarted = true;
		
		_infoLabel.enabled = true;
		_infoLabel.alpha = 0;
		
		// At 2 alpha units per second, each fade between 0 and 1 takes about half a second.
		float fadespeed = 2f;
		
		while(!_nameHasChanged)
		{
			// Each cycle shows the name for 3 seconds, fades to the info label, holds it for 3
			// seconds, then fades back.
			yield return new WaitForSeconds(3);
			
			while(_nameLabel.alpha > 0)
			{
				_nameLabel.alpha = Mathf.Max(_nameLabel.alpha - Time.deltaTime * fadespeed, 0);
				yield return null;
			}
			while(_infoLabel.alpha < 1)
			{
				_infoLabel.alpha = Mathf.Min(_infoLabel.alpha + Time.deltaTime * fadespeed, 1);
				yield return null;
			}
				
			yield return new WaitForSeconds(3);
			
			while(_infoLabel.alpha > 0)
			{
				_infoLabel.alpha = Mathf.Max(_infoLabel.alpha - Time.deltaTime * fadespeed, 0);
				yield return null;
			}
			while(_nameLabel.alpha < 1)
			{
				_nameLabel.alpha = Mathf.Min(_nameLabel.alpha + Time.deltaTime * fadespeed, 1);
				yield return null;
			}
		}
		
		// The flag is checked only between cycles, so a change made mid-cycle lets that cycle
		// finish first.
		_infoLabel.enabled = false;
	}
	
	//Get the total number of times the player has changed the kingdom name.
	public int GetTimesNameChanged() {
		return KotrContext.Instance.Model.Kingdom.NameChangeCount;
	}
	
	/// <summary>
	/// The format string is filled with the account id, so each account keeps its own flag.
	/// </summary>
	private string GetNameKey() {
		return string.Format(SettingsPanel.SET_NAME_PLAYER_PREF_KEY, AccountsService.GetUserAccount().InstanceAccountId);
	}

}
