using System.Collections.Generic;

/// <summary>
/// Builds and keeps a grid of slots.
/// </summary>
public interface ISlotHolder
{
	List<ISlot> GetSlots();

	string GetHolderId();

	void SetHolderId(string holderId);

	List<ISlot> ShowSlots(int numSlots, int maxSlotsPerRow);
}
