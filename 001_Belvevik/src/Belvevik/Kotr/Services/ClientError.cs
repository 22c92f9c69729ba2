namespace Belvevik.Kotr.Services
{
	/// <summary>
	/// Error codes the platform (accounts) server answers with that the client acts on.
	/// SESSION_TOKEN_CHECK_FAILED is the answer to a master session asked with credentials no
	/// account holds (a device seen for the first time), which sends the player to a new account.
	/// </summary>
	public class ClientError
	{
		public enum ErrorType
		{
			SESSION_TOKEN_CHECK_FAILED = 12
		}
	}
}
