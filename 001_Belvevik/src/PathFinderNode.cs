/// <summary>
/// Mutable value type holding seven public integer fields named by single or paired letters.
/// </summary>
public struct PathFinderNode
{
	public int F;
	public int G;
	public int H;
	public int X;
	public int Y;
	public int PX;
	public int PY;
}
