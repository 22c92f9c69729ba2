/*
 * Shows a name label, with a unit-type icon when a type is given, and exposes the info button's
 * listener so other code can attach clicks. Init with a type picks the icon sprite and sizes the
 * icon to it; Init without one hides the icon.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;

public class NameInfoWidget : MonoBehaviour
{
	[SerializeField]
	private UILabel _name;
	[SerializeField]
	private UISprite _icon;
	[SerializeField]
	private UIEventListener _infoButton;

	private static string UNIT_TYPE_ICON_PREFIX = "icon_16px_{0}";

	public UIEventListener InfoButtonListener
	{
		get
		{
			return _infoButton;
		}
	}

	public void Init(string name, UnitSpec.UnitType type)
	{
		_name.text = name.ToUpperDigit();
		_icon.gameObject.SetActive(true);
		// Infantry uses the infantry icon.
		type = type == UnitSpec.UnitType.INFANTRY ? UnitSpec.UnitType.INFANTRY : type;
		// The sprite name is the lowercased type in the prefix pattern, so INFANTRY gives
		// "icon_16px_infantry".
		Utilities.ChangeSprite(_icon, string.Format(UNIT_TYPE_ICON_PREFIX, type.ToString().ToLower()));
		if(_icon.atlas.GetSprite(_icon.spriteName) != null)
		{
			// The icon takes the sprite's outer rect size, rounded up to whole units.
			_icon.width = Mathf.CeilToInt(_icon.atlas.GetSprite(_icon.spriteName).outer.width);
			_icon.height = Mathf.CeilToInt(_icon.atlas.GetSprite(_icon.spriteName).outer.height);
		}
		else
		{
			// When the atlas has no sprite for the type, falls back to the infantry icon, resizing
			// only if that sprite exists.
			_icon.spriteName = string.Format(UNIT_TYPE_ICON_PREFIX, UnitSpec.UnitType.INFANTRY.ToString().ToLower());
			if(_icon.atlas.GetSprite(_icon.spriteName) != null)
			{
				_icon.width = Mathf.CeilToInt(_icon.atlas.GetSprite(_icon.spriteName).outer.width);
				_icon.height = Mathf.CeilToInt(_icon.atlas.GetSprite(_icon.spriteName).outer.height);
			}
		}
	}

	public void Init(string name)
	{
		_name.text = name.ToUpperDigit();
		_icon.gameObject.SetActive(false);
	}
}
