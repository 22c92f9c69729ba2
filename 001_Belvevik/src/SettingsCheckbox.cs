/*
 * Holds a settings label and toggle, and exposes the toggle through GetCheckbox.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class SettingsCheckbox : MonoBehaviour
{
	[SerializeField] UILabel _label;
	[SerializeField] UIToggle _checkbox;
	
	public UIToggle GetCheckbox()
	{
		return _checkbox;
	}
}
