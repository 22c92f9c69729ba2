/// <summary>
/// Defines methods implemented by all mediated ui components that are providing UI feedback
/// to the user from production actions
///</summary>

public interface IProducerMediatedUi
{
	/// <summary>
	/// numCubes sets how many harvest cubes are shown as feedback.
	/// </summary>
	void ShowHarvestCubes(int numCubes);
}
