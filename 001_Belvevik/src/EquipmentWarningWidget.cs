/*
 * Shows a warning; Init sets the title and description label texts.
 */
using UnityEngine;

public class EquipmentWarningWidget : MonoBehaviour 
{
	[SerializeField] private UILabel _title;
	[SerializeField] private UILabel _description;
	
	public void Init(string title, string text)
	{
		_title.text = title;
		_description.text = text;
	}
}
