/*
 * Wraps a padding widget and a sprite and keeps the sprite at the center of the padded area
 * whenever the size changes.
 */
using UnityEngine;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Shared.Utility;

public class CenteredSpriteContainerFixedSize : MonoBehaviour
{
	[SerializeField] private PaddingWidget _padding;
	[SerializeField] private UISprite _sprite;

	public Vector2 OverallWidthHeight
	{
		get
		{
			return _padding.PaddingWidthHeight;
		}

		set
		{
			_padding.PaddingWidthHeight = value;
			// y grows downward from the top-left, so a size of 100 by 40 places the sprite at (50,
			// -20).
			_sprite.transform.localPosition = new Vector2(value.x * 0.5f,  -value.y * 0.5f);
		}
	}

	public string SpriteName
	{
		get
		{
			return _sprite.spriteName;
		}

		set
		{
			Utilities.ChangeSprite(_sprite, value);
		}
	}

	public Color SpriteColor
	{
		get
		{
			return _sprite.color;
		}

		set
		{
			_sprite.color = value;
		}
	}

	public UIAtlas SpriteAtlas
	{
		set
		{
			_sprite.atlas = value;
		}
	}
}
