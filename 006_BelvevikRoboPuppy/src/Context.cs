/*
 * Wraps one event bus and forwards dispatching, handler mapping and command mapping to it, so
 * callers can route events through a context alone.
 */
namespace Belvevik.RoboPuppy
{
	public class Context : IContext
	{
		protected IEventBus _eventBus;

		public Context()
		{
			_eventBus = new EventBus();
		}

		public IEventBus EventBus
		{
			get
			{
				return _eventBus;
			}
		}

		/// <summary>
		/// Empty hook that subclasses override to do their per-update work.
		/// </summary>
		public virtual void Update() {

		}

		public void Dispatch(Event evt) 
		{
			this.EventBus.Dispatch(evt);
		}

		public void MapHandler(string eventType, RoboEventHandler callback) 
		{
			this.EventBus.MapHandler(eventType, callback);
		}

		public void UnmapHandler(string eventType, RoboEventHandler callback)
		{
			this.EventBus.UnmapHandler(eventType, callback);
		}

		public void MapCommand(string eventType, Command command)
		{
			this.EventBus.MapCommand(eventType, command);
		}
	}
}
