namespace Belvevik.Kotr.View.LoginSequence.Mediators
{
	/// <summary>
	/// Called with the backend the tester picked: every server's URL, the endpoints URL and the build
	/// version (empty where the choice has none).
	/// </summary>
	public delegate void ServerSelected(string accountsServerUrl, string gameServerUrl, string chatServerurl, string paymentsServerUrl, string platformServicesUrl, string assetsUrl, string endpointsUrl, string buildVersion);

	/// <summary>
	/// The server selection screen as its mediator sees it.
	/// </summary>
	public interface IServerSelector
	{
		void AddServerSelectionListener(ServerSelected listener);
	}
}
