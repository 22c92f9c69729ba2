/*
 * Two-sprite on/off indicator: setting On shows the full sprite and hides the empty one, or the
 * reverse, and reading it returns the full sprite's own active flag. Awake starts it off.
 */
using UnityEngine;


public class IndicatorWidget : MonoBehaviour
{
	/////////////////////////////////////////////////////
	// VARIABLES

	#region VARIABLES
	
	[SerializeField]
	private UISprite _empty;
	[SerializeField]
	private UISprite _full;
	
	#endregion
	
	/////////////////////////////////////////////////////
	// PROPERTIES
	
	#region PROPERTIES
	
	public bool On
	{
		get
		{
			return _full.gameObject.activeSelf;
		}

		set
		{
			_full.gameObject.SetActive(value);
			_empty.gameObject.SetActive(!value);
		}
	}
	
	#endregion

	/////////////////////////////////////////////////////
	// UNITY OVERRIDES

	#region UNITY OVERRIDES

	void Awake()
	{
		On = false;
	}

	#endregion
}
