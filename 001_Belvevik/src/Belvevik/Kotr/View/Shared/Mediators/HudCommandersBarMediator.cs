/*
 * Keeps the HUD commander bar in step with the commander roster. On construction it fills one row
 * per roster slot and sets the rostered count. A row is redrawn when the commander service reports
 * a change, and the count is updated after successful activate or deactivate responses.
 * PeriodicUpdate walks the first six slots, redraws commanders that are healing or in a moving or
 * idle state, and may request map grid data for a travelling commander. OnDestroy unregisters the
 * commander listener that RegisterEvents added.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Events.WorldMap;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.View.Shared.Mediators
{
	public class HudCommandersBarMediator : BaseMediator
	{
		private HudCommandersBar _ui = null;
		/// <summary>
		/// Set when a grid request is dispatched and cleared by GridHasUpdated, so at most one grid
		/// request is outstanding.
		/// </summary>
		private bool _justRequestedGrid = false;

		public HudCommandersBarMediator( HudCommandersBar ui )
		{
			_ui = ui;

			// Events are registered here in the constructor, before the rows are filled.
			RegisterEvents();
			SetRowData();

			_ui.SetNumCommandersRostered( GetNumRosteredCommanders() );
		}

		public override void OnDestroy()
		{
			CommanderService.UnRegisterCommanderListener( OnCommanderServerUpdate );
			base.OnDestroy();
		}

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			AddContextHandler( "activate_cmd_r", HandleActivateCommanderResponse );
			AddContextHandler( "deactivate_cmd_r", HandleDeactivateCommanderResponse );
			AddContextHandler ( "GET_GRID_RESPONSE", GridHasUpdated );

			CommanderService.RegisterCommanderListener( OnCommanderServerUpdate );
		}

		private void GridHasUpdated(RoboPuppy.Event obj)
		{
			_justRequestedGrid = false;
		}

		public bool HaveCommandersAwayFromKingdom()
		{
			List<CommanderRosterSlot> roster = CommanderService.GetCommanderRoster();
			// Only the first six roster slots are checked, as in PeriodicUpdate and SetRowData; a
			// CommanderId of zero or less marks an empty slot.
			int max = 6;
			
			for( int i = 0; i < max && i < roster.Count; i ++ )
			{
				if( roster[ i ].CommanderId > 0 )
				{
					CommanderData commander = CommanderService.GetCommander( roster[ i ].CommanderId );
					// Any state other than DEFENDING or IDLE counts as away from the kingdom.
					if( commander.Commander.State != CommanderState.DEFENDING && commander.Commander.State != CommanderState.IDLE )
					{
						return true;
					}
				}
			}
			return false;
		}

		private void HandleActivateCommanderResponse( Event evt )
		{
			ActivateCommanderResponseEvent response = (ActivateCommanderResponseEvent)evt;
			if( response.Error )
			{
			}
			else
			{
				_ui.SetNumCommandersRostered( GetNumRosteredCommanders() );
			}
		}

		private void HandleDeactivateCommanderResponse( Event evt )
		{
			DeactivateCommanderResponseEvent response = (DeactivateCommanderResponseEvent)evt;
			if( response.Error )
			{
			}
			else
			{
				_ui.SetNumCommandersRostered( GetNumRosteredCommanders() );
			}
		}

		public void PerformCommanderAction( CommanderActionButton.CommanderActions action, int rosterIndex, int commanderId )
		{
			if( action == CommanderActionButton.CommanderActions.Recall )
			{
				CommanderData data = CommanderService.GetCommander( commanderId );
				if( data != null )
				{
					// Travelling or gathering commanders are recalled through the resource tile
					// service and idle ones through the commander service; other states are
					// ignored.
					if( data.Commander.State == CommanderState.TRAVELLING || data.Commander.State == CommanderState.GATHERING )
					{
						ResourceTilesService.RecallCommander( commanderId );
					}
					else if( data.Commander.State == CommanderState.IDLE )
					{
						CommanderService.RecallCommander( commanderId );
					}
				}
			}
			else if( action == CommanderActionButton.CommanderActions.GoldAction )
			{
			}
		}

		public override void PeriodicUpdate()
		{
			List<CommanderRosterSlot> roster = CommanderService.GetCommanderRoster();
			int max = 6;
			
			for( int i = 0; i < max && i < roster.Count; i ++ )
			{
				if( roster[ i ].CommanderId > 0 )
				{
					CommanderData data = CommanderService.GetCommander( roster[ i ].CommanderId );
					bool forceUpdate = false;
					// A healing commander is redrawn every tick whatever its state, as is any
					// commander that is IDLE, RETURNING, TRAVELLING or ATTACKING.
					if( data.Commander.IsHealing )
					{
						forceUpdate = true;
					}
					switch( data.Commander.State )
					{
						case CommanderState.IDLE:
						case CommanderState.RETURNING:
						case CommanderState.TRAVELLING:
						case CommanderState.ATTACKING:
						{
							forceUpdate = true;
							break;
						}
					}
					if( forceUpdate )
					{
						OnCommanderServerUpdate( data );
					}

					GetGridForCommanderIfNeeded( data );
				}
			}
		}

		private void GetGridForCommanderIfNeeded(CommanderData data)
		{
			// Applies only to a travelling commander that has a path but no resource tile yet; the
			// path's last point is taken as the destination.
			if( data.Commander.State == CommanderState.TRAVELLING && data.ResourceTile == null && data.Commander.DeploymentData.Path != null )
			{
				MapPoint end = data.Commander.DeploymentData.Path.Points[data.Commander.DeploymentData.Path.Points.Count-1];
				if( ResourceTilesService.IsResourceTileAtPos( end.X, end.Y ) && !_justRequestedGrid )
				{	
					_justRequestedGrid = true;
					// The destination's region is converted to map chunks for the grid request.
					Dispatch( new GetGridEvent( WorldMapService.GetMapController().RegionToChunks( WorldMapService.GetRegionForLocation( end ) ) ) );
				}
			}
		}

		public CommanderData GetCommander(int id)
		{
			return CommanderService.GetCommander(id);
		}

		private void SetRowData()
		{
			List<CommanderRosterSlot> roster = CommanderService.GetCommanderRoster();
			int max = 6;
			
			for( int i = 0; i < max && i < roster.Count; i ++ )
			{
				CommanderRosterSlot rosterSlot = roster[ i ];
				if( rosterSlot.CommanderId > 0 )
				{
					_ui.UpdateCommanderFromModel( CommanderService.GetCommander( rosterSlot.CommanderId ), rosterSlot );
				}
				else
				{
					// Empty slots are still sent to the view, with a null commander.
					_ui.UpdateCommanderFromModel( null, rosterSlot );
				}
			}
		}

		private void OnCommanderServerUpdate( CommanderData commander )
		{
			_ui.UpdateCommanderFromModel( commander, commander.RosterSlot );
		}

		public int GetNumRosteredCommanders()
		{
			// Unlike the row loops, this counts every roster slot, not just the first six.
			int numRosteredCommanders = 0;
			
			List<CommanderRosterSlot> roster = CommanderService.GetCommanderRoster();
			foreach ( CommanderRosterSlot rosterSlot in roster )
			{
				if ( rosterSlot.CommanderId > 0 )
				{
					numRosteredCommanders++;
				}
			}
			return numRosteredCommanders;
		}
		
		public void RemoveFromDefense( int commanderId )
		{
			bool isInDefense = false;
			// The commander is removed only if it appears among the defending commanders.
			foreach ( CommanderData data in DefenseService.GetDefendingCommanders().Values )
			{
				if ( data.Id == commanderId )
				{
					isInDefense = true;
					break;
				}
			}
			if ( isInDefense )
			{
				DefenseService.RemoveCommander( commanderId );
			}
		}
	}
}
