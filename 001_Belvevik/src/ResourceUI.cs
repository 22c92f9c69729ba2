using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// One resource total of the HUD: its icon and its number. Current sets the number shown;
/// Updating is true while a TweenResourceValue counts it towards a new value.
/// </summary>
public class ResourceUI : MonoBehaviour
{
	public UISprite _icon;
	public UILabel _label;

	private long _current;
	private Vector3 _iconStartScale = Vector3.one;
	private Color _textStartColor = Color.white;

	public bool Updating { get; set; }

	public long Current
	{
		get { return _current; }
		set
		{
			_current = value;
			_label.text = L10NUtils.LocalizeNumber(_current);
		}
	}

	private void Awake()
	{
		_iconStartScale = _icon.transform.localScale;
		_textStartColor = _label.color;
	}

	public Vector3 GetIconStartScale()
	{
		return _iconStartScale;
	}

	public Color GetTextStartColor()
	{
		return _textStartColor;
	}
}
