/*
 * Drives two radial menus on the world map: one for another player's kingdom and one for the
 * player's own kingdom. For a remote kingdom, SetKingdomInformation stores the viewed user id,
 * fills the crest, attack button and footer, and requests that kingdom's info. KingdomInfoCallback
 * then requests its alliance, and AllianceInfoCallback chooses which alliance action button to
 * show. AllianceDialogCallback applies the dialog result to client-side copies of the kingdom and
 * alliance data. The own-kingdom menu instead loads the local player's alliance. Both menus turn
 * off map panning while shown, through the MapTouchCapture found by the "BackgroundTouch" tag.
 */
using Belvevik.Kotr.Model.KingdomInfo;
using UnityEngine;

public class RemoteKingdomRadialMediatedUI : RadialMediatedUI
{
	private RemoteKingdomRadialMenu _remoteKingdomMenu = null;
	private MapTouchCapture _mtc = null;
	private string _userID;
	/// <summary>
	/// Info for the viewed kingdom, set by KingdomInfoCallback; its Alliance id is the target of a
	/// Join.
	/// </summary>
	private KingdomInfo _kingdomInfo;
	private Belvevik.Kotr.Model.Info.AllianceInfo _allianceInfo;
	/// <summary>
	/// Fresh copy of the local player's kingdom info, refilled on each alliance callback; a
	/// confirmed Join edits this copy.
	/// </summary>
	private KingdomInfo _ownKingdomInfo;
	
	public override IRadialMenu GetMenu()
	{
		return _remoteKingdomMenu;
	}

	protected override string GetMenuId()
	{
		return "RemoteKingdomRadialMenu";
	}

	protected override void MenuLoaded(GameObject menuObject)
	{
		_remoteKingdomMenu = menuObject.GetComponent<RemoteKingdomRadialMenu>();
        // SetMenuVisible(false) runs right after setup, so the menu starts hidden with its crest
        // released and panning allowed.
        _remoteKingdomMenu.SetupMenu(string.Empty, string.Empty);

        GameObject touchObject = GameObject.FindWithTag("BackgroundTouch");
		_mtc = touchObject.GetComponent<MapTouchCapture>();
		Belvevik.Shared.Utility.Utilities.Assert(_mtc != null);
		SetMenuVisible(false);

		_remoteKingdomMenu.SetAllianceButtonActive(false, AllianceDialogMediatedUI.AllianceDialogType.Create, string.Empty);
 	}

	private void OwnAllianceCallback(string allianceId, KingdomInfo info)
	{
		
	}

	private void AllianceInfoCallback(string allianceId, Belvevik.Kotr.Model.Info.AllianceInfo info)
	{
		_allianceInfo = info;
		_ownKingdomInfo = new KingdomInfo();
		// Filled by ref into a new instance, so earlier copies are not changed.
		SettlementService.GetOurKingdomInfo(ref _ownKingdomInfo);

		_remoteKingdomMenu.GetFooter().SetAlliance(_userID, info);

		// Only the first matching branch applies. A null info means the viewed kingdom has no
		// alliance, so no button is shown.
		if (_allianceInfo == null)
		{
			_remoteKingdomMenu.AllianceInfo = info;
			_remoteKingdomMenu.SetAllianceButtonActive(false, AllianceDialogMediatedUI.AllianceDialogType.Create, string.Empty);
		}
		else if (_allianceInfo.PendingMembers.Contains(_userID) && _allianceInfo.Members.Contains(Belvevik.Kotr.Context.KotrContext.Instance.Model.Kingdom.UserId))
		{
			_remoteKingdomMenu.SetAllianceButtonActive(true, AllianceDialogMediatedUI.AllianceDialogType.Decide, _userID);
		}
		else if (_allianceInfo.Members.Contains(_userID) && string.IsNullOrEmpty(_ownKingdomInfo.Alliance))
		{
			_remoteKingdomMenu.AllianceInfo = info;
			_remoteKingdomMenu.SetAllianceButtonActive(true, AllianceDialogMediatedUI.AllianceDialogType.Join, _kingdomInfo.Alliance);
		}
		else if (_allianceInfo.Members.Count > 0 && _allianceInfo.Members[0] == Belvevik.Kotr.Context.KotrContext.Instance.Model.Kingdom.UserId && _allianceInfo.Members.Contains(_userID))
		{
			_remoteKingdomMenu.SetAllianceButtonActive(true, AllianceDialogMediatedUI.AllianceDialogType.Kick, _userID);
		}
		else
		{
			_remoteKingdomMenu.SetAllianceButtonActive(false, AllianceDialogMediatedUI.AllianceDialogType.Create, string.Empty);
		}
	}

	private void KingdomInfoCallback(string userId, KingdomInfo info)
	{
		_kingdomInfo = info;
		if (!string.IsNullOrEmpty(info.Alliance))
		{
			// The flag is true only when the viewed alliance matches the local player's own
			// alliance.
			bool showOverlay = info.Alliance.Equals(Belvevik.Kotr.Context.KotrContext.Instance.Model.Kingdom.Alliance);
			AllianceInfoService.Request(info.Alliance, AllianceInfoCallback, showOverlay);
		}
		else
		{
			// With no alliance, the request is skipped and the same callback is called directly
			// with nulls.
			AllianceInfoCallback(null, null);
		}
	}

	/// <summary>
	/// This runs only after AllianceInfoCallback has shown a button, so _kingdomInfo and
	/// _allianceInfo are already set.
	/// </summary>
	private void AllianceDialogCallback(AllianceDialogMediatedUI.AllianceDialogType action, bool confirmed)
	{
		if (confirmed)
		{
			_remoteKingdomMenu.ResetAllianceButton(confirmed);
		}

		switch(action)
		{
			case AllianceDialogMediatedUI.AllianceDialogType.Kick:
				if (confirmed)
				{
				    // The viewed kingdom's alliance and the alliance member list are both updated
				    // locally, so the UI reflects the kick without a new request.
				    _kingdomInfo.SetClientSideAlliance(null);
				    _allianceInfo.RemoveClientSideMember(_userID);
				    _remoteKingdomMenu.ResetAllianceButton(true);
				}
				else
				{
					// On cancel, the same Kick action is turned back on and the selection is
					// cleared so the button can be pressed again.
					_remoteKingdomMenu.SetAllianceButtonActive(true, AllianceDialogMediatedUI.AllianceDialogType.Kick, _userID);
					_remoteKingdomMenu.ResetSelectedState();
				}
				break;
			case AllianceDialogMediatedUI.AllianceDialogType.Join:
				if (confirmed)
				{
					// The local player is added to the viewed kingdom's alliance in both the
					// own-kingdom copy and the alliance copy.
					_ownKingdomInfo.SetClientSideAlliance(_kingdomInfo.Alliance);
					_allianceInfo.AddClientSideMember(true, Belvevik.Kotr.Context.KotrContext.Instance.Model.Kingdom.UserId);
				}
				else
				{
					_remoteKingdomMenu.SetAllianceButtonActive(true, AllianceDialogMediatedUI.AllianceDialogType.Join, _kingdomInfo.Alliance);
					_remoteKingdomMenu.ResetSelectedState();
				}
				break;
			case AllianceDialogMediatedUI.AllianceDialogType.Decide:
				if (confirmed)
				{
					_allianceInfo.AddClientSideMember(false, _userID);
					_remoteKingdomMenu.ResetAllianceButton(true);
				}
				else
				{
				    // A declined pending user is cleared from both the kingdom and the alliance
				    // copies, the same as a kick.
				    _kingdomInfo.SetClientSideAlliance(null);
				    _allianceInfo.RemoveClientSideMember(_userID);
				    _remoteKingdomMenu.ResetAllianceButton(true);
				}
				break;
		}
	}

	public void SetKingdomInformation(string kingdomId, string kingdomName, int power, float distance, bool inDistanceRange, bool inLevelRange, bool shielded, int r, int rx, int ry)
	{
		// Alliance data and the alliance button are cleared before the async request, so nothing
		// from a previously viewed kingdom is shown while it is pending.
		_remoteKingdomMenu.GetFooter().SetAlliance(null, null);
		_remoteKingdomMenu.InitAllianceButton();
		_userID = kingdomId;
		KingdomInfoService.Request(_userID, KingdomInfoCallback, false);
		_remoteKingdomMenu.SetAllianceDialogCallback(AllianceDialogCallback);

		_remoteKingdomMenu.SetSettlementCrest(kingdomId, kingdomName);
        _remoteKingdomMenu.SetAttackButtonActive(inDistanceRange, inLevelRange, shielded);

        _remoteKingdomMenu.Shielded(shielded);
        _remoteKingdomMenu.GetFooter().SetAll(kingdomId, kingdomName, power, distance, inDistanceRange, inLevelRange, r, rx, ry);
    }

	public void SetMenuVisible(bool visible)
	{
		if (!visible)
		{
			_remoteKingdomMenu.ReleaseSettlementCrest();
		}
		_remoteKingdomMenu.gameObject.SetActive(visible);
		// Passing visible makes showing the menu disable panning and hiding it re-enable panning.
		DisablePan(visible);
	}

	protected override void DisablePan(bool disable)
	{
		// legacy auto-upgrade fix: persistent game object unable to survive scene unloads
		if (_mtc == null)
		{
			GameObject touchObject = GameObject.FindWithTag("BackgroundTouch");
			_mtc = touchObject.GetComponent<MapTouchCapture>();
			Belvevik.Shared.Utility.Utilities.Assert(_mtc != null);
		}

		// The capture is looked up again by tag when the cached reference is null, then its
		// panning flag is set to the inverse of disable.
		_mtc.AllowPanning = !disable;
	}
}

public class UserKingdomRadialMediatedUI : RadialMediatedUI
{

	private UserKingdomRadialMenu _userKingdomMenu = null;
	private MapTouchCapture _mtc = null;
	private string _userId;

	public override IRadialMenu GetMenu()
	{
		return _userKingdomMenu;
	}

	protected override string GetMenuId()
	{
		return "UserKingdomRadialMenu";
	}

	protected override void MenuLoaded(GameObject menuObject)
	{
		_userKingdomMenu = menuObject.GetComponent<UserKingdomRadialMenu>();
	    GameObject touchObject = GameObject.FindWithTag("BackgroundTouch");
		_mtc = touchObject.GetComponent<MapTouchCapture>();
		Belvevik.Shared.Utility.Utilities.Assert(_mtc != null);	
		SetMenuVisible(false);
	}
	
	public delegate void AllianceChanged();
	
	/// <summary>
	/// Runs the same alliance lookup as SetKingdomInformation, so the menu can reload alliance data
	/// after it changes.
	/// </summary>
	private void AllianceChangedCallback ()
	{
		// Load alliance info
		KingdomInfo ownKingdomInfo = new KingdomInfo();
		SettlementService.GetOurKingdomInfo(ref ownKingdomInfo);
		
		if(!string.IsNullOrEmpty(ownKingdomInfo.Alliance))
		{
			bool showOverlay = ownKingdomInfo.Alliance.Equals(Belvevik.Kotr.Context.KotrContext.Instance.Model.Kingdom.Alliance);
			AllianceInfoService.Request(ownKingdomInfo.Alliance, AllianceInfoCallback, showOverlay);
		}
		else
		{
			_userKingdomMenu.AllianceInfoCallback(null, null);
		}	
	}
	
	private void AllianceInfoCallback(string allainceId, Belvevik.Kotr.Model.Info.AllianceInfo info)
	{
		// Forwards the alliance only when ContainsPlayer() is true. Otherwise the menu is marked
		// as not in an alliance and is given nulls.
		if (info != null && info.ContainsPlayer())
		{
			_userKingdomMenu.AllianceInfoCallback(_userId, info);
		}
		else
		{
			_userKingdomMenu.SetInAlliance(false);
			_userKingdomMenu.AllianceInfoCallback(null, null);
		}
	}

	public void SetKingdomInformation(string userID, string kingdomName, int power, int watchTowerLevel, bool shielded, int r, int rx, int ry)
	{
		_userId = userID;
		KingdomInfo ownKingdomInfo = new KingdomInfo();
		SettlementService.GetOurKingdomInfo(ref ownKingdomInfo);
		bool ownAllianceExists = !string.IsNullOrEmpty(ownKingdomInfo.Alliance);
		_userKingdomMenu.SetSettlementCrest(userID, kingdomName);
		_userKingdomMenu.SetAll(kingdomName, ownAllianceExists, power, watchTowerLevel, shielded, r, rx, ry, AllianceChangedCallback);
		_userKingdomMenu.SetupMenu(string.Empty, string.Empty);
		
		// Load alliance info
		if(ownAllianceExists)
		{
			bool showOverlay = ownKingdomInfo.Alliance.Equals(Belvevik.Kotr.Context.KotrContext.Instance.Model.Kingdom.Alliance);
			AllianceInfoService.Request(ownKingdomInfo.Alliance, AllianceInfoCallback, showOverlay);
		}
		else
		{
			_userKingdomMenu.AllianceInfoCallback(null, null);
		}
	}

	public void SetMenuVisible(bool visible)
	{
		if (!visible)
		{
			_userKingdomMenu.ReleaseSettlementCrest();
		}
		_userKingdomMenu.gameObject.SetActive(visible);
		DisablePan(visible);
	}

	protected override void DisablePan(bool disable)
	{
		// legacy auto-upgrade fix: persistent game object unable to survive scene unloads
		if (_mtc == null)
		{
			GameObject touchObject = GameObject.FindWithTag("BackgroundTouch");
			_mtc = touchObject.GetComponent<MapTouchCapture>();
			Belvevik.Shared.Utility.Utilities.Assert(_mtc != null);
		}

		_mtc.AllowPanning = !disable;
	}
}
