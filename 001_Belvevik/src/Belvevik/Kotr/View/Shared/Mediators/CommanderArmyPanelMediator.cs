/*
 * Connects a commander army panel to the commander, military, settlement, battle and world-info
 * services. Server events named in RegisterEvents mostly end in RefreshSelectedCommander, which
 * re-reads the shown commander and rebuilds the status widget. RegisterEvents also subscribes a
 * commander listener, and OnDestroy removes it, so the two calls come as a pair. The constructor
 * does not call RegisterEvents itself. Most public methods only forward the panel's reads and
 * requests to a service. RefreshCommanderStatusData builds a status snapshot, works out the state
 * to display, may fetch target info once, and then either updates or replaces the widget's data.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Events.WorldMap;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.View.Shared.Mediators
{
    public class CommanderArmyPanelMediator : BaseMediator
    {
        private CommanderArmyPanel _ui;

        public CommanderArmyPanelMediator(CommanderArmyPanel ui)
        {
            _ui = ui;
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();

            // Sync, level-up, heal, recall, return and battle events all re-read the selected
            // commander; squad updates, spawns and heal speedups each get their own handler.
            AddContextHandler("SYNC_RESPONSE", RefreshSelectedCommander);
            AddContextHandler("commander_level_up", RefreshSelectedCommander);
            AddContextHandler("UPDATE_SQUAD_RESPONSE", OnSquadUpdate);
            AddContextHandler("military_spawn", OnSpawnComplete);
            AddContextHandler("heal_army_response", RefreshSelectedCommander);
            AddContextHandler("rc_cmd_r", RefreshSelectedCommander);
            AddContextHandler("speedup_healing_response", OnHealResponseReceived);
            AddContextHandler("army_returned", RefreshSelectedCommander);
            AddContextHandler("battle_complete", RefreshSelectedCommander);

            // The listener added here is removed only in OnDestroy through UnregsiterService.
            RegisterService();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            UnregsiterService();
        }

        public void RegisterService()
        {
            CommanderService.RegisterCommanderListener(OnCommanderUpdate);
        }

        public void UnregsiterService()
        {
            CommanderService.UnRegisterCommanderListener(OnCommanderUpdate);
        }

        /// <summary>
        /// Updates the tab of whichever commander changed. The roster slot is looked up only for
        /// rostered commanders and is null otherwise. The full refresh runs only when the changed
        /// commander is the one the panel shows.
        /// </summary>
        private void OnCommanderUpdate(CommanderData commanderData)
        {
            _ui.UpdateCommanderTab(commanderData, commanderData.IsRostered ? CommanderService.GetCommanderRosterSlot(commanderData.Commander.Id) : null);
            if (commanderData.Id == _ui.CurrentCommanderId)
            {
                // Refresh actions
                RefreshSelectedCommander(null);
            }
        }

        public void HealCommander(int commanderId)
        {
            CommanderService.HealCommander(commanderId);
        }

        /// <summary>
        /// Silver and gold speedups differ only in the currency passed; the cost goes to the
        /// service unchanged.
        /// </summary>
        public void SpeedupSilverHealCommander(int commanderId, int cost)
        {
            CommanderService.SpeedupHealCommander(commanderId, cost,
                                                    SPEEDUP_CURRENCY.SILVER);
        }

        public void SpeedupHealCommander(int commanderId, int cost)
        {
            CommanderService.SpeedupHealCommander(commanderId, cost,
                                                    SPEEDUP_CURRENCY.GOLD);
        }

        public void RecallCommander(int commanderId)
        {
            CommanderService.RecallCommander(commanderId);
        }

        public void OnHealResponseReceived(Event evt)
        {
            _ui.NotifyHealResponseReceived();
        }

        /// <summary>
        /// Uses the default update=true, so each tick calls UpdateData on the status widget and
        /// never starts a target-info request.
        /// </summary>
        public override void PeriodicUpdate()
        {
            base.PeriodicUpdate();

            RefreshCommanderStatusData(_ui.CurrentCommanderId);
        }

        /// <summary>
        /// A spawn reuses the periodic refresh so the status is rebuilt at once, without waiting
        /// for the next tick.
        /// </summary>
        private void OnSpawnComplete(Event evt)
        {
            PeriodicUpdate();
        }

        /// <summary>
        /// The panel's own commander view is rebuilt only when a commander is selected (id not 0)
        /// and HasArmyChanged is false, so server data does not replace an army the panel has
        /// changed. The status refresh and UpdateStats run in every case.
        /// </summary>
        private void RefreshSelectedCommander(Event evt)
        {
            var firstCommanderId = _ui.CurrentCommanderId;
            var commanderData = GetCommanderData(_ui.CurrentCommanderId);

            if (firstCommanderId != 0 && !_ui.HasArmyChanged)
            {
                _ui.RefreshSelectedCommander(commanderData);
            }

            // Passing false takes the SetData path and allows the one-time target-info request.
            RefreshCommanderStatusData(commanderData.Commander.Id, false);

            _ui.UpdateStats();
        }

        /// <summary>
        /// Unlike RefreshSelectedCommander, this rebuilds the commander view even when
        /// HasArmyChanged is true, and then tells the panel the squad update finished.
        /// </summary>
        private void OnSquadUpdate(Event evt)
        {
            _ui.RefreshSelectedCommander(GetCommanderData(_ui.CurrentCommanderId));
            _ui.NotifySquadUpdateComplete();
        }

        public int GetArmyPointsPerTroop(int unitId)
        {
            var unitSpec = MilitaryService.GetUnitSpec(unitId);
            return unitSpec.ArmyPoints;
        }

        public void SubmitArmy(int commanderId, List<IUnitSlot> newSlots)
        {
            CommanderService.UpdateArmySlots(commanderId, newSlots);
        }

        public List<int> GetBaseEquipmentForUnit(int unitId)
        {
            return MilitaryService.GetBaseEquipmentForUnit(unitId);
        }

        public CommanderData GetCommanderData(int commanderId)
        {
            return CommanderService.GetCommander(commanderId);
        }

        public List<CommanderRosterSlot> GetCommanderRoster()
        {
            return CommanderService.GetCommanderRoster();
        }

        public List<UnitInfo> GetReservesList()
        {
            return MilitaryService.GetTroopPool(true);
        }

        public CommanderRosterSlot GetCommanderRosterSlot(int commanderId)
        {
            return CommanderService.GetCommanderRosterSlot(commanderId);
        }

        /// <summary>
        /// Indexes the roster list directly, so an index outside the roster throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public CommanderRosterSlot GetRosterSlot(int slotIndex)
        {
            return CommanderService.GetCommanderRoster()[slotIndex];
        }

        public UnitSpec GetUnitSpec(int troopId)
        {
            return MilitaryService.GetUnitSpec(troopId);
        }

        public IUnitSlot GetUnitSlot(int commanderId, int slotIndex)
        {
            return CommanderService.GetCommander(commanderId).Commander.Army.TroopSlots[slotIndex];
        }

        public int GetArmyPoints(int commanderId)
        {
            return CommanderService.GetCommander(commanderId).CommanderStats.ArmyPointsUsed;
        }

        /// <summary>
        /// Prices a slot list that has not been submitted, unlike GetArmyPoints, which reads the
        /// stored ArmyPointsUsed.
        /// </summary>
        public int GetModifiedArmyPoints(List<IUnitSlot> mutableSlots)
        {
            return CommanderService.CalcArmyPointsUsed(mutableSlots);
        }

        public int GetMaxArmyPoints(int commanderId)
        {
            return CommanderService.GetCommander(commanderId).Level.ArmyPoints;
        }

        public StrongVsStats GetStrongVsStats(List<IUnitSlot> slots)
        {
            return MilitaryService.GetStrongVsStats(slots);
        }

        /// <summary>
        /// Returns stats for the new slots together with their deltas against oldStats.
        /// </summary>
        public StrongVsStats GetStrongVsStatsAndDeltas(List<IUnitSlot> slots, StrongVsStats oldStats)
        {
            return MilitaryService.GetStrongVsStatsAndDeltas(slots, oldStats);
        }

        /// <summary>
        /// Ids of zero or below stand for "no commander" and return before any service is called.
        /// </summary>
        public void RefreshCommanderStatusData(int commanderId, bool update = true)
        {
            if (commanderId <= 0)
            {
                return;
            }

            // dontClearForUnknown starts false. It becomes true for raid targets and for
            // conquerable tiles that are not resource tiles.
            CommanderStatusData commanderStatusData = new CommanderStatusData() { dontClearForUnknown = false };
            commanderStatusData.commanderData = CommanderService.GetCommander(commanderId);
            commanderStatusData.kingdomResources = SettlementService.GetCurrentResources();

            // The display state can differ from the stored state. Injured replaces the stored
            // state unless the commander is returning, and the healing flag replaces every state.
            // For example, a stored IDLE commander with IsInjured and IsHealing both true shows as
            // HEALING.
            var commanderState = commanderStatusData.commanderData.Commander.State;
            if (commanderState != CommanderState.RETURNING
                && commanderState != CommanderState.RETURNING
                && commanderStatusData.commanderData.Commander.IsInjured)
            {
                commanderState = CommanderState.INJURED;
            }
            if (commanderStatusData.commanderData.Commander.IsHealing)
            {
                commanderState = CommanderState.HEALING;
            }
            // These fields are reset here so that only the matching branches below fill them.
            commanderStatusData.totalHealTime = 0L;
            commanderStatusData.pveTarget = null;

            // isGame marks a raid, whose target is a kingdom. isTile marks a conquerable tile that
            // is not a resource tile, whose target is a shrine. Together they choose which info
            // request is made below.
            var isGame = false;
            var isTile = false;

            if (commanderState == CommanderState.ATTACKING || commanderState == CommanderState.TRAVELLING)
            {
                // Attacking and travelling commanders read the battle type string from
                // PendingBattle. Only "RAID" counts as a game target, and the defender id becomes
                // userId for every type.
                isGame = commanderStatusData.commanderData.PendingBattle.BattleType.Equals("RAID");
                commanderStatusData.dontClearForUnknown = isGame;
                commanderStatusData.userId = commanderStatusData.commanderData.PendingBattle.DefenderUserId;
                if (commanderStatusData.commanderData.PendingBattle.BattleType.Equals("PVE"))
                {
                    // For PVE battles the defender id is looked up as a PVE target rather than a
                    // user.
                    commanderStatusData.pveTarget = PveService.GetTargetById(commanderStatusData.commanderData.PendingBattle.DefenderUserId);
                }
                else if (commanderStatusData.commanderData.PendingBattle.BattleType.Equals("RESOURCE_TILE"))
                {
                    // A tile counts only when its id is non-empty and IsResourceTile rejects it.
                    if (!string.IsNullOrEmpty(commanderStatusData.commanderData.Commander.DeploymentData.ConquerableTileId) &&
                        !ResourceTilesService.IsResourceTile(commanderStatusData.commanderData.Commander.DeploymentData.ConquerableTileId))
                    {
                        isTile = true;
                        commanderStatusData.dontClearForUnknown = true;
                    }
                }
            }
            else if (commanderState == CommanderState.RETURNING)
            {
                // Returning commanders read their stored battle report. With no report, isGame
                // stays false and userId falls back to the deployment's TargetName.
                commanderStatusData.report = BattleService.GetBattleReport(commanderStatusData.commanderData.Commander.DeploymentData.BattleReportId);
                isGame = commanderStatusData.report != null && commanderStatusData.report.BattleType.Equals("RAID");
                if (commanderStatusData.report != null)
                {
                    commanderStatusData.userId = commanderStatusData.report.DefenderId;
                }
                else
                {
                    commanderStatusData.userId = commanderStatusData.commanderData.Commander.DeploymentData.TargetName;
                }
                // This branch checks the deployment type instead of a battle type, with the same
                // tile test as the attacking case.
                if (commanderStatusData.commanderData.Commander.DeploymentData.DeploymentType == BType.RESOURCE_TILE &&
                    !string.IsNullOrEmpty(commanderStatusData.commanderData.Commander.DeploymentData.ConquerableTileId) &&
                    !ResourceTilesService.IsResourceTile(commanderStatusData.commanderData.Commander.DeploymentData.ConquerableTileId))
                {
                    isTile = true;
                    commanderStatusData.dontClearForUnknown = true;
                }
            }

            // Target info is requested only on the non-update path and only while the status
            // widget has no target info yet. Once that info arrives, later refreshes skip the
            // request. The callbacks write into the widget whenever the service answers.
            if (!update && !_ui.GetCommanderStatus().HasTargetInfoYet())
            {
                if (isGame)
                {
                    KingdomInfoService.Request(commanderStatusData.userId,
                        delegate (string userId, Model.KingdomInfo.KingdomInfo info)
                        {
                            _ui.GetCommanderStatus().UpdateWithTargetKingdomInfo(info);
                        }, false);
                }
                else if (commanderState == CommanderState.RETURNING
                        || isTile)
                {
                    // Returning commanders and tile targets request shrine info, but only when a
                    // tile id is present.
                    if (!string.IsNullOrEmpty(commanderStatusData.commanderData.Commander.DeploymentData.ConquerableTileId))
                    {
                        ShrineInfoService.Request(commanderStatusData.commanderData.Commander.DeploymentData.ConquerableTileId,
                            delegate (string userId, ShrineInfo info)
                            {
                                _ui.GetCommanderStatus().UpdateWithHeldShrineInfo(info);
                            }, true);
                    }
                }
            }

            // A heal time is set only when the derived state is INJURED. Healing commanders keep
            // totalHealTime 0.
            if (commanderState == CommanderState.INJURED)
            {
                commanderStatusData.totalHealTime = CommanderService.GetHealingCost(commanderId).Time;
            }

            // update=true merges the snapshot through UpdateData; false replaces it through
            // SetData.
            if (update)
            {
                _ui.GetCommanderStatus().UpdateData(commanderStatusData);
            }
            else
            {
                _ui.GetCommanderStatus().SetData(commanderStatusData);
            }
        }
    }
}
