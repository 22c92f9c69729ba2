/*
 * Radial menu opened on another player's kingdom, with alliance, attack and scout segments at
 * indices 0, 1 and 2 of _segments, in the order GetSegmentIds returns them. Attack and scout both
 * open AttackPlayerScreen, filled from the values cached in the footer. SetAllianceButtonActive
 * decides the alliance segment's icon and handler. SetAttackButtonActive routes an attack tap
 * either to the attack panel or to one of the refusal handlers. Handlers are removed before being
 * added, so repeated setup leaves at most one subscription per handler.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using System.Collections.Generic;
using UnityEngine;

public class RemoteKingdomRadialMenu : WorldMapRadialMenu
{
    IUIStateManager _stateManager;
    GameObject _sendAttackGO;
    GameObject _scoutingScreenGO;
    string _allianceData = string.Empty;
    AllianceDialogMediatedUI.AllianceDialogType _allianceButtonType;
    AllianceDialogMediatedUI.DialogDismissedCallBack _callback;

    RemoteKingdomRadialFooter _footer;

    [SerializeField]
    GameObject _shield;
    [SerializeField]
    GameObject _shieldLabel;

    /// <summary>
    /// The order fixes the indices used throughout: 0 alliance, 1 attack, 2 scout.
    /// </summary>
    protected override string[] GetSegmentIds()
    {
        return new string[] { "ALLIANCE", "ATTACK", "SCOUT" };
    }

    protected override string[] GetSegmentSprites()
    {
        // The alliance segment has no icon until SetAllianceButtonActive gives it one.
        return new string[] { string.Empty, ATTACK_ICON, SCOUT_ICON };
    }

    public AllianceInfo AllianceInfo { get; set; }

    /// <summary>
    /// The state manager is only available after Start, so opening dialogs or panels earlier would
    /// dereference null.
    /// </summary>
    void Start()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
    }
    /// <summary>
    /// This uses the cached _footer, which is filled only by GetFooter, so GetFooter must have run
    /// first.
    /// </summary>
    public void Shielded(bool shielded)
    {
        _shield.SetActive(shielded);
        _shieldLabel.SetActive(shielded);

        _footer.SetShielded(shielded);
    }

    /// <summary>
    /// A Join on a full alliance only shows an alert, and the alert unchecks the segment and
    /// returns the menu to its idle state. Any other case opens AllianceDialog with the dialog
    /// type, the dismiss callback and the extra data, in that order.
    /// </summary>
    void AllianceButtonClick(RadialSegment segment)
    {
        if (_allianceButtonType == AllianceDialogMediatedUI.AllianceDialogType.Join && AllianceInfo != null && AllianceInfo.IsFull)
        {
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("alliances_title"), L10NUtils.Localize("alliances_full"), delegate(Alert.Action action)
            {
                _segments[0].isChecked = false;
                SetState(RadialState.kAppearedNoSegmentSelected);
            });
        }
        else
        {
            var go = _stateManager.InstantiateUI("AllianceDialog", new object[3] { _allianceButtonType, _callback, _allianceData });
            _stateManager.ShowUI(go);
        }
    }

    public void ResetSelectedState()
    {
        SetState(RadialState.kAppearedNoSegmentSelected);
    }

    protected override void SegmentsLoaded(List<RadialSegment> segments)
    {
        // Removing before adding keeps one handler each even if segments are loaded again.
        segments[1].pressedOn -= ShowAttackPanel;
        segments[1].pressedOn += ShowAttackPanel;

        segments[2].pressedOn -= ShowScoutPanel;
        segments[2].pressedOn += ShowScoutPanel;
    }

    public void SetAllianceDialogCallback(AllianceDialogMediatedUI.DialogDismissedCallBack callback)
    {
        _callback = callback;
    }

    /// <summary>
    /// Unlike ResetAllianceButton, this leaves the current popout open.
    /// </summary>
    public void InitAllianceButton()
    {
        _segments[0].isChecked = false;
        _segments[0].pressedOn -= AllianceButtonClick;
        _segments[0].SetSprite(string.Empty);
    }

	/// <summary>
	/// The tap handler stays subscribed unless disableButton is true; the icon is cleared either
	/// way.
	/// </summary>
	public void ResetAllianceButton(bool disableButton)
	{
        _segments[0].isChecked = false; 

        if (disableButton)
        {
            _segments[0].pressedOn -= AllianceButtonClick;
        }

        _segments[0].SetSprite(string.Empty);
        
        DismissCurrentPopout();
	}

    public void SetAllianceButtonActive(bool active, AllianceDialogMediatedUI.AllianceDialogType buttonType = AllianceDialogMediatedUI.AllianceDialogType.Create, string data = "")
    {
        // The handler is always dropped first, so an inactive button ends with no handler and an
        // active one with exactly one.
        _segments[0].isChecked = false;
		_segments[0].pressedOn -= AllianceButtonClick;
        _allianceData = data;
        
        if (active)
        {
            _allianceButtonType = buttonType;

            _segments[0].pressedOn += AllianceButtonClick;

            // Create, the default type, has no case here and leaves the segment's current sprite
            // in place.
            switch (buttonType)
            {
                case (AllianceDialogMediatedUI.AllianceDialogType.Decide):
                    _segments[0].SetSprite(ALLIANCE_DECIDE_ICON);
                    break;

                case (AllianceDialogMediatedUI.AllianceDialogType.Kick):
                    _segments[0].SetSprite("alliance_leave");
                    break;

                case (AllianceDialogMediatedUI.AllianceDialogType.Join):
                    _segments[0].SetSprite(ALLIANCE_JOIN_ICON);
                    break;
            }
        }
        else
        {
            _segments[0].SetSprite(string.Empty);
        }
    }

    /// <summary>
    /// Checks run in a fixed order: distance, then shield, then level band. For example, a target
    /// that is both out of range and shielded gets the out-of-range refusal. Only a target that
    /// passes all three opens the attack panel.
    /// </summary>
    public void SetAttackButtonActive(bool inDistanceRange, bool inLevelBandRange, bool shielded)
    {
        RadialSegment segment = _segments[1];

        Utilities.ChangeSprite(segment._icon, ATTACK_ICON);

        // Every handler this method can add is removed first, so changing state never leaves two
        // responses to one tap.
        segment.pressedOn -= ShowAttackPanel;
        segment.pressedOn -= NotImplemented;
        segment.pressedOn -= CannotAttackOutOfDistanceRange;
        segment.pressedOn -= CannotAttackShielded;
		segment.pressedOn -= CannotAttackLevelRange;

        if (inDistanceRange && inLevelBandRange && !shielded)
        {
            segment.pressedOn += ShowAttackPanel;
        }
        else if(!inDistanceRange)
        {
            segment.pressedOn += CannotAttackOutOfDistanceRange;
        }
        else if(shielded)
        {
            segment.pressedOn += CannotAttackShielded;
        }
		else if (!inLevelBandRange)
		{
			segment.pressedOn += CannotAttackLevelRange;
		}
    }

    /// <summary>
    /// Scouting goes through the same attack screen.
    /// </summary>
    void ShowScoutPanel(RadialSegment segment)
    {
        ShowAttackPanel(segment);
    }

    void ShowAttackPanel(RadialSegment segment)
    {
        // The map manager is found by its scene object name, and the footer is read straight from
        // this object rather than from the _footer cache.
        var mapPanel = GameObject.Find("MapPanel (WorldMapManager)").GetComponent<WorldMapManager>();

        var footer = GetComponent<RemoteKingdomRadialFooter>();
        string kingdomId = footer.KingdomIdValue;
        string kingdomName = footer.KingdomNameValue;
        int kingdomLevel = footer.KingdomLevelValue;
        bool inLevelRange = footer.InLevelRange;

        // The screen expects its arguments in this order: map manager, kingdom id, name, alliance,
        // power, level-range flag and the kingdom-attack travel path.
        _sendAttackGO = _stateManager.InstantiateUI("AttackPlayerScreen", new object[] 
            {mapPanel, kingdomId, kingdomName, AllianceInfo, kingdomLevel, inLevelRange, mapPanel.GetTravelPath(WorldMapManager.AttackTargetType.KingdomAttack)});

        AttackPlayerScreen sendAttackScreen = _sendAttackGO.GetComponent<AttackPlayerScreen>();
        // When the screen closes, AttackScreenClosed unchecks the attack segment and clears
        // _sendAttackGO.
        sendAttackScreen.SecondaryHideCallback = AttackScreenClosed;

        _stateManager.ShowUI(_sendAttackGO);
    }

    protected override void DismissCurrentPopout()
    {
        SetState(RadialState.kAppearedNoSegmentSelected);
    }

    /// <summary>
    /// The footer is looked up once and cached on first call.
    /// </summary>
    public RemoteKingdomRadialFooter GetFooter()
    {
        if (_footer == null)
        {
            _footer = GetComponent<RemoteKingdomRadialFooter>();
        }

        return _footer;
    }

    public void ScoutingScreenClosed(MonoBehaviour widget)
    {
        _segments[2].isChecked = false;
        SetState(RadialState.kAppearedNoSegmentSelected);
        _scoutingScreenGO = null;
    }

    public void AttackScreenClosed(MonoBehaviour widget)
    {
        _segments[1].isChecked = false;
        SetState(RadialState.kAppearedNoSegmentSelected);
        _sendAttackGO = null;
    }

    public bool OpenAttackScreenOnAppear { get; set; }

    /// <summary>
    /// This is a one-shot request: the attack screen opens on the next appearance and the flag is
    /// cleared, so later appearances show the plain menu.
    /// </summary>
    protected override void Appeared()
    {
        base.Appeared();

        if (OpenAttackScreenOnAppear == true)
        {
            ShowAttackPanel(_segments[1]);
            OpenAttackScreenOnAppear = false;
        }
    }
}
