/*
 * Lets the commander level popup buy experience for a commander id through the commander service.
 */
using Belvevik.Kotr.View.Mediators;

public class CommanderNextLevelPopupMediator : BaseMediator
{
	public void PurchaseNextLevel(int commanderId)
	{
		base.CommanderService.BuyCommanderXp(commanderId);
	}
}
