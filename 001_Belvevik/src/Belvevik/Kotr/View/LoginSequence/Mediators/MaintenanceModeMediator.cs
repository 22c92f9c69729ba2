using Belvevik.Kotr.Services;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.View.LoginSequence.Mediators
{			
	/// <summary>
	/// Mediator for the KotR Login sequence UI.
	/// </summary>
	public class MaintenanceModeMediator : ErrorHandlingMediator 
	{
		public MaintenanceModeMediator ( ) : base ( ) 
		{
			// Registering in the constructor makes the handlers live as soon as the mediator
			// exists.
			this.RegisterEvents ( );
		}

		/// <summary>
		/// Registers listeners onto events from the EventManager. Overrides <see cref="BaseMediator"/>
		/// </summary>
		public override void RegisterEvents ( ) 
		{
			base.RegisterEvents ( );

			AddContextHandler ( "MAINTENANCE_MODE_EXIT", ( evt ) => {
				ClientSingletonEvents.TriggerReloadEvent ( );
			} );
			// An outdated client goes to the "pleaseupdate" scene instead of reloading.
			AddContextHandler ( "OUTDATED_CLIENT_ERROR", ( evt ) => {
				(ClientSingleton.Instance.TransitionManager as TransitionManager)
					.LoadScene ( "pleaseupdate", false );
			} );			
		}
	}
}
