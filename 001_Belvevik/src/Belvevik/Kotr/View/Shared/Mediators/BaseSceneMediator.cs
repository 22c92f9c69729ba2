using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Battles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Shared;
using Belvevik.Kotr.View.Shared.UI;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Client.Events;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belvevik.Kotr.View.Shared.Mediators
{
  public abstract class BaseSceneMediator : ErrorHandlingMediator
  {
    private const int IGNORE_BATTLE_REPORTS_AND_ARMY_RETURNED_ABOVE_THIS_LEVEL = 3;

    private IUIStateManager _stateManager;
    private SigilManager _sigilManager;
    private TutorialManager _tutorialManager;
    private NotificationProcessor _notificationProcessor;
    private List<string> _recentNotificationAckList;

    public BaseSceneMediator()
    {

      _stateManager = ClientSingleton.Instance.UIStateManager;
      _sigilManager = ClientSingleton.Instance.SigilManager;
      _tutorialManager = ClientSingleton.Instance.TutorialManager;
      _notificationProcessor = KotrContext.Instance.Model.NotificationProcessor;
      
      UIStateManagerEvents.OnNotificationSeenDelegate -= OnStateManagerAckNotification;
      UIStateManagerEvents.OnNotificationSeenDelegate += OnStateManagerAckNotification;

      _recentNotificationAckList = new List<string>();

      BattleService.SuscribeNewBattleReport(OnBattleServiceNewReport);

      List<Belvevik.Kotr.Model.BattleReport> battleReports = BattleService.GetBattleReports();

      foreach (Belvevik.Kotr.Model.BattleReport report in battleReports)
      {
        OnBattleServiceNewReport(report);
      }

      Active = true;
    }

    public static float KEEP_ALIVE_SECONDS = 180f; 
    public bool Active
    {
      get;
      set;
    }

    public void KeepAliveSessionTracker()
    {
      AccountsService.TrackSession();
    }


    public override void OnDestroy()
    {
      UIStateManagerEvents.OnNotificationSeenDelegate -= OnStateManagerAckNotification;

      BattleService.UnsuscribeNewBattleReport(OnBattleServiceNewReport);

      base.OnDestroy();
    }

    public override void RegisterEvents()
    {
      base.RegisterEvents();

      AddContextHandler("army_returned", HandleArmyReturnedNotification);
      AddContextHandler("battle_complete", HandleBattleCompleteNotification);
      AddContextHandler("upgrade_complete", HandleUpgradeComplete);
      AddContextHandler("level_up", HandleLevelUp);
      AddContextHandler("s_upg", HandleUpgradeStarted);

      AddContextHandler("OUTDATED_CLIENT_ERROR", HandleOutdatedClient);
      AddContextHandler("MAINTENANCE_MODE", (evt) =>
      {
        ClientSingleton.Instance.TransitionManager.LoadScene("maintenance", false);
      });

      AddContextHandler("commander_level_up", HandleCommanderLevelUp);
      AddContextHandler("equipment_researched", HandleResearchComplete);
      AddContextHandler("scout_spotted", HandleScoutSpotted);
      AddContextHandler("grief_shield", HandleGriefShield);
      AddContextHandler("returning_player", HandleReturningPlayer);
      AddContextHandler("ACKNOWLEDGE_NOTIFICATION_RESPONSE", AckNotificationServerResponse);
      AddContextHandler("combined_military_spawn", HandleMilitarySpawnComplete);
		
			AddContextHandler("exc_cmd_unlock", HandleExclusiveCommanderUnlock);
    }

    public void EnableNotifications()
    {
      // Notifications should be disabled:
      //   1) tutorial is not complete
      if (_tutorialManager.TutorialComplete)
      {
        SettlementService.EnableNotifications();

        KotrContext.Instance.CoroutineStarter.StartCoroutine(ShowLoginReport(KotrContext.Instance.Model.NotificationProcessor.LoginReport));
      }
    }

    private void OnBattleServiceNewReport(Belvevik.Kotr.Model.BattleReport report)
    {
      string otherUserId = report.IsAttacker ? report.DefenderId : report.AttackerId;
      string sigil = report.IsAttacker ? report.DefenderSigil : report.AttackerSigil;

      _sigilManager.UpdateSerializedSigil(otherUserId, sigil);
    }

    private struct Loot
    {
      public int _timber;
      public int _food;
      public int _stone;
      public int _ore;
      public int _silver;
      public int _workers;
    }

    
		private ControllerData GetPanelDefaultData(string resourceId, string notificationUID, UITypes type = UITypes.PANEL, SceneAnchor anchor = SceneAnchor.CENTER)
		{
      List<string> list = new List<string>(1);
      list.Add(notificationUID);
      return GetPanelDefaultData(resourceId, list, type, anchor);
		}

    private ControllerData GetPanelDefaultData(string resourceId, List<string> notificationList, UITypes type = UITypes.PANEL, SceneAnchor anchor = SceneAnchor.CENTER)
		{
			ControllerData controllerData = _stateManager.GetDefaultControllerData(resourceId);
			if (controllerData == null)
			{
				controllerData = new ControllerData();
				controllerData.Anchor = anchor;
			}
			controllerData.TypeOfUI = type;
			controllerData.NotificationUIDList = new List<string>(notificationList);
			controllerData.Animated = true;
			return controllerData;
		}

    private IEnumerator ShowLoginReport(LoginReportData loginReportData)
    {
      while (!loginReportData.Finalized)
      {
        yield return null;
      }

      GameObject go = _stateManager.InstantiateUI("LoginDefenseReportScreen", new object[] { loginReportData });
      _stateManager.ShowUI(go);
      ClientSingleton.Instance.UiModel.NumUnreadBattleReports += loginReportData.Reports.Count;
    }


    protected virtual void HandleGriefShield(Event evt)
    {
      NotificationEvent notEvent = (NotificationEvent)evt;

      if (_stateManager.IsShowingNotification(notEvent.Notification.Uuid) || _stateManager.IsQueuedNotification(notEvent.Notification.Uuid) )
      {
        return;
      }

      if (!CheckNotificationAttributes(notEvent.Notification, Notification.ATT_KEY_BATTLE_ID))
      {
        return;
      }

      string battleId = notEvent.Notification.Attributes[Notification.ATT_KEY_BATTLE_ID];

      ControllerData controllerData = GetPanelDefaultData("GriefShieldPopup", notEvent.Notification.Uuid, UITypes.PANEL, SceneAnchor.CENTER);
      GameObject go = _stateManager.InstantiateUI("GriefShieldPopup", controllerData, new object[] { battleId });
      _stateManager.ShowUI(go);
    }

    private void HandleReturningPlayer(Event evt)
    {
      NotificationEvent notEvent = (NotificationEvent)evt;
      AcknowledgeNotification(notEvent.Notification.Uuid);
    }

    private bool CheckNotificationAttributes(Notification note, params string[] requiredAttributes)
    {
      if (!note.ContainsAttributes(requiredAttributes))
      {
        AcknowledgeNotification(note.Uuid);
        return false;
      }

      return true;
    }

    protected virtual void HandleScoutSpotted(Event evt)
    {
      NotificationEvent notEvent = (NotificationEvent)evt;

      if (_tutorialManager.TutorialComplete )
      {
        if (_stateManager.IsShowingNotification(notEvent.Notification.Uuid) || _stateManager.IsQueuedNotification(notEvent.Notification.Uuid))
        {
          return;
        }

        if (!CheckNotificationAttributes(notEvent.Notification, Notification.ATT_KEY_NAME))
        {
          return;
        }

        string scoutName = notEvent.Notification.Attributes[Notification.ATT_KEY_NAME];
        MapPoint spottedAt = new MapPoint(int.Parse(notEvent.Notification.Attributes[Notification.ATT_KEY_X]), 
          int.Parse(notEvent.Notification.Attributes[Notification.ATT_KEY_Y]));

        ControllerData controllerData = GetPanelDefaultData("PopupWindowSmall", notEvent.Notification.Uuid, UITypes.PANEL, SceneAnchor.CENTER);
        GameObject go = _stateManager.InstantiateUI("PopupWindowSmall", controllerData, new object[] { "ScoutDetectedPopup", scoutName, spottedAt });
        _stateManager.ShowUI(go);

      }
      else
      {
        AcknowledgeNotification(notEvent.Notification.Uuid);
      }
    }

		
		protected virtual void HandleExclusiveCommanderUnlock(Event evt)
		{
			NotificationEvent notEvent = (NotificationEvent)evt;

			if (_stateManager.IsShowingNotification(notEvent.Notification.Uuid) || _stateManager.IsQueuedNotification(notEvent.Notification.Uuid))
			{
				return;
			}

			if (!CheckNotificationAttributes(notEvent.Notification, Notification.ATT_KEY_COMMANDER_ID))
			{
				return;
			}

			if (!ClientSingleton.Instance.TutorialManager.TutorialComplete)
			{
				return;
			}

			int commanderId = int.Parse(notEvent.Notification.Attributes[Notification.ATT_KEY_COMMANDER_ID]);

			CommanderData cmd = CommanderService.GetCommander(commanderId);

			ControllerData controllerData = GetPanelDefaultData("PopupWindow", notEvent.Notification.Uuid, UITypes.PANEL, SceneAnchor.CENTER);
			GameObject go = _stateManager.InstantiateUI("PopupWindow", controllerData, new object[] { "CommanderInfoPopup", cmd, 1 });
			_stateManager.ShowUI(go);

		}
		
    protected virtual void HandleResearchComplete(Event evt)
    {
      NotificationEvent notEvent = (NotificationEvent)evt;

      if (_stateManager.IsShowingNotification(notEvent.Notification.Uuid) || _stateManager.IsQueuedNotification(notEvent.Notification.Uuid))
      {
        return;
      }

      if (!CheckNotificationAttributes(notEvent.Notification, Notification.ATT_KEY_EQUIP_ID))
      {
        return;
      }

      int equipmentId = int.Parse(notEvent.Notification.Attributes[Notification.ATT_KEY_EQUIP_ID]);

      int level = MilitaryService.GetEquipmentLevelFromId(equipmentId);
      Equipment equipment = MilitaryService.GetEquipmentFromId(equipmentId);

      ControllerData controllerData = GetPanelDefaultData("PopupWindow", notEvent.Notification.Uuid, UITypes.PANEL, SceneAnchor.CENTER);
      GameObject go = _stateManager.InstantiateUI("PopupWindow", controllerData, new object[] { "EquipmentReadyPopup", equipment, level });
      _stateManager.ShowUI(go);

    }

    protected virtual void HandleLevelUp(Event evt)
    {
      NotificationEvent notEvent = (NotificationEvent)evt;

      if (_stateManager.IsShowingNotification(notEvent.Notification.Uuid) || _stateManager.IsQueuedNotification(notEvent.Notification.Uuid))
      {
        return;
      }

      if (!CheckNotificationAttributes(notEvent.Notification, Notification.ATT_KEY_REWARD_ID, Notification.ATT_KEY_LEVEL))
      {
        return;
      }

      string rewardId = notEvent.Notification.Attributes[Notification.ATT_KEY_REWARD_ID];
      string strLevel = notEvent.Notification.Attributes[Notification.ATT_KEY_LEVEL];
      int level = SettlementService.GetLevel();
      int.TryParse(strLevel, out level);

      Dictionary<string, UnclaimedReward> unclaimedRewards = SettlementService.GetUnclaimedRewards();

      if (!unclaimedRewards.ContainsKey(rewardId))
      {
        // There is no longer an UnclaimedReward for this notification, so ignore it...
        Logger.LogUi(LogLevel.INFO, string.Format("Received LEVELUP NOTIFICATION Level={0} (ID: {1}, UUID: {2}) that has no UnclaimedReward data. so instant acknolding it and ignoring it!", level, notEvent.Notification.Id, notEvent.Notification.Uuid));
        AcknowledgeNotification(notEvent.Notification.Uuid);
        return;
      }

      Logger.LogUi(LogLevel.INFO, string.Format("LEVELUP NOTIFICATION Level={0} (ID: {1}, UUID: {2})", level, notEvent.Notification.Id, notEvent.Notification.Uuid));
      // Don't allow auto ackknowledgement, because the rewardId is required later when they go to collect the reward.
      ControllerData controllerData = GetPanelDefaultData("LevelUpMessage", notEvent.Notification.Uuid, UITypes.PANEL, SceneAnchor.CENTER);
      controllerData.CloseOnBgClick = false;
      controllerData.AutoAckNotifications = false;

      GameObject go = _stateManager.InstantiateUI("LevelUpMessage", controllerData, new object[] { rewardId, level, notEvent.Notification.Uuid });

      _stateManager.ShowUI(go);

    }

	protected virtual void HandleCommanderLevelUp(Event evt)
		{
			NotificationEvent notEvent = (NotificationEvent)evt;

			if (_stateManager.IsShowingNotification(notEvent.Notification.Uuid) || _stateManager.IsQueuedNotification(notEvent.Notification.Uuid))
			{
				return;
			}

			if (!CheckNotificationAttributes(notEvent.Notification, Notification.ATT_KEY_COMMANDER_ID))
			{
				return;
			}

			int commanderId = int.Parse(notEvent.Notification.Attributes[Notification.ATT_KEY_COMMANDER_ID]);

			CommanderData cmd = CommanderService.GetCommander(commanderId);

			ControllerData controllerData = GetPanelDefaultData("PopupWindow", notEvent.Notification.Uuid, UITypes.PANEL, SceneAnchor.CENTER);
			GameObject go = _stateManager.InstantiateUI("PopupWindow", controllerData, new object[] { "CommanderLevelPopup", cmd });
			_stateManager.ShowUI(go);

		}

    protected virtual void HandleMilitarySpawnComplete(Event evt)
    {
      NotificationEvent notEvent = (NotificationEvent)evt;

      if (_stateManager.IsShowingNotification(notEvent.Notification.Uuid))
      {
        return;
      }

      int count = int.Parse(notEvent.Notification.Attributes[Notification.ATT_KEY_SPAWNED].Localize());
      int unitId = int.Parse(((NotificationEvent)evt).Notification.Attributes[Notification.ATT_KEY_UNIT_ID]);
      
      Logger.LogUi(LogLevel.INFO,string.Format("Adding ACKs for MilitaryPopup unitid={0} ({1})", unitId, string.Join(", ", notEvent.Notification.UuidList.ToArray())));


      ControllerData controllerData = GetPanelDefaultData("PopupWindow", notEvent.Notification.UuidList, UITypes.PANEL, SceneAnchor.CENTER);
      if (_stateManager.IsQueuedNotification(notEvent.Notification.Uuid))
      {
        _stateManager.UpdateQueuedNotification(controllerData.NotificationUIDList, controllerData, new object[] { "TroopReadyPopup", MilitaryService.GetUnitSpec(unitId), count });
      }
      else
      {
        GameObject go = _stateManager.InstantiateUI("PopupWindow", controllerData, new object[] { "TroopReadyPopup", MilitaryService.GetUnitSpec(unitId), count });
        
        _stateManager.ShowUI(go);
      }


    }

    protected virtual void HandleBattleCompleteNotification(Event evt)
    {
      NotificationEvent notEvent = (NotificationEvent)evt;

      if (CheckNotificationAttributes(notEvent.Notification, Notification.ATT_KEY_BATTLE_ID))
      {
        string battleId = notEvent.Notification.Attributes[Notification.ATT_KEY_BATTLE_ID];
        Belvevik.Kotr.Model.BattleReport report = BattleService.GetBattleReport(battleId);
		
		if (SettlementService.GetLevel() <= IGNORE_BATTLE_REPORTS_AND_ARMY_RETURNED_ABOVE_THIS_LEVEL)
		{
			if (_stateManager.IsShowingNotification(notEvent.Notification.Uuid) || _stateManager.IsQueuedNotification(notEvent.Notification.Uuid))
			{
				return;
			}
		
			if (report != null)
			{
			    ControllerData controllerData = GetPanelDefaultData("BattleReport", notEvent.Notification.Uuid, UITypes.PANEL, SceneAnchor.CENTER);
			    GameObject go = _stateManager.InstantiateUI("BattleReport", controllerData, new object[] { report.Id });

			    _stateManager.ShowUI(go);
			}
        }
        else if (Active)
        {
          ClientSingleton.Instance.UiModel.NumUnreadBattleReports++;
        }

      }

      AcknowledgeNotification(notEvent.Notification.Uuid);

    }

    protected virtual void HandleArmyReturnedNotification(Event evt)
    {
      NotificationEvent notEvent = (NotificationEvent)evt;

      AcknowledgeNotification(notEvent.Notification.Uuid);
    }

    private void PopulateLoot(Spoils spoils, ref Loot loot)
    {
      loot._food = spoils.Food;
      loot._stone = spoils.Stone;
      loot._ore = spoils.Ore;
      loot._timber = spoils.Timber;
      loot._workers = spoils.Workers;
      loot._silver = spoils.Silver;
    }

    private void PopulateLoot(IBattleResult result, ref Loot loot)
    {
      Spoils spoils = result.GetBattleSpoils();
      List<string> targets = result.GetTargets();

      loot._food = targets.Contains(Utilities.DISTRICT_FOOD_PRODUCTION) ? spoils.Food : -1;
      loot._stone = targets.Contains(Utilities.DISTRICT_STONE_PRODUCTION) ? spoils.Stone : -1;
      loot._ore = targets.Contains(Utilities.DISTRICT_ORE_PRODUCTION) ? spoils.Ore : -1;
      loot._timber = targets.Contains(Utilities.DISTRICT_TIMBER_PRODUCTION) ? spoils.Timber : -1;
      loot._workers = targets.Contains(Utilities.DISTRICT_CIVIC) ? spoils.Workers : -1;

      if (result.IsPve())
      {
        loot._food = spoils.Food;
        loot._stone = spoils.Stone;
        loot._ore = spoils.Ore;
        loot._timber = spoils.Timber;
        loot._workers = spoils.Workers;
      }

      loot._silver = spoils.Silver;
    }

    protected virtual void HandleUpgradeStarted(Event evt)
    {
    }

    protected virtual void HandleUpgradeComplete(Event evt)
    {
      NotificationEvent notEvent = (NotificationEvent)evt;

      // If we are already showing this notification or it is queued we ignore it
      if (_stateManager.IsShowingNotification(notEvent.Notification.Uuid) || _stateManager.IsQueuedNotification(notEvent.Notification.Uuid))
      {
        return;
      }

      if (!CheckNotificationAttributes(notEvent.Notification, Notification.ATT_KEY_UPGRADE_ID, Notification.ATT_KEY_DISTRICT_ID))
      {
        return;
      }

      string upgradeId = ((NotificationEvent)evt).Notification.Attributes[Notification.ATT_KEY_UPGRADE_ID];
      string districtId = ((NotificationEvent)evt).Notification.Attributes[Notification.ATT_KEY_DISTRICT_ID];


      ControllerData controllerData = GetPanelDefaultData("PopupWindow", notEvent.Notification.Uuid, UITypes.PANEL, SceneAnchor.CENTER);
      GameObject go = _stateManager.InstantiateUI("PopupWindow", controllerData, new object[] { "BuildingReadyPopup", upgradeId, districtId });
      _stateManager.ShowUI(go);

    }

    protected virtual void HandleOutdatedClient(Event evt)
    {
      ClientSingleton.Instance.TransitionManager.LoadScene("pleaseupdate", false);
    }
    
    private string GetDistrictIcon(string districtId)
    {
      if (Utilities.DISTRICT_FOOD_PRODUCTION.Equals(districtId))
      {
        return "small_text_icon_food";
      }
      if (Utilities.DISTRICT_ORE_PRODUCTION.Equals(districtId))
      {
        return "small_text_icon_ore";
      }
      if (Utilities.DISTRICT_STONE_PRODUCTION.Equals(districtId))
      {
        return "small_text_icon_stone";
      }
      if (Utilities.DISTRICT_TIMBER_PRODUCTION.Equals(districtId))
      {
        return "small_text_icon_timber";
      }
      return null;
    }

    private void AcknowledgeNotification(string notificationUID)
    {
      if (!Active)
        return;

      Dispatch(new AcknowledgeNotificationEvent(notificationUID));
    }

    private void OnStateManagerAckNotification(List<string> notificationUIDList)
    {
		if (!Active)
			return;
			
	  Logger.LogUi(LogLevel.INFO, string.Format("Sending ACK for Notifications ({0})", string.Join(", ", notificationUIDList.ToArray())));
      Dispatch(new AcknowledgeNotificationEvent(notificationUIDList));


      // Track the recently ACK'd notifications until they get a response, so I know which to clear out.
      foreach (string uid in notificationUIDList)
      {
        _recentNotificationAckList.Add(uid);
      }

    }


	
    private void AckNotificationServerResponse(Event evt)
    {
      AcknowledgeNofiticationResponseEvent notFicationEvent = (AcknowledgeNofiticationResponseEvent)evt;
      if (((ResponseEvent)notFicationEvent).Error)
      {
        Logger.LogUi(LogLevel.ERROR, string.Format("Error occurred ack notifications [{0}]", _recentNotificationAckList != null ? string.Join(", ", _recentNotificationAckList.ToArray()) : "NONE" ));
      }
      else if (_recentNotificationAckList.Count > 0)
      {
        // If NO ERROR, then we know the Server received our Ack Notification message, so clear them from our NotificationProcessor
        _notificationProcessor.ClearCombinedNotifications(_recentNotificationAckList);

        _recentNotificationAckList.Clear();
      }
    }
  }
}
