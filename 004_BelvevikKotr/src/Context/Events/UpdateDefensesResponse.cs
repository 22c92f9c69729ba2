/*
 * Defenses update response that holds only an error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class UpdateDefensesResponse : ResponseEvent
	{
		public UpdateDefensesResponse(bool hasErrors) : base("UPDATE_DEF_RESPONSE", hasErrors) {}
	}
}
