/*
 * Routes dispatched events by type string: the single command mapped to a type runs first, then
 * that type's multicast handler chain. Exceptions during dispatch, including one from a null
 * event, are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using Belvevik.Lumberjack;

namespace Belvevik.RoboPuppy
{
	public class EventBus : IEventBus
	{
		protected Dictionary<string, RoboEventHandler> _handlerMapping;
		protected Dictionary<string, Command> _eventCommandMapping;

		public EventBus ()
		{
			_handlerMapping = new Dictionary<string, RoboEventHandler>();
			_eventCommandMapping = new Dictionary<string, Command>();
		}

		public void Dispatch(Event evt)
		{
			try
			{
				if (_eventCommandMapping.ContainsKey(evt.Type))
				{
					// If the command throws, the handlers below do not run for this event.
					_eventCommandMapping[evt.Type].Execute(evt);
				}

				if (_handlerMapping.ContainsKey(evt.Type))
				{
					RoboEventHandler eventHandler = _handlerMapping[evt.Type];
					if (eventHandler == null)
					{
						// A type whose handlers were all unmapped keeps a null entry, which is
						// dropped here lazily.
						_handlerMapping.Remove(evt.Type);
					}
					else
					{
						eventHandler(evt);
					}
				}
			}
			catch (Exception e)
			{
				Logger.LogCommand(LogLevel.ERROR, String.Format("In Robopuppy unhandled exception calling dispatch : {0}", e));
			}
		}

		public void MapHandler(string eventType, RoboEventHandler callback)
		{
			if (!_handlerMapping.ContainsKey(eventType))
			{
				_handlerMapping.Add(eventType, null);
			}
			// Combining with the null placeholder yields just the callback; mapping the same
			// callback twice makes it run twice.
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

		public void MapCommand(string eventType, Command command)
		{
			// Replaces any command already mapped to this type.
			_eventCommandMapping[eventType] = command;
		}


	}
}
