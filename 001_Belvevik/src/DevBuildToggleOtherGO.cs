/*
 * In debug builds, sets TargetGO active when this component is enabled and inactive when it is
 * disabled; Invert swaps the two.
 */
using UnityEngine;
using Belvevik.Kotr.Services;

public class DevBuildToggleOtherGO : MonoBehaviour
{
	public GameObject TargetGO;

	public bool Invert;

	private void OnEnable()
	{
		if (ClientSingleton.Instance.GameConfig.IsDebug && TargetGO != null)
		{
			TargetGO.SetActive(!Invert);
		}
	}

	private void OnDisable()
	{
		if (ClientSingleton.Instance != null && ClientSingleton.Instance.GameConfig.IsDebug && TargetGO != null)
		{
			TargetGO.SetActive(Invert);
		}
	}
}
