/// <summary>
/// An object that can switch itself and its inactive ancestors on for a while and put them back.
/// </summary>
public interface ICascadeableActive
{
	void CascadeActiveState();

	void RestoreActiveState();
}
