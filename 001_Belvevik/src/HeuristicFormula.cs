/// <summary>
/// Lists the distance estimates a path search can use, numbered from one.
/// </summary>
public enum HeuristicFormula
{
	Manhattan = 1,
	MaxDXDY,
	DiagonalShortCut,
	Euclidean,
	EuclideanNoSQR,
	Custom1
}
