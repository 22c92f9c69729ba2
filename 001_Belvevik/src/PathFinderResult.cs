using System.Collections.Generic;

/// <summary>
/// A found route: its nodes run from the end back to the start, in matrix coordinates, and Length
/// is the number of steps between them.
/// </summary>
public class PathFinderResult
{
	public List<PathFinderNode> Nodes;
	public float Length;

	public PathFinderResult(List<PathFinderNode> nodes, float length)
	{
		Nodes = nodes;
		Length = length;
	}
}
