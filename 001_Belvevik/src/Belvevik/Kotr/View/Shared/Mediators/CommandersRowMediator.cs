/*
 * Drives a row that shows the first COMMANDERS_SIZE roster slots. The constructor registers
 * events, which also subscribes a commander listener, then fills every slot and sets the rostered
 * count. Activate and deactivate responses without error recount the roster. Each tick re-pushes
 * commanders in active states. It also requests the map grid for a holding commander whose
 * resource tile is not loaded. _justRequestedGrid allows one such request at a time until
 * GET_GRID_RESPONSE clears it.
 */
using System.Collections.Generic;

using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Context.Events.WorldMap;

namespace Belvevik.Kotr.View.Shared.Mediators
{
	public class CommandersRowMediator : BaseMediator
	{
		private CommandersRow _ui;
		/// <summary>
		/// Set when a GetGridEvent is dispatched and cleared by GET_GRID_RESPONSE. The flag is
		/// shared by all commanders, so while a request is pending no other commander can start
		/// one.
		/// </summary>
		private bool _justRequestedGrid;
        
        public CommandersRowMediator(CommandersRow ui)
        {
            _ui = ui;

            RegisterEvents();

			SetRowData();

			_ui.SetNumCommandersRostered(GetNumRosteredCommanders());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            CommanderService.UnRegisterCommanderListener(OnCommanderServerUpdate);
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();

            AddContextHandler("activate_cmd_r", HandleActivateCommanderResponse);
            AddContextHandler("deactivate_cmd_r", HandleDeactivateCommanderResponse);
			AddContextHandler("GET_GRID_RESPONSE", GridHasUpdated);

			// The listener is subscribed inside RegisterEvents and removed in OnDestroy.
			CommanderService.RegisterCommanderListener(OnCommanderServerUpdate);
        }

		private void GridHasUpdated(Event evt)
		{
			_justRequestedGrid = false;
		}

		/// <summary>
		/// Returns true when any occupied slot among the first COMMANDERS_SIZE has a state other
		/// than HEALING or IDLE. Empty slots (id 0 or below) are skipped. For example, slots [0, 7]
		/// where commander 7 is ATTACKING return true at i=1.
		/// </summary>
		public bool HaveCommandersAwayFromKingdom()
		{
			List<CommanderRosterSlot> roster = CommanderService.GetCommanderRoster();
            for (int i = 0; i < CommandersRow.COMMANDERS_SIZE && i < roster.Count; i++)
            {
                if (roster[i].CommanderId > 0)
                {
                    CommanderData commanderData = CommanderService.GetCommander(roster[i].CommanderId);
					if (commanderData.Commander.State != CommanderState.HEALING && commanderData.Commander.State != CommanderState.IDLE)
						return true;
                }
            }
			return false;
		}

        private void HandleActivateCommanderResponse(Event evt)
        {
            ActivateCommanderResponseEvent rsp = (ActivateCommanderResponseEvent)evt;
            
            if (rsp.Error)
                return;

			_ui.SetNumCommandersRostered(GetNumRosteredCommanders());
        }

        private void HandleDeactivateCommanderResponse(Event evt)
        {
            DeactivateCommanderResponseEvent rsp = (DeactivateCommanderResponseEvent)evt;
            
            if (rsp.Error)
                return;
			_ui.SetNumCommandersRostered(GetNumRosteredCommanders());
        }

		/// <summary>
		/// Only Recall does anything. HOLDING and RETURNING commanders are recalled through
		/// ResourceTilesService and ATTACKING ones through CommanderService. Other states, other
		/// actions and unknown commanders fall through with no effect.
		/// </summary>
		public void PerformCommanderAction(CommanderActionButton.CommanderActions action, int rosterIndex, int commanderId)
		{
			if (action == CommanderActionButton.CommanderActions.Recall)
			{
				CommanderData commanderData = CommanderService.GetCommander(commanderId);
				if (commanderData != null)
				{
					if (commanderData.Commander.State == CommanderState.HOLDING || commanderData.Commander.State == CommanderState.RETURNING)
					{
                        ResourceTilesService.RecallCommander(commanderId);
					}
					else if (commanderData.Commander.State == CommanderState.ATTACKING)
					{
						CommanderService.RecallCommander(commanderId);
					}
				}
			}
		}

		/// <summary>
		/// A commander is re-pushed when its healing flag is set or its state is one of the listed
		/// moving or timed states. Idle commanders are not re-pushed, but every occupied slot still
		/// gets the grid check.
		/// </summary>
		public override void PeriodicUpdate()
        {
			List<CommanderRosterSlot> commanders = CommanderService.GetCommanderRoster();
			for (int i = 0; i < CommandersRow.COMMANDERS_SIZE && i < commanders.Count; i++)
			{
				if (commanders[i].CommanderId > 0)
				{
					CommanderData commander = CommanderService.GetCommander(commanders[i].CommanderId);

                    bool needsUpdate = false;

                    if (commander.Commander.IsHealing)
                    {
                        needsUpdate = true;
                    }
					switch (commander.Commander.State)
					{
						case CommanderState.ATTACKING:
						case CommanderState.TRAVELLING:
						case CommanderState.HOLDING:
						case CommanderState.RETURNING:
                        case CommanderState.HEALING:
							needsUpdate = true;
							break;
					}
					if (needsUpdate)
					{
						OnCommanderServerUpdate(commander);
					}
					GetGridForCommanderIfNeeded(commander);
				}
			}
        }

		/// <summary>
		/// Only a HOLDING commander with no ResourceTile loaded and a known path qualifies. The
		/// last path point is treated as the held position.
		/// </summary>
		private void GetGridForCommanderIfNeeded(CommanderData data)
		{
			if (data.Commander.State == CommanderState.HOLDING)
			{
				if (data.ResourceTile == null && data.Commander.DeploymentData.Path != null)
				{
					MapPoint p = data.Commander.DeploymentData.Path.Points[data.Commander.DeploymentData.Path.Points.Count - 1];
					if (ResourceTilesService.IsResourceTileAtPos(p.X, p.Y))
					{
						if (!_justRequestedGrid)
						{
							_justRequestedGrid = true;
							// The held point's region is converted to map chunks, and that grid is
							// requested.
							Dispatch(new GetGridEvent(WorldMapService.GetMapController().RegionToChunks(
							    WorldMapService.GetRegionForLocation(p)
							)));
						}
					}
				}
            }
		}

		public CommanderData GetCommander(int id)
		{
			return CommanderService.GetCommander(id);
		}

		/// <summary>
		/// An empty slot is still sent, with a null commander and its roster slot.
		/// </summary>
		private void SetRowData()
		{
			List<CommanderRosterSlot> commanders = CommanderService.GetCommanderRoster();
			for (int i = 0; i < CommandersRow.COMMANDERS_SIZE && i < commanders.Count; i++)
			{
				CommanderRosterSlot commander = commanders[i];
				if (commander.CommanderId > 0)
				{
					_ui.UpdateCommanderFromModel(CommanderService.GetCommander(commander.CommanderId), commander);			
				}
				else
				{
					_ui.UpdateCommanderFromModel(null, commander);
				}
			}
		}    

        /// <summary>
        /// Uses the commander's own RosterSlot to place it in the row.
        /// </summary>
        private void OnCommanderServerUpdate(CommanderData commander)
        {
            _ui.UpdateCommanderFromModel(commander, commander.RosterSlot);
        }

		/// <summary>
		/// Counts every occupied roster slot, not only the first COMMANDERS_SIZE shown in the row.
		/// </summary>
		public int GetNumRosteredCommanders()
		{
			int count = 0;
			List<CommanderRosterSlot> roster = CommanderService.GetCommanderRoster();
			foreach (var slot in roster)
			{
			    if (slot.CommanderId > 0)
			        count += 1;
			}
			return count;
		}
	}
}
