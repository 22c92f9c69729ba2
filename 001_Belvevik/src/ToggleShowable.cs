/*
 * Shows or hides a target object on click. On first use it instantiates the target by resource
 * name and can place it under a given parent.
 */
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ToggleShowable: MonoBehaviour
{
	public GameObject target;
	public GameObject PrefabResourceParent;
	public string PrefabResourceName = string.Empty;
	
	private void OnClick()
	{
		if(!target)
		{
			target = Utilities.InstantiatePrefab(PrefabResourceName);
			
			if(!target)
			{
				Belvevik.Lumberjack.Logger.LogUi(LogLevel.ERROR, "ToggleShowable: cannot load prefab resource " + PrefabResourceName);
				return;
			}
			
			if(PrefabResourceParent)
			{
				// Setting transform.parent keeps world values, so the prefab's local scale and
				// position are saved and restored afterward.
				Vector3 scale = target.transform.localScale;
				Vector3 position = target.transform.localPosition;
				
				target.transform.parent = PrefabResourceParent.transform;
				target.transform.localScale = scale;
				target.transform.localPosition = position;
			}
		}
		
		target.SetActive(!target.activeSelf);		
	}
}
