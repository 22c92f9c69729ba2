/*
 * Bridges a ui and a context by mapping handlers on both sides and recording each registration, so
 * all of them can later be removed in one UnRegisterEvents call. Subclasses set up their mappings
 * in RegisterEvents.
 */
using System.Collections.Generic;

namespace Belvevik.RoboPuppy
{
	public class Mediator : IMediator
	{
		protected IContext _context;
		protected List<KeyValuePair<string, RoboEventHandler>> _contextListeners;
		protected List<KeyValuePair<string, RoboEventHandler>> _uiListeners;

		public Mediator(IContext context)
		{
			_context = context;
			_contextListeners = new List<KeyValuePair<string, RoboEventHandler>>();
			_uiListeners = new List<KeyValuePair<string, RoboEventHandler>>();
		}

		//Override this to define which parts of the ui can dispatch events to the context
		public virtual void RegisterEvents() 
		{

		}

		public void UnRegisterEvents(IUi ui)
		{
			foreach (KeyValuePair<string, RoboEventHandler> kvp in _contextListeners)
			{
				_context.EventBus.UnmapHandler(kvp.Key, kvp.Value);
			}
			// Ui entries are unmapped from the ui passed in, since the list does not record which
			// ui each was added to.
			foreach (KeyValuePair<string, RoboEventHandler> kvp in _uiListeners)
			{
				ui.UnmapHandler(kvp.Key, kvp.Value);
			}
		}

		public void AddUiHandler(IUi ui, string eventType, RoboEventHandler handler) 
		{
			ui.MapHandler(eventType, handler);
			// Recorded so UnRegisterEvents can remove it later.
			_uiListeners.Add(new KeyValuePair<string, RoboEventHandler>(eventType, handler));
		}

		public void AddContextHandler(string eventType, RoboEventHandler handler)
		{
			_contextListeners.Add(new KeyValuePair<string, RoboEventHandler>(eventType, handler));
			_context.EventBus.MapHandler(eventType, handler);
		}
	}
}
