/// <summary>
/// One resource of a battle report: whether the battle reached it, how much changed hands, and
/// whether the player won.
/// </summary>
public class BattleReportResourceData
{
	public bool Targeted { get; private set; }
	public int Amount { get; private set; }
	public bool IsWinner { get; private set; }

	public BattleReportResourceData(bool targeted, int amount, bool isWinner)
	{
		Targeted = targeted;
		Amount = amount;
		IsWinner = isWinner;
	}
}
