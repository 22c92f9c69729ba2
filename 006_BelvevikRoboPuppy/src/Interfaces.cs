/*
 * Declares the contracts linking events, the event bus, the context, ui objects and the mediators
 * that bridge ui events to the context.
 */
using System;

namespace Belvevik.RoboPuppy
{
	/// <summary>
	/// Handler signature; several handlers for one type are combined into a single multicast
	/// instance.
	/// </summary>
	public delegate void RoboEventHandler(Event evt);

	public interface IEvent
	{
		string Type { get; }
		string ID { get; }
	}

	public interface IContext
	{
		IEventBus EventBus { get; }
		void Update();
		void Dispatch(Event evt);
		void MapHandler(string eventType, RoboEventHandler callback);
		void UnmapHandler(string eventType, RoboEventHandler callback);
		void MapCommand(string eventType, Command command);
	}

	public interface IUi
	{
		void MapHandler(string eventType, RoboEventHandler callback);
		void UnmapHandler(string eventType, RoboEventHandler callback);
		/// <summary>
		/// Invokes the handlers the ui has mapped for the event's type.
		/// </summary>
		void DispatchToMediator(Event evt);
	}

	public interface IMediator
	{
		void RegisterEvents();
		void UnRegisterEvents(IUi ui);
		void AddUiHandler(IUi ui, string eventType, RoboEventHandler handler);
	}

	public interface IEventBus
	{
		void Dispatch(Event evt);
		void MapHandler(string eventType, RoboEventHandler callback);
		void UnmapHandler(string eventType, RoboEventHandler callback);
		void MapCommand(string eventType, Command command);
	}
}
