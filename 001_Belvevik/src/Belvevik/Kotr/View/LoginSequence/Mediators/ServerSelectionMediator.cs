/*
 * Receives a server choice from an IServerSelector and copies the chosen endpoints and build
 * version into the shared GameConfig. It then prepares the platform services and moves on to the
 * dynamic loading scene.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.View.LoginSequence.Mediators
{
	public class ServerSelectionMediator : BaseMediator
	{
		private IServerSelector _ui;

		/// <summary>
		/// Registering in the constructor means selection callbacks reach this mediator as soon as
		/// it exists.
		/// </summary>
		public ServerSelectionMediator(IServerSelector serverSelector)
		{
			_ui = serverSelector;
			_ui.AddServerSelectionListener (this.ServerSelected);
		}

		private void ServerSelected(string accountsServerUrl, string gameServerUrl, string chatServerurl, string paymentsServerUrl, string platformServicesUrl, string assetsUrl, string endpointsUrl, string buildVersion)
		{
			(ClientSingleton.Instance.GameConfig).GameServerUrl = gameServerUrl;
			(ClientSingleton.Instance.GameConfig).ChatServerUrl = chatServerurl;
			(ClientSingleton.Instance.GameConfig).AuthServerUrl = accountsServerUrl;
			(ClientSingleton.Instance.GameConfig).PlatformServicesServerUrl = platformServicesUrl;
			(ClientSingleton.Instance.GameConfig).AssetBundleUrl = assetsUrl;
			(ClientSingleton.Instance.GameConfig).PaymentsServerUrl = paymentsServerUrl;
			(ClientSingleton.Instance.GameConfig).EndpointUrl = endpointsUrl;
			(ClientSingleton.Instance.GameConfig).Version = buildVersion;

			// GameConfig is filled first and the scene change comes last. The platform is set up
			// from only the accounts, payments and platform-services URLs.
			Belvevik.Kotr.Context.KotrContext.Instance.SetupPlatform(accountsServerUrl, paymentsServerUrl, platformServicesUrl);
            (ClientSingleton.Instance.TransitionManager as Kotr.Services.TransitionManager).LoadScene("dynamicloading", true);
        }
	}
}
