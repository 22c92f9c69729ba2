using UnityEngine;

/// <summary>
/// Put on each touch collider of a building so a click on it finds the building's overlay button.
/// </summary>
public class BuildingMeshContext : MonoBehaviour
{
	public BuildingOverlayButton _button;
}
