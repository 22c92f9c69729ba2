/*
 * Connects the army-management panel to the commander and military services. Sync and level-up
 * events re-read the selected commander, spawns refresh the troop selector, and squad and heal
 * responses notify the panel. The public methods forward army submissions and unit lookups. The
 * constructor only stores the panel and does not call RegisterEvents, so none of these handlers is
 * active until that call is made.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.View.Shared.Mediators
{
    public class CommandersArmyManagementMediator : global::Belvevik.Kotr.View.Mediators.BaseMediator
    {
        private CommandersArmyManagementPanel _ui;

        public CommandersArmyManagementMediator(CommandersArmyManagementPanel ui)
        {
            _ui = ui;
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();

            AddContextHandler("SYNC_RESPONSE", RefreshSelectedCommander);
            AddContextHandler("commander_level_up", RefreshSelectedCommander);
            AddContextHandler("UPDATE_SQUAD_RESPONSE", OnSquadUpdate);
            AddContextHandler("military_spawn", OnSpawnComplete);
            AddContextHandler("heal_army_response", OnHealResponseReceived);
        }

        public void OnHealResponseReceived(Event evt)
        {
            _ui.NotifyHealResponseReceived();
        }   

        /// <summary>
        /// Each tick pushes the reserve pool from GetTroopPool(true) into the troop selector. Spawn
        /// events reuse this so that new troops appear at once.
        /// </summary>
        public override void PeriodicUpdate()
        {
            base.PeriodicUpdate();

            _ui.UpdateTroopSelector(MilitaryService.GetTroopPool(true));
        }

        private void OnSpawnComplete(Event evt)
        {
            PeriodicUpdate();
        }

        /// <summary>
        /// Skips the reload when no commander is selected (id 0) or HasArmyChanged is true, so an
        /// army the panel has changed is not replaced by server data.
        /// </summary>
        private void RefreshSelectedCommander(Event evt)
        {
            int firstCommanderId = _ui.CurrentCommanderId;
            if (firstCommanderId != 0 && !_ui.HasArmyChanged)
            {
                _ui.RefreshSelectedCommander(GetCommanderData(_ui.CurrentCommanderId));
            }
        }

        /// <summary>
        /// Unlike CommanderArmyPanelMediator, this only notifies the panel and does not re-read
        /// commander data.
        /// </summary>
        private void OnSquadUpdate(Event evt)
        {
            _ui.NotifySquadUpdateComplete();
        }

        public int GetArmyPointsPerTroop(int unitId)
        {
            UnitSpec unitSpec = MilitaryService.GetUnitSpec(unitId);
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
    }
}
