/*
 * Shows one battle report. InitUI stores the report id and creates the mediator. ShowUI resets the
 * view, gets the report from the mediator and fills the labels, army displays and resource or tile
 * bars in SetupData, then plays the show tween. SetupData ends by asking the mediator for the
 * opponent's kingdom info; OnUpdateOpponmentInfo stores that info, and the view-on-map button uses
 * it. LogItemsToString turns battle log rounds into colored, localized text for the sequence tab,
 * and the summary and sequence radio buttons swap which group is visible. HideUI drops the
 * mediator and the cached report and opponent info, so the report-based properties only work
 * between ShowUI and HideUI.
 */
#pragma warning disable

using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Battles;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.BattleReport.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleReportUI : MediatedUi, IUIManaged
{
  public static readonly string RES_ID = "BattleReport";
  private static readonly string BATTLE_REPORTS_LIST_RESOURCE_ID =
    "BattleReportsList";
  /// <summary>
  /// Compared against report.BattleType; the other battle types checked in this class are the
  /// literals RAID and RESOURCE_TILE.
  /// </summary>
  private static readonly string PVE_BATTLE = "PVE";

  [SerializeField] private UILabel _resultTitle;

  [SerializeField] private BattleResultDetailWidget _resultDetail;

  [SerializeField] private UILabel _playerName;

  [SerializeField] private UILabel _opponentName;

  [SerializeField] private UILabel _resourceTitle;

  [SerializeField] private UILabel _playerLevel;

  [SerializeField] private UILabel _opponentLevel;

  [SerializeField] private BattleReportArmyDisplay _playerArmyDisplay;

  [SerializeField] private BattleReportArmyDisplay _opponentArmyDisplay;

  [SerializeField] private GameObject _opponentShieldedDisplay;

  [SerializeField] private UISprite _pveIcon;

  [SerializeField] private SigilSpriteController _opponentCrest;

  [SerializeField] private UIEventListener _closeButton;

  [SerializeField] private UIEventListener _viewOnMapButton;

  [SerializeField] private GameObject _additionalAttackInfoArea;

  [SerializeField] private BattleReportResourcesWidget _resourcesBar;

  [SerializeField] private GameObject _counquerableTileBar;

  [SerializeField] private UILabel _counquerableTileResultText;

  [SerializeField] private UILabel _counquerableTileResultTitle;

  [SerializeField] private BattleReportResourceTarget _conquerableTileResourceLost;

  [SerializeField] private UIAtlas _mapAtlas;

  [SerializeField] private BattleSequenceManager _battleSequenceManager;

  [SerializeField] private RadioButton _summaryButton;
  [SerializeField] private RadioButton _sequenceButton;
  [SerializeField] private GameObject _summaryGroup;
  [SerializeField] private GameObject _sequenceGroup;
  [SerializeField] private UIDraggablePanel _sequenceDragPanel;

  [SerializeField] private GameObject _opponentPositionHolder;
  [SerializeField] private UILabel _opponentPositionLabel;

  [SerializeField] private TweenGroup _showHideTween;

  /// <summary>
  /// Id of the other side: the defender when the viewing player attacked, otherwise the attacker.
  /// It reads _report, so it needs a report set by SetupData.
  /// </summary>
  private string OpponentUserId
  {
    get
    {
      return _report.IsAttacker ? _report.DefenderId : _report.AttackerId;
    }
  }

  /// <summary>
  /// Typed alias of the inherited _mediator, assigned once in InitUI together with it.
  /// </summary>
  private BattleReportMediator _battleReportMediator;
  /// <summary>
  /// Set from the first InitUI argument and kept until a later InitUI call supplies another; ShowUI
  /// looks the report up by it.
  /// </summary>
  private string _battleReportId;
  private OnAnimationCompleted _callback;
  private IUIStateManager _stateManager;
  private BattleReport _report;
  /// <summary>
  /// Opponent kingdom info set by OnUpdateOpponmentInfo. It stays null until that call and is
  /// cleared in HideUI, and map navigation is skipped while it is null.
  /// </summary>
  private KingdomInfo _oppInfo;

  private bool IsPveReport
  {
    get
    {
      return _report.BattleType.Equals(PVE_BATTLE);
    }
  }

  private bool HasCarryBonus
  {
    get { return _report.IsWinner && _report.IsAttacker; }
  }

  /// <summary>
  /// True only for an attacking, cross-realm report with a positive XpBonus; it gates the extra
  /// cross-realm detail line in SetupData.
  /// </summary>
  private bool HasCrossRealmBonus
  {
    get { return _report.IsAttacker && _report.IsCrossRealm && _report.XpBonus > 0; }
  }

  /// <summary>
  /// Each handler is removed before it is added, so a repeated Awoken leaves one subscription per
  /// event instead of stacking duplicates.
  /// </summary>
  protected override void Awoken()
  {
    _stateManager = ClientSingleton.Instance.UIStateManager;

    _closeButton.onClick -= OnCloseClick;
    _closeButton.onClick += OnCloseClick;

    _viewOnMapButton.onClick -= OnViewOnMapClick;
    _viewOnMapButton.onClick += OnViewOnMapClick;

    _summaryButton.onStateChange -= TabChange;
    _summaryButton.onStateChange += TabChange;

    _sequenceButton.onStateChange -= TabChange;
    _sequenceButton.onStateChange += TabChange;
  }

  /// <summary>
  /// Both radio buttons route here, and only the switch-on call acts. The sequence panel's scroll
  /// position is reset each time that tab is shown, so it never opens part-way down an earlier
  /// list.
  /// </summary>
  private void TabChange(bool on, RadioButton button)
  {
    if(on)
    {
      if(button == _summaryButton)
      {
        _summaryGroup.SetActive(true);
        _sequenceGroup.SetActive(false);
      }
      else if(button == _sequenceButton)
      {
        _summaryGroup.SetActive(false);
        _sequenceGroup.SetActive(true);
        if(_sequenceDragPanel != null)
        {
          _sequenceDragPanel.ResetPosition();
        }
      }
    }
  }

  private void OnCloseClick(GameObject go)
  {
    _stateManager.HideUI(gameObject);
  }

  private void OnViewOnMapClick(GameObject go)
  {
    _stateManager.HideUI(gameObject);

    if (_stateManager.IsShowing (BATTLE_REPORTS_LIST_RESOURCE_ID))
    {

    }

    // Without opponent info, such as in PVE or before OnUpdateOpponmentInfo has run, closing the
    // panel is the only effect.
    if (_oppInfo != null)
    {
      ClientSingleton.ShowMapPoint(_oppInfo.Position);
    }
  }

  /// <summary>
  /// Stores the opponent info and shows the view-on-map button for every battle type except PVE.
  /// For raids it also prints the opponent's position, in red when cross-realm; that path reads
  /// info.Position, so info must be non-null for raids.
  /// </summary>
  public void OnUpdateOpponmentInfo(KingdomInfo info)
  {
    _oppInfo = info;
    _viewOnMapButton.gameObject.SetActive(!IsPveReport);
    bool isRaid = _report.BattleType.Equals("RAID");
    _opponentPositionHolder.SetActive(isRaid);
    if (isRaid) {
      _opponentPositionLabel.text = _oppInfo.Position.ToFancyString();
      _opponentPositionLabel.color = _report.IsCrossRealm ? Color.red : Color.white;
    } 
  }

  #region IUIManaged Methods

  /// <summary>
  /// The mediator is created on the first call and reused afterwards. When present, args[0] must be
  /// a report id string; with no arguments the earlier id stays.
  /// </summary>
  public void InitUI(params object[] args)
  {
    if (_mediator == null)
    {
      _mediator = new BattleReportMediator(this);
      _battleReportMediator = (BattleReportMediator) _mediator;
    }

    if (args.Length > 0)
    {
      _battleReportId = (string)args[0];
    }
  }

  /// <summary>
  /// Returns to the summary tab and empties the round list and detail lines, so nothing from the
  /// previous report shows while the new one is filled.
  /// </summary>
  public void ResetUI()
  {
    _summaryButton.isChecked = true;
    _sequenceButton.isChecked = false;
    _battleSequenceManager.Clear();
    _resultDetail.SetDetails(new List<string>());
  }

  /// <summary>
  /// The view is reset and filled before the tween starts, so the panel animates in with the new
  /// report's content.
  /// </summary>
  public void ShowUI(OnAnimationCompleted callback)
  {
    ResetUI();
    SetupData(_battleReportMediator.GetReport(_battleReportId));

    // The OnAnimationCompleted callback is rebound as a TweenGroup.AllTweensCompleted delegate on
    // the same target and method, so the two delegate types need matching signatures. The caller
    // is notified when the tween group finishes.
    _showHideTween.onFinished = (TweenGroup.AllTweensCompleted) Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted),
                                callback.Target, callback.Method);
    _showHideTween.Play(true);
  }

  public void HideUI(OnAnimationCompleted callback)
  {
    // The mediator and report state are dropped before the hide tween plays, so the completion
    // callback runs after the data is gone.
    RemoveMediator();
    _report = null;
    _oppInfo = null;

    _showHideTween.onFinished = (TweenGroup.AllTweensCompleted) Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted),
                                callback.Target, callback.Method);
    _showHideTween.Play(false);
  }

  #endregion

  /// <summary>
  /// Builds one round's text as one localized line per log item, with newlines between lines and
  /// none after the last. Colors follow ownership rather than role: the viewing player's side is
  /// green, the opponent red, and injury and wall figures yellow.
  /// </summary>
  private string LogItemsToString(List<BattleLogItem> items, int finalRound, bool isPveBattle, bool playerStartedBattle, bool playerWon)
  {
    string summary = string.Empty;
    int totalLogCount = items.Count;
    int logIndex = 0;
    foreach (BattleLogItem item in items)
    {
      string oppCommanderText = string.Empty;
      string playerCommanderText = string.Empty;
      string playerUnitColor = Utilities.COLOR_KOTR_Green;
      string oppUnitColor = Utilities.COLOR_KOTR_Red;
      string extraTextColor = Utilities.COLOR_KOTR_Yellow;
      string injuriesTextColor = Utilities.COLOR_KOTR_Yellow;

      string attackingTeamText = string.Empty;
      string attackingAmountText = string.Empty;
      string defendingAmountText = string.Empty;
      string extraText = string.Empty;

      // True when the viewing player's side made this item's attack: either the player started the
      // battle and the item is an attacker entry, or neither is true. For example, a defending
      // player with item.IsAttacker false is the attacker for this item.
      bool isPlayerAttacker = (playerStartedBattle && item.IsAttacker) ||
                               (!playerStartedBattle && !item.IsAttacker);

      // Damage dealt and remaining wall HP, floored at zero. For example, TotalHp 500 and
      // TotalAttack 650 give 650 and 0.
      string wallsText = extraTextColor +
                         string.Format (L10NUtils.Localize ("wall_hp_total"),
                                        item.TotalAttack,
                                        Math.Max(0,item.TotalHp - item.TotalAttack)) +
                                        Utilities.COLOR_End;

      // In both branches playerCommanderText names the item's attacking unit and oppCommanderText
      // the defending unit, which is the order the format strings expect; only the colors follow
      // ownership. In PVE the opponent's units use ORC keys instead of TRINITY_UNIT keys.
      if(isPlayerAttacker)
      {
        attackingTeamText = L10NUtils.Localize("battle_report_yours");
        attackingAmountText = playerUnitColor + item.AttackingAmount + Utilities.COLOR_End;
        defendingAmountText = oppUnitColor + item.DefendingAmount + Utilities.COLOR_End;
        extraText = injuriesTextColor + item.InjuriesApplied + Utilities.COLOR_End;

        playerCommanderText = playerUnitColor + L10NUtils.Localize ("unit_TRINITY_UNIT_short_" +
                                                      item.AttackingUnit) + Utilities.COLOR_End;
        if(isPveBattle)
        {
          oppCommanderText = oppUnitColor + L10NUtils.Localize ("unit_ORC_short_" +
                                                      item.DefendingUnit) + Utilities.COLOR_End;
        } else {
          oppCommanderText = oppUnitColor + L10NUtils.Localize ("unit_TRINITY_UNIT_short_" +
                                                      item.DefendingUnit) + Utilities.COLOR_End;
        }
      } else {
        attackingAmountText = oppUnitColor + item.AttackingAmount + Utilities.COLOR_End;
        defendingAmountText = playerUnitColor + item.DefendingAmount + Utilities.COLOR_End;
        extraText = injuriesTextColor + item.InjuriesApplied + Utilities.COLOR_End;
        attackingTeamText = L10NUtils.Localize("battle_report_theirs");
        // Here the player's side defends, so the defending unit is green and the attacking unit
        // red.
        oppCommanderText = playerUnitColor + L10NUtils.Localize("unit_TRINITY_UNIT_short_" +
                                                    item.DefendingUnit) + Utilities.COLOR_End;
        if(isPveBattle)
        {
          playerCommanderText = oppUnitColor + L10NUtils.Localize("unit_ORC_short_" +
                                                   item.AttackingUnit) + Utilities.COLOR_End;
        } else {
          playerCommanderText = oppUnitColor + L10NUtils.Localize("unit_TRINITY_UNIT_short_" +
                                                   item.AttackingUnit) + Utilities.COLOR_End;
        }
      }

      // Alternates between the two wall texts by item position: indexes 0, 1 and 2 give suffixes
      // 1, 2 and 1.
      int attackStyleSeed = logIndex % 2 + 1;
      string loc;
      if (item.DefendingUnit == 999) {   // combat w wall
          loc = string.Format(L10NUtils.Localize("battle_report_sequence_walls_" + attackStyleSeed),
            attackingTeamText, attackingAmountText, playerCommanderText, wallsText);
      } else if (item.AttackingAmount > 0 && item.DefendingAmount > 0) {
          string attackStyle = "battle_report_sequence_simple";
          loc = string.Format(L10NUtils.Localize(attackStyle),
            attackingTeamText, attackingAmountText, playerCommanderText,
            defendingAmountText, oppCommanderText, extraText);
      } else {
          loc = string.Format(L10NUtils.Localize("battle_report_sequence_simple_attack_remainder"),
            attackingTeamText, playerCommanderText, oppCommanderText);
      }
      
      if (logIndex < totalLogCount - 1) {
        loc += "\n";
      }
      
      summary += loc;
      logIndex++;
    }
    return summary;
  }

  /// <summary>
  /// Fills the whole view from one report. Battles key 0 holds the outer rounds and key 1 the keep
  /// rounds; a missing key or a null list yields no rounds of that kind. The remaining steps then
  /// set the levels, crest, result title, detail lines, armies and either the resource bar or the
  /// tile bar, based on BattleType and on whether the player attacked and won.
  /// </summary>
  private void SetupData(BattleReport report)
  {

    ResetUI();

    _report = report;

    if (report != null && report.BattleLog != null)
    {
      // Marks this report as opened in PlayerPrefs under BR_ plus its id and saves at once.
      PlayerPrefs.SetString ("BR_" + report.Id, "viewed");
      PlayerPrefs.Save ();

      int outerRoundCount = 0;
      List<BattleRound> outerRound = null;
      if (report.BattleLog.Battles.ContainsKey(0))
      {
        outerRound = report.BattleLog.Battles[0];
        if(outerRound != null)
        {
          outerRoundCount = outerRound.Count;
        }
      }

      // Each round's log items become one string. The array lines up with the round list and is
      // passed to the sequence manager.
      string[] outerRoundText = new string[outerRoundCount];

      if(outerRoundCount > 0)
      {
        for(int i = 0; i < outerRoundCount; i++)
        {
          // Each call receives the total round count, the PVE flag and the player's attacker and
          // winner flags.
          outerRoundText[i] = LogItemsToString(outerRound[i].LogItems,
                                  outerRoundCount, report.BattleType.Equals (PVE_BATTLE), report.IsAttacker, report.IsWinner);
        }
      }

      int innerRoundCount = 0;
      List<BattleRound> innerRound = null;
      if (report.BattleLog.Battles.ContainsKey(1))
      {
        innerRound = report.BattleLog.Battles[1];
        
        if(innerRound != null)
        {
          innerRoundCount = innerRound.Count;
        }
      }

      // These keep-round strings become the second, keep section of the sequence list.
      string[] innerRoundText = new string[innerRoundCount];
      if(innerRoundCount > 0)
      {
        for(int i = 0; i < innerRoundCount; i++)
        {
          innerRoundText[i] = LogItemsToString(innerRound[i].LogItems, innerRoundCount,
                                  report.BattleType.Equals (PVE_BATTLE), report.IsAttacker, report.IsWinner);
        }
      }
      _battleSequenceManager.AddRounds(outerRoundText, innerRoundText);
    }

    // Both levels are hidden when either side's level is below 1. Otherwise the player's label
    // shows the attacker level if the player attacked, and the defender level if not.
    if (report.AttackerLevel < 1 || report.DefenderLevel < 1) {
      _playerLevel.gameObject.SetActive(false);
      _opponentLevel.gameObject.SetActive(false);
    } else {
      _playerLevel.gameObject.SetActive(true);
      _opponentLevel.gameObject.SetActive(true);

      if(report.IsAttacker)
      {
        _playerLevel.text = report.AttackerLevel.LocalizeNumber();
        _opponentLevel.text = report.DefenderLevel.LocalizeNumber();
      } else {
        _playerLevel.text = report.DefenderLevel.LocalizeNumber();
        _opponentLevel.text = report.AttackerLevel.LocalizeNumber();
      }
    }

    // PVE reports show the PVE icon in place of the opponent's sigil crest.
    if (!report.BattleType.Equals (PVE_BATTLE)) {
      _pveIcon.gameObject.SetActive(false);
      _opponentCrest.gameObject.SetActive(true);
      _opponentCrest.SetupSigilOwner(OpponentUserId,
                                   report.IsAttacker ? report.DefenderName : report.AttackerName,
                                   true);
    } else {
      _opponentCrest.gameObject.SetActive(false);
      _pveIcon.gameObject.SetActive(true);
    }

    // The title color and the localization key both follow the win flag, and the key suffix
    // follows the player's role; for example, a won defence uses battle_report_successful_defence.
    _resultTitle.color = report.IsWinner ?
                         Utilities.KOTR_Green_Color : Utilities.KOTR_Red_Color;

    _resultTitle.text = report.IsWinner ? L10NUtils.Localize("battle_report_successful_" +
                                                             (report.IsAttacker ? "attack" : "defence")) :
                                          L10NUtils.Localize("battle_report_failed_" +
                                                             (report.IsAttacker ? "attack" : "defence"));

    // Attackers see the header for loot gained and defenders the header for loot lost.
    _resourceTitle.text = L10NUtils.Localize(report.IsAttacker ? "battle_report_loot_gained" : "battle_report_loot_lost");

    // At most two lines are added here, the raid outcome and the cross-realm bonus, which fits the
    // detail widget's three labels.
    List<string> details = new List<string>();

    // A losing attacker gets the no-districts text. A winning attacker gets the keep text if the
    // keep was attacked, otherwise the district count. A defender gets a defended or lost text,
    // choosing between the keep text and the district count by KeepAttacked.
    if (report.BattleType.Equals("RAID"))
    {
      string resultString = string.Empty;

      if (report.IsAttacker)
      {
        if (!report.IsWinner)
        {
          resultString = L10NUtils.Localize("battle_report_no_districts_defeated");
        }
        else if (report.KeepAttacked)
        {
          resultString = string.Format(L10NUtils.Localize("battle_report_successful_keep_attack"));
        }
        else
        {
          resultString = string.Format(L10NUtils.Localize("battle_report_n_districts_defeated"), report.DistrictsAttacked.LocalizeNumber());
        }
      } else {
        if (report.IsWinner)
        {
          if (!report.KeepAttacked)
          {
            resultString = string.Format(L10NUtils.Localize("battle_report_n_districts_defended"), report.DistrictsAttacked.LocalizeNumber());
          }
          else
          {
            resultString = L10NUtils.Localize("battle_report_keep_defended");
          }
        }
        else
        {
          if (!report.KeepAttacked)
          {
            resultString = string.Format(L10NUtils.Localize("battle_report_n_districts_defeated"), report.DistrictsAttacked.LocalizeNumber());
          }
          else
          {
            resultString = L10NUtils.Localize("battle_report_keep_lost");
          }
        }
      }

      details.Add(resultString);
    }

    if (HasCrossRealmBonus)
    {
      // The bonus figure is XpBonus rounded and cast to int before it is localized.
      details.Add(string.Format(L10NUtils.Localize("battle_report_successful_crossrealm_attack"), ((int)Utilities.Round(_report.XpBonus)).LocalizeNumber()));
    }

    _resultDetail.SetDetails(details);

    _playerName.text = report.IsAttacker ? report.AttackerName : report.DefenderName;
    _opponentName.text = report.IsAttacker ? report.DefenderName : report.AttackerName;

    // Commanders and troops are picked by role, so the player's own army always goes to the player
    // display.
    Dictionary<int, BattleCommander> playerCommanders = report.IsAttacker ? report.AttackingCommanders : report.DefendingCommanders;
    Dictionary<int, BattleCommander> oppCommanders = report.IsAttacker ? report.DefendingCommanders : report.AttackingCommanders;
    
    if(playerCommanders.Count > 0)
    {
      _playerArmyDisplay.gameObject.SetActive(true);
      _playerArmyDisplay.SetData(playerCommanders, report.IsAttacker ? report.AttackingTroops : report.DefendingTroops, true, false);
    }
    else
    {
      _playerArmyDisplay.gameObject.SetActive(false);
    }

    // The opponent army is shown when it has commanders or the battle is PVE. PVE passes only
    // DefendingTroops and true as the last SetData flag. Otherwise the army is hidden and the
    // shielded marker appears if the defender was shielded.
    if(oppCommanders.Count > 0 || report.BattleType.Equals(PVE_BATTLE))
    {
      _opponentArmyDisplay.gameObject.SetActive(true);
      _opponentShieldedDisplay.SetActive(false);

      if(!report.BattleType.Equals (PVE_BATTLE)) {
        _opponentArmyDisplay.SetData (oppCommanders, report.IsAttacker ? report.DefendingTroops : report.AttackingTroops, false, false);
      } else {
        _opponentArmyDisplay.SetData (oppCommanders, report.DefendingTroops, false, true);
      }
    }
    else
    {
      _opponentArmyDisplay.gameObject.SetActive(false);
      _opponentShieldedDisplay.SetActive(report.IsDefenderShielded);
    }

    // RAID, RESOURCE_TILE and PVE count as attack battles with a resource bar; any other type
    // shows the conquerable tile bar with its result text. Each branch overrides the opponent
    // display visibility set just above.
    bool isAttackBattle = false;

    if(report.BattleType == "RAID" || report.BattleType.Equals("RESOURCE_TILE"))
    {
      isAttackBattle = true;
      _additionalAttackInfoArea.SetActive(true);
      _opponentArmyDisplay.gameObject.SetActive(oppCommanders.Count > 0);
    }
    else if (report.BattleType.Equals (PVE_BATTLE))
    {
      isAttackBattle = true;
      _additionalAttackInfoArea.SetActive (false);
      _opponentName.text = L10NUtils.Localize ("send_attack_pve_name");
      _opponentArmyDisplay.gameObject.SetActive (true);
    }
    else
    {
      _additionalAttackInfoArea.SetActive(false);

      _opponentArmyDisplay.gameObject.SetActive(oppCommanders.Count > 0);

      // The key is chosen by role and outcome; for example, a defender who lost gets
      // battle_report_conqurable_tile_failed_defense.
      _counquerableTileResultText.text = L10NUtils.Localize(report.IsAttacker ?
                               (report.IsWinner ? "battle_report_conqurable_tile_successful_attack" :
                                                  "battle_report_conqurable_tile_failed_attack") :
                               (report.IsWinner ? "battle_report_conqurable_tile_successful_defense" :
                                                  "battle_report_conqurable_tile_failed_defense"));
    }

    // Exactly one of the resource bar and the conquerable tile bar is visible.
    _resourcesBar.gameObject.SetActive(isAttackBattle);
    _counquerableTileBar.SetActive(!isAttackBattle);

    if (isAttackBattle)
    {
      // Keep raids and PVE set the first argument to true for every resource. Otherwise timber,
      // stone, ore and food set it only when their production district was targeted, and silver
      // only through isLosingKeepRaid. Bonus spoils are added only for the attacker; for example,
      // Silver 100 with SilverBonus 20 shows 120 to the attacker and 100 to the defender.
      bool isLosingKeepRaid = report.BattleType.Equals (PVE_BATTLE) || report.KeepAttacked;

      BattleReportResourceData silverData = 
        new BattleReportResourceData(isLosingKeepRaid, report.Spoils.Silver + (report.IsAttacker ? report.Spoils.SilverBonus : 0), report.IsWinner);
      BattleReportResourceData timberData = 
        new BattleReportResourceData(isLosingKeepRaid || report.TargetedDistricts.Contains(Utilities.DISTRICT_TIMBER_PRODUCTION), report.Spoils.Timber + (report.IsAttacker ? report.Spoils.TimberBonus : 0), report.IsWinner);
      BattleReportResourceData stoneData = 
        new BattleReportResourceData(isLosingKeepRaid || report.TargetedDistricts.Contains(Utilities.DISTRICT_STONE_PRODUCTION), report.Spoils.Stone + (report.IsAttacker ? report.Spoils.StoneBonus : 0), report.IsWinner);
      BattleReportResourceData oreData = 
        new BattleReportResourceData(isLosingKeepRaid || report.TargetedDistricts.Contains(Utilities.DISTRICT_ORE_PRODUCTION), report.Spoils.Ore + (report.IsAttacker ? report.Spoils.OreBonus : 0), report.IsWinner);
      BattleReportResourceData foodData = 
        new BattleReportResourceData(isLosingKeepRaid || report.TargetedDistricts.Contains(Utilities.DISTRICT_FOOD_PRODUCTION), report.Spoils.Food + (report.IsAttacker ? report.Spoils.FoodBonus : 0), report.IsWinner);

      _resourcesBar.SetupResources(silverData, timberData, stoneData, oreData, foodData);
    }

    (_mediator as BattleReportMediator).GetOpponmentInfo (OpponentUserId);
  }
}
