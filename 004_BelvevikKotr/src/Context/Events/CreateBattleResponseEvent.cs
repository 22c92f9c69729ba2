/*
 * Reply to battle creation, carrying only the error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class CreateBattleResponseEvent : ResponseEvent
	{
		public CreateBattleResponseEvent(bool hasErrors) : base("CREATE_BATTLE_RESPONSE", hasErrors)
		{
		}
	}
}
