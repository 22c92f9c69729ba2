/*
 * Gives the grief shield view a battle report by id and the settlement's remaining shield time,
 * both read from base mediator services.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;

public class GriefShieldMediator : BaseMediator
{
	public BattleReport GetReport(string battleId)
	{
		return base.BattleService.GetBattleReport(battleId);
	}

	public long GetTimeRemaining()
	{
		return base.SettlementService.GetShieldTimeRemaining();
	}
}
