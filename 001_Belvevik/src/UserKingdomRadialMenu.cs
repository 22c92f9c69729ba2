/*
 * A three-segment radial menu for the player's own kingdom on the world map. Its alliance, shield
 * and watchtower segments open the alliance dialog, the defenses screen or the watchtower screen
 * through the UI state manager. SetAll fills the labels and stores the alliance-change callback,
 * and AllianceInfoCallback later replaces the alliance label once alliance data arrives.
 * _inAlliance picks both the alliance segment sprite and whether its dialog creates or leaves an
 * alliance. The defenses and watchtower screens are tracked in fields so that dismissing the menu
 * can hide them; their close callbacks uncheck the segment and clear the field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Context;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class UserKingdomRadialMenu : WorldMapRadialMenu
{
    #region SerializeFields
    [SerializeField]
    private UILabel _kingdomNameLevelLabel;
    [SerializeField]
    private UILabel _watchTowerLevelLabel;
    [SerializeField]
    private UILabel _allianceLabel;
    [SerializeField]
    private GameObject _shield;
    #endregion
    
    private IUIStateManager _stateManager;
    private GameObject _watchTowerGO;
    private GameObject _defensesGO;
    
    private bool _inAlliance;
    private UserKingdomRadialMediatedUI.AllianceChanged _allianceChangedCallback;
    
    private string _userId = string.Empty;
    private AllianceInfo _allianceInfo;
    
    protected override string[] GetSegmentIds()
    {
        // The segment order here fixes the indexes used everywhere else: 0 is alliance, 1 is
        // shield and 2 is watchtower.
        return new string[]{"ALLIANCE","SHIELD","WATCHTOWER"};
    }
    
    protected override string[] GetSegmentSprites() 
    {
        // The alliance sprite follows _inAlliance: leave when in an alliance, create otherwise.
        if (_inAlliance) {
            return new string[]{"alliance_leave",SHIELD_ICON,WATCHTOWER_ICON};
        }
        else {
            return new string[]{ALLIANCE_CREATE_ICON,SHIELD_ICON,WATCHTOWER_ICON};
        }
    }
    
    ///<summary>
    /// if we aren't in an alliance this should always be set correctly to the server
    /// if we are in an alliance we need to query the server to know our current alliance
    ///</summary>
    public void SetInAlliance(bool inAlliance)
    {
        _inAlliance = inAlliance;
        // Setting true changes only the flag; the sprite switches to leave after a confirmed
        // Create in AllianceButtonCallback.
        if (!_inAlliance) 
        {
            _segments[0].SetSprite(ALLIANCE_CREATE_ICON);
        }
    }
    
    
    public void SetAll(String kingdomName, bool inAlliance, int power, int watchTowerLevel, bool shielded, int r, int rx, int ry, UserKingdomRadialMediatedUI.AllianceChanged allianceChangedCallback)
    {
        _shield.SetActive(shielded);
        _kingdomNameLevelLabel.text = String.Format(L10NUtils.Localize("kingdom_name_power"),kingdomName, power);
        _watchTowerLevelLabel.text = String.Format(L10NUtils.Localize("watchtower_power"), watchTowerLevel);
        // The alliance label starts as the no-alliance text in grey; AllianceInfoCallback replaces
        // it when data for the user arrives.
        _allianceLabel.text = L10NUtils.Localize("chatscreen_sub_no_alliance");
        _allianceLabel.color = Utilities.KOTR_Grey_Color;
        _inAlliance = inAlliance;
        // Kept for AllianceButtonCallback, which invokes it after every alliance dialog closes.
        _allianceChangedCallback = allianceChangedCallback;
    }
    
    public void AllianceInfoCallback(string userId, AllianceInfo info)
    {
        // _userId is stored even when info is null, for the client-side removal on Leave.
        _userId = userId;
        if (info != null)
        {
            _allianceInfo = info;
            
            // Members are checked before PendingMembers, so a user in both lists is shown as a
            // member. The format receives the colour, alliance name, a role text, the member count
            // and the maximum. For the creator the role is the leader text; for other members it
            // is empty.
            if (info.Members.Contains(userId))
            {
                String creator = userId == info.Creator ? L10NUtils.Localize("alliances_description_leader") : string.Empty;
                _allianceLabel.text = string.Format(L10NUtils.Localize("alliances_description"),
                    Utilities.COLOR_Alliance_own,
                    info.Name,
                    creator,
                    info.Members.Count,
                    info.MaxMembers);
                _allianceLabel.color = Color.white;
            }
            else if (info.PendingMembers.Contains(userId))
            {
                // Pending users get the same format with the pending text in the role slot.
                _allianceLabel.text = string.Format(L10NUtils.Localize("alliances_description"),
                    Utilities.COLOR_Alliance_own,
                    info.Name,
                    L10NUtils.Localize("alliances_description_pending"),
                    info.Members.Count,
                    info.MaxMembers);
                _allianceLabel.color = Color.white;
            }
            else
            {
                _allianceLabel.text = L10NUtils.Localize("chatscreen_sub_no_alliance");
                _allianceLabel.color = Utilities.KOTR_Grey_Color;
            }
        }
        else
        {
            _allianceLabel.text = L10NUtils.Localize("chatscreen_sub_no_alliance");
            _allianceLabel.color = Utilities.KOTR_Grey_Color;
        }
    }
    
    private void Start()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
    }
    
    protected override void SegmentsLoaded(List<RadialSegment> segments)
    {
        // Each handler is removed before it is added, so loading the segments again leaves one
        // subscription per segment.
        segments[0].pressedOn -= new RadialSegment.PressedOn(AllianceButtonClick);
        segments[0].pressedOn += new RadialSegment.PressedOn(AllianceButtonClick);
        segments[1].pressedOn -= new RadialSegment.PressedOn(ShowDefenses);
        segments[1].pressedOn += new RadialSegment.PressedOn(ShowDefenses);
        segments[2].pressedOn -= new RadialSegment.PressedOn(ShowWatchTowerPanel);
        segments[2].pressedOn += new RadialSegment.PressedOn(ShowWatchTowerPanel);
	}
    
    private void AllianceButtonCallback(AllianceDialogMediatedUI.AllianceDialogType dialogType, bool confirmed)
    {
        // The menu is reset and the change callback runs whether or not the dialog was confirmed.
        AllianceDialogClosed();
            
        if (_allianceChangedCallback != null)
        {
            _allianceChangedCallback();
        }
        
        if (confirmed)
        {
            switch (dialogType)
            {
                case AllianceDialogMediatedUI.AllianceDialogType.Create:
                    _segments[0].SetSprite("alliance_leave");
                    _inAlliance = true;
                    break;
                
                case AllianceDialogMediatedUI.AllianceDialogType.Leave:
                    _segments[0].SetSprite(ALLIANCE_CREATE_ICON);
                    _inAlliance = false;
                    // _allianceInfo is null until AllianceInfoCallback has run with non-null info.
                    if (_allianceInfo != null)
                    {
                        _allianceInfo.RemoveClientSideMember(_userId);
                    }
                    break;
            }
        }
    }
    
    private void AllianceButtonClick(RadialSegment segment) 
    {
        // The dialog receives its type first and its dismissal callback second. The type is Leave
        // when already in an alliance and Create otherwise.
        object[] parameters = new object[2];
        parameters[0] = _inAlliance ? AllianceDialogMediatedUI.AllianceDialogType.Leave : AllianceDialogMediatedUI.AllianceDialogType.Create;
        parameters[1] = new AllianceDialogMediatedUI.DialogDismissedCallBack(AllianceButtonCallback);
        
        GameObject allianceDialogGO = _stateManager.InstantiateUI("AllianceDialog", parameters); 
        _stateManager.ShowUI(allianceDialogGO); 
    }

    private void ShowDefenses(RadialSegment segment)
    {
        _defensesGO = _stateManager.InstantiateUI("DefensesScreen");
        var script = _defensesGO.GetComponent<DefensesPlayerScreen>();
     	// The close callback lets the menu uncheck the shield segment and forget the screen when
     	// it closes on its own.
     	script.SecondaryHideCallback = DefensesScreenClosed;
        _stateManager.ShowUI(_defensesGO);
    }
    
    private void ShowWatchTowerPanel(RadialSegment segment)
    {
        WatchTowerManager watchTowerManager = GameObject.FindGameObjectWithTag("WatchTower").GetComponent<WatchTowerManager>();
		if (watchTowerManager != null)
		{
			// The upgrade circle is turned on while the watchtower screen is open and turned off
			// again in WatchTowerScreenClosed.
			watchTowerManager.ShowNextUpgradeCircle(true);	
			_watchTowerGO = _stateManager.InstantiateUI("WatchTowerScreen");
			var script = _watchTowerGO.GetComponent<WatchTowerScreen>();
			script.SecondaryHideCallback = WatchTowerScreenClosed;
			_stateManager.ShowUI(_watchTowerGO);
		}
    }

    protected override void Dismissed()
    {
        base.Dismissed();
        // Child screens are hidden and forgotten only when a popout is current.
        if (_currentPopout != null)
        {
            if (_watchTowerGO != null)
            {
                _stateManager.HideUI(_watchTowerGO);
                _watchTowerGO = null;
            }

            if (_defensesGO != null)
            {
                _stateManager.HideUI(_defensesGO);
                _defensesGO = null;
            }
        }
    }

    protected override void DismissCurrentPopout()
    {
        // Hides any open child screen without clearing _watchTowerGO or _defensesGO, then returns
        // to the no-segment-selected state.
        if (_watchTowerGO != null)
        {
            _stateManager.HideUI(_watchTowerGO);
        }
        
        if (_defensesGO != null)
        {
            _stateManager.HideUI(_defensesGO);
        }

        SetState(RadialState.kAppearedNoSegmentSelected);
    }

    public override IRadialFooter GetFooter()
    {
        // This menu has no footer.
        return null;
    }

    private void AllianceDialogClosed()
    {
        // Each close handler unchecks the segment at the same index that opened its screen.
        _segments[0].isChecked = false;
        SetState(RadialState.kAppearedNoSegmentSelected);
    }

    private void DefensesScreenClosed(MonoBehaviour widget)
    {
        _segments[1].isChecked = false;
        SetState(RadialState.kAppearedNoSegmentSelected);
        _defensesGO = null;
    }
    
    private void WatchTowerScreenClosed(MonoBehaviour widget)
    {
        _segments[2].isChecked = false;
        SetState(RadialState.kAppearedNoSegmentSelected);
        
        _watchTowerGO = null;
	    
	WatchTowerManager watchTowerManager = GameObject.FindGameObjectWithTag("WatchTower").GetComponent<WatchTowerManager>();
	if (watchTowerManager != null)
	{
		watchTowerManager.ShowNextUpgradeCircle(false);
	}
    }
}
