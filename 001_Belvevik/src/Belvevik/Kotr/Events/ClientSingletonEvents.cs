/*
 * Static hub for one parameterless reload event: handlers attach through ReloadEventTriggered, and
 * TriggerReloadEvent calls every attached handler, doing nothing when none are attached.
 */
namespace Belvevik.Kotr.Events
{
	public class ClientSingletonEvents
	{
		public delegate void ReloadTriggeredEvent();
		private static ClientSingletonEvents.ReloadTriggeredEvent OnReloadEventTriggered;

		public static event ClientSingletonEvents.ReloadTriggeredEvent ReloadEventTriggered 
		{
			add 
			{
				OnReloadEventTriggered += value;
			}
			remove 
			{
				OnReloadEventTriggered -= value;
			}
		}

		public static void TriggerReloadEvent()
		{
			if(OnReloadEventTriggered != null)
			{
				OnReloadEventTriggered();
			}
		}
	}
}
