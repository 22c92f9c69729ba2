// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite, UISlicedSprite, UIFilledSprite, UITexture,
// UISpriteAnimation): nothing is drawn; each keeps the state the game sets and reads back.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] int mDepth;
	[SerializeField] Pivot mPivot = Pivot.Center;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }
	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	UIPanel mPanel;

	/// <summary>The panel the widget belongs to: the one set, else the nearest UIPanel on it or above it.</summary>
	public UIPanel panel
	{
		get { return mPanel != null ? mPanel : GetComponentInParent<UIPanel>(); }
		set { mPanel = value; }
	}

	/// <summary>Alpha after the panel's alpha is applied.</summary>
	public float finalAlpha { get { UIPanel p = panel; return p != null ? alpha * p.alpha : alpha; } }

	public void MarkAsChanged() { }
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight, Ellipse }
	public enum Effect { None, Shadow, Outline }

	/// <summary>Height of a printed line in pixels (the stand-in's fonts all print at this size).</summary>
	internal const float LinePixels = 20f;

	public delegate void TextChanged();

	[SerializeField] string mText = "";
	[SerializeField] UIFont mFont;

	/// <summary>Called when the text changes.</summary>
	public TextChanged TextChangedDelegate;

	public string text
	{
		get { return mText; }
		set
		{
			string v = value ?? "";
			if (v == mText) return;
			mText = v;
			if (TextChangedDelegate != null) TextChangedDelegate();
		}
	}

	/// <summary>Whether the label prints its text as asterisks (the text itself is kept).</summary>
	public bool password;
	public UIFont font { get { return mFont; } set { mFont = value; } }
	public Overflow overflowMethod = Overflow.ShrinkContent;
	public Effect effectStyle = Effect.None;
	public Vector2 effectDistance = Vector2.one;
	public Color effectColor = Color.black;
	public int maxLineCount;

	/// <summary>Back from the error look (which nothing draws).</summary>
	public void ResetFromError() { }

	/// <summary>Lines the text prints on (its own line breaks, at most maxLineCount when that is set).</summary>
	public int LineCount
	{
		get
		{
			int lines = mText.Split('\n').Length;
			return maxLineCount > 0 ? Math.Min(lines, maxLineCount) : lines;
		}
	}

	/// <summary>Printed size in pixels.</summary>
	public Vector2 printedSize
	{
		get
		{
			Vector2 size = UIFont.Measure(mText);
			return new Vector2(size.x * LinePixels, LineCount * LinePixels);
		}
	}
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	public Type type = Type.Simple;
	public FillDirection fillDirection = FillDirection.Radial360;
	public float fillAmount = 1f;
	public bool invert;
	public bool useGradientColors;
	public Color RadialInnerColor = Color.white;

	/// <summary>The atlas entry the sprite name points at, null when the atlas has none.</summary>
	public UIAtlas.Sprite GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }

	public bool isValid { get { return GetAtlasSprite() != null; } }

	/// <summary>The sprite's outer rectangle in texture coordinates.</summary>
	public Rect outerUV
	{
		get
		{
			UIAtlas.Sprite sprite = GetAtlasSprite();
			if (sprite == null) return new Rect(0f, 0f, 0f, 0f);
			Texture tex = mAtlas.texture;
			if (mAtlas.coordinates == UIAtlas.Coordinates.TexCoords || tex == null) return sprite.outer;
			return NGUIMath.ConvertToTexCoords(sprite.outer, tex.width, tex.height);
		}
	}

	public void UpdateUVs(bool force) { }
}

public class UISlicedSprite : UISprite
{
}

public class UIFilledSprite : UISprite
{
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Texture alphaTexture;
	public Shader shader;
	public Material material;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UISpriteAnimation : MonoBehaviour
{
}
