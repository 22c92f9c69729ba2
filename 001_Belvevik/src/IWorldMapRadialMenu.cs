/// <summary>
/// A world-map ring menu whose center shows a settlement's crest.
/// </summary>
public interface IWorldMapRadialMenu
{
	void SetSettlementCrest(string userID, string kingdomName);
	void ReleaseSettlementCrest();
}
