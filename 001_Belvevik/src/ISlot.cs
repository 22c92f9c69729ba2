/// <summary>
/// One slot built by a slot holder; it knows its place in the holder's reading order.
/// </summary>
public interface ISlot
{
	void SetIndex(int index);
}
