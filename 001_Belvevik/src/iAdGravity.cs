/// <summary>
/// Explicit values fix TOP at 0 and BOTTOM at 1.
/// </summary>
public enum iAdGravity : int
{
	TOP = 0,
	BOTTOM = 1
}
