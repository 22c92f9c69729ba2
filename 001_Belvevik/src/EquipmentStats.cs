/*
 * Fills two stat name and value label pairs. A value of 0 blanks both labels of its pair, and a
 * positive or negative value is formatted through a localized add or minus pattern.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

public class EquipmentStats : MonoBehaviour 
{
	[SerializeField] private UILabel _stat1name;
	[SerializeField] private UILabel _stat1value;
	
	[SerializeField] private UILabel _stat2name;
	[SerializeField] private UILabel _stat2value;
	
	public void SetData(string stat1name, int stat1value, string stat2name, int stat2value)
	{
		if (stat1value != 0)
		{
			_stat1name.text = stat1name;
			
			if (stat1value > 0)
			{
				// The value is formatted into the localized pattern, so for example 5 fills its
				// placeholder with "5".
				_stat1value.text = string.Format(L10NUtils.Localize("equipment_stat_add"), stat1value);
			}
			else
			{
				// The value is passed with its sign, so -3 fills the placeholder as "-3".
				_stat1value.text = string.Format(L10NUtils.Localize("equipment_stat_minus"), stat1value);
			}
		}
		else
		{
			_stat1name.text = string.Empty;
			_stat1value.text = string.Empty;
		}
		
		if (stat2value != 0)
		{
			_stat2name.text = stat2name;
			
			if (stat2value > 0)
			{
				_stat2value.text = string.Format(L10NUtils.Localize("equipment_stat_add"), stat2value);
			}
			else
			{
				_stat2value.text = string.Format(L10NUtils.Localize("equipment_stat_minus"), stat2value);
			}
		}
		else
		{
			_stat2name.text = string.Empty;
			_stat2value.text = string.Empty;
		}
	}
}
