/*
 * Keeps a per-type multicast handler map for a ui and invokes it on DispatchToMediator, like the
 * event bus handler map but with no commands and no exception catching.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.RoboPuppy
{
	public class Ui : IUi
	{
		protected Dictionary<string, RoboEventHandler> _handlerMapping;

		public Ui ()
		{
			_handlerMapping = new Dictionary<string, RoboEventHandler>();
		}

		public void MapHandler(string eventType, RoboEventHandler callback)
		{
			if (!_handlerMapping.ContainsKey(eventType))
			{
				_handlerMapping.Add(eventType, null);
			}
			_handlerMapping[eventType] = _handlerMapping[eventType] + callback;
		}

		public void UnmapHandler(string eventType, RoboEventHandler callback)
		{
			if (!_handlerMapping.ContainsKey(eventType))
			{
				return;
			}

			_handlerMapping[eventType] = _handlerMapping[eventType] - callback;
		}

		public void DispatchToMediator(Event evt)
		{
			if (_handlerMapping.ContainsKey(evt.Type))
			{
				RoboEventHandler eventHandler = _handlerMapping[evt.Type];
				if (eventHandler == null)
				{
					// Drops an entry left empty by unmapping.
					_handlerMapping.Remove(evt.Type);
				}
				else
				{
					// An exception from a handler reaches the caller and stops later handlers in
					// the chain.
					eventHandler(evt);
				}
			}
		}

	}
}
