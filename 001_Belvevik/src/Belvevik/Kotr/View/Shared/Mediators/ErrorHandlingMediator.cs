/*
 * Base for mediators that turn server error responses and network errors into alerts. It registers
 * both handlers in RegisterEvents, and subclasses may override them. Generic errors reload the
 * current scene once the alert is confirmed. Auth errors and network errors send the client to the
 * dynamicloading scene.
 */
using System;
using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using Belvevik.Shared.Utility.Locale;

namespace Belvevik.Kotr.View.Shared.Mediators
{
	public abstract class ErrorHandlingMediator : BaseMediator {
		protected ErrorHandlingMediator() : base() {
		}

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			AddContextHandler("ERROR_RESPONSE", HandleErrorResponse);
			AddContextHandler("NETWORK_ERROR", HandleNetworkError);
		}

		protected virtual void HandleErrorResponse(RoboPuppy.Event evt)
		{
			GenericErrorResponseEvent response = (GenericErrorResponseEvent)evt;
			if(response.Errors == null || response.Errors.Count == 0)
			{
				Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("error_message_title"), L10NUtils.Localize("error_message_general"), ResetSceneCallback);
			}
			else if(response.Errors[0].Type == "auth")
			{
				// auth errors require user to login again to refresh session
				ClientSingleton.Instance.TransitionManager.LoadScene("dynamicloading", true);
			}
			else
			{
				// Only the first error in the list decides the message shown.
				KOTRError error = response.Errors[0];
				string errorKey = string.Format("error_message_{0}_{1}",error.Type, error.Code);
				string errorMessage = L10NUtils.Localize(errorKey);
				// Localize hands back the key itself when it has no text for it, which is how a
				// missing type/code message is detected and replaced by the general message.
				if(errorMessage == errorKey)
				{
					errorMessage = L10NUtils.Localize("error_message_general");
				}
				
				Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("error_message_title"), errorMessage, ResetSceneCallback);
			}
		}

		protected virtual void HandleNetworkError(RoboPuppy.Event evt)
		{
			NotificationEvent netEvt = (NotificationEvent) evt;
			Logger.LogUi (LogLevel.ERROR, string.Format ("Detected a network error ({0}) so will reload the game", netEvt.Notification.Message));
			// Network errors reload the whole game, not just the scene, once the alert is
			// acknowledged.
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("error_message_title"), L10NUtils.Localize("network_dialog_error"), ResetGameCallback);
		}

		private void ResetSceneCallback(Alert.Action action)
		{
			ClientSingleton.Instance.TransitionManager.ReloadCurrentScene();
		}

		private void ResetGameCallback(Alert.Action action)
		{
			ClientSingleton.Instance.TransitionManager.LoadScene("dynamicloading", true);
		}
	}
}
