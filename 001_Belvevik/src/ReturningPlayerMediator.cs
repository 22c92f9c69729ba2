/*
 * Gives the returning player view the settlement's remaining shield time, read from base mediator
 * services.
 */
using Belvevik.Kotr.View.Mediators;

public class ReturningPlayerMediator : BaseMediator
{
	public long GetTimeRemaining()
	{
		return base.SettlementService.GetShieldTimeRemaining();
	}
}
