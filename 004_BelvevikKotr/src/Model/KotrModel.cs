using System.Collections.Generic;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.Pve;
using Belvevik.RoboPuppy;


namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Model for Kotr.  Houses all the high level data class that compose the bulk of the data used by the game.
	/// </summary>
	public class KotrModel
	{

		/// <summary>
		/// The backing fields are set directly here or through the setters. The public getters
		/// throw until a value is loaded, so readers must check ModelAvailable first or accept the
		/// exception.
		/// </summary>
		protected Kingdom _kingdom;
		protected Resources _resources;
		protected Districts _districts;
		protected TaskQueue _pendingTasks;
		protected Military _military;
		protected Targets _targets;
		protected World _world;
		protected StaticModel _staticModel;

		/// <summary>
		/// Collection of KotrEvents that represent updates to the client from the server.
		/// </summary>
		public NotificationProcessor NotificationProcessor { get; private set; }

		/// <summary>
		/// Instantiates a new KotrModel
		/// </summary>
		public KotrModel()
		{
			//Start out with an empty kingdom as this should really only ever be updated.
			_kingdom = null;
			// World has no public setter; UpdateWorld is the only way to set it.
			_world = null;
			NotificationProcessor = new NotificationProcessor();
			// BattleResults is built here and never replaced. UpdateBattleResults copies into it,
			// so references held elsewhere stay valid.
			BattleResults = new BattleResults();
			PendingBattles = new PendingBattles();
			_staticModel = null;
		}

		/// <summary>
		/// Model of the kingdom that this player has
		/// </summary>
		public Kingdom Kingdom
		{
			// Throws instead of returning null, so code that runs before loading fails loudly. Use
			// ModelAvailable to check beforehand.
			get
			{
				if (_kingdom == null)
				{
					throw new System.InvalidOperationException("Unable to read Kingdom data, the model has not been loaded yet");
				}
				return _kingdom;
			}
			// The setter does not fire ModelUpdated, but UpdateKingdom does.
			set
			{
				_kingdom = value;
			}
		}

		/// <summary>
		/// The resources which are available to this player.
		/// </summary>
		public Resources Resources
		{
			get
			{
				if (_resources == null)
				{
					throw new System.InvalidOperationException("Unable to read Kingdom data, the model has not been loaded yet");
				}
				return _resources;
			}
			set
			{
				_resources = value;
			}
		}

		/// <summary>
		/// District data for this kingdom
		/// </summary>
		public Districts Districts
		{
			get
			{
				if (_districts == null)
				{
					throw new System.InvalidOperationException("Unable to read Kingdom data, the model has not been loaded yet");
				}
				return _districts;
			}
			set
			{
				_districts = value;
			}
		}

		/// <summary>
		/// The task queue for the current kingdom
		/// </summary>
		public TaskQueue PendingTasks
		{
			get
			{
				if (_pendingTasks == null)
				{
					throw new System.InvalidOperationException("Unable to read Kingdom data, the model has not been loaded yet");
				}
				return _pendingTasks;
			}
			set
			{
				_pendingTasks = value;
			}
		}

		/// <summary>
		/// Data about this users military
		/// </summary>
		public Military Military
		{
			get
			{
				if (_military == null)
				{
					throw new System.InvalidOperationException("Unable to read Kingdom data, the model has not been loaded yet");
				}
				return _military;
			}
			set
			{
				_military = value;
			}
		}

		/// <summary>
		/// Data about this users current PVE Targets
		/// </summary>
		public Targets Targets
		{
			get
			{
				if (_targets == null)
				{
					throw new System.InvalidOperationException("Unable to read Kingdom data, the model has not been loaded yet");
				}
				return _targets;
			}
			set
			{
				_targets = value;
			}
		}
		/// <summary>
		/// World data model for getting information about kingdoms
		/// </summary>
		public World World
		{
			get
			{
				if (_world == null)
				{
					throw new System.InvalidOperationException("Unable to read World data, the model has not been loaded yet");
				}
				return _world;
			}
		}
		/// <summary>
		/// Battle Reports for this kingdom
		/// </summary>
		public BattleResults BattleResults { get; protected set; }

		/// <summary>
		/// Static data loaded from the config.  This duplication of the content
		/// pack is necissary to provide a secuirty layer against a man in the middle
		/// modifying values client side to give an unfair advantage.
		/// </summary>
		public StaticModel StaticModel { get {
				if (_staticModel == null)
				{
					throw new System.InvalidOperationException("Unable to read static model, it has not been loaded yet");
				}
				return _staticModel;
			} 
		}
		/// <summary>
		/// Battles which we have scouted.
		/// </summary>
		public PendingBattles PendingBattles { get; protected set;}
		/// <summary>
		/// Returns true if this model is complete, and has the necissary
		/// bits loaded to boot the game.
		/// </summary>
		public bool ModelAvailable {
			get {
				// Only the static model, kingdom and world are needed for booting. Resources,
				// districts, tasks, military and targets may still be unloaded.
				return _staticModel != null && _kingdom != null && _world != null;
			}
		}
		/// <summary>
		/// Returns true if the static model has been loaded.
		/// </summary>
		public bool StaticModelAvailable {
			get {
				return _staticModel != null;
			}
		}
		/// <summary>
		/// Send out a event that the point of view that the model is holding
		/// should be updated.
		/// </summary>
		public void FireModelUpdated()
		{
			KotrContext.Instance.Dispatch(new ModelUpdateEvent());
		}

		/// <summary>
		/// Replace the _kingdom object which holds the kingdom data necissary for
		/// everything.
		/// </summary>
		/// <param name="kingdom"></param>
		public void UpdateKingdom(Kingdom kingdom)
		{
			// Replaces the whole kingdom reference and then notifies listeners, so they read the
			// new object.
			_kingdom = kingdom;
			FireModelUpdated();
		}

		/// <summary>
		/// Process any pending notifications that can really only be handled when the model is starting
		/// up.  Ex: battle complete reports.  Acknoweldgement of the report cannot occur until the static model is ready for action
		/// and the battle report window can be opened and displayed.  However the storage of the battle report must be preserved until
		/// such time.
		/// </summary>
		/// <param name="notes"></param>
		public void HandleBattleCompleteNotifications(List<Notification> notes) 
		{
			// Runs the startup pre-pass, which keeps battle complete reports until the UI can show
			// them.
			NotificationProcessor.PreProcessBattleCompleteNotifications(notes);
		}

		/// <summary>
		/// Methodhandling generating events for the clients from the static model class to represent changes
		/// from the server.
		/// </summary>
		/// <param name="notes"></param>
		public void HandleNotifications(List<Notification> notes)
		{
			NotificationProcessor.ProcessNotifications(notes);
		}

		/// <summary>
		/// Update the world model
		/// </summary>
		/// <param name="world"></param>
		public void UpdateWorld(World world)
		{
			// The model is assigned before either event fires, so handlers of both events see the
			// new world.
			_world = world;
			FireModelUpdated();
			Belvevik.Kotr.Events.World.TriggerOnWorldUpdated();
		}

		/// <summary>
		/// Update the pending battles.
		/// </summary>
		/// <param name="battles"></param>
		public void UpdatePendingBattles(PendingBattles battles)
		{
			// Unlike BattleResults, this replaces the instance, so any reference held from before
			// is left out of date.
			PendingBattles = battles;
			FireModelUpdated();
		}

		/// <summary>
		/// Replace the existing battle results with the given ones.
		/// </summary>
		/// <param name="results"></param>
		public void UpdateBattleResults(BattleResults results)
		{
			// A null argument keeps the current results but still fires the update event.
			if (results != null)
			{
				// Clears and refills in place so the shared BattleResults object stays the same.
				BattleResults.Results.Clear();
				BattleResults.Results.AddRange(results.Results);
			}
			FireModelUpdated();
		}

		/// <summary>
		/// Update the local static model.
		/// </summary>
		/// <param name="model"></param>
		public void UpdateStaticModel(StaticModel model)
		{
			_staticModel = model;
			FireModelUpdated();
		}
	}
}
