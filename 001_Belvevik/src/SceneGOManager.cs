using UnityEngine;

/// <summary>
/// Sits on a scene's UIRoot and tells which scene that UI belongs to.
/// </summary>
public class SceneGOManager : MonoBehaviour
{
	public string CurrentName { get; private set; }

	void Awake()
	{
		CurrentName = Application.loadedLevelName;
	}
}
