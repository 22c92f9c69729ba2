// Stand-in for NGUI's UIAtlas and UIFont: an atlas holds its sprite list (rectangles by name), a font
// measures text (each character half a line high wide); no textures are read.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public enum Coordinates { Pixels, TexCoords }

	[Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);

		/// <summary>Scale of the sprite's pixels against the atlas (1 for a standard-definition atlas).</summary>
		public float HDmodifer = 1f;
	}

	[SerializeField] Material material;
	[SerializeField] List<Sprite> sprites = new List<Sprite>();
	[SerializeField] Coordinates mCoordinates = Coordinates.Pixels;
	[SerializeField] UIAtlas mReplacement;

	/// <summary>Another atlas this one stands for: every query then answers from it.</summary>
	public UIAtlas replacement { get { return mReplacement; } set { mReplacement = value == this ? null : value; } }

	public List<Sprite> spriteList
	{
		get { return mReplacement != null ? mReplacement.spriteList : sprites; }
		set { if (mReplacement != null) mReplacement.spriteList = value; else sprites = value; }
	}

	public Material spriteMaterial
	{
		get { return mReplacement != null ? mReplacement.spriteMaterial : material; }
		set { if (mReplacement != null) mReplacement.spriteMaterial = value; else material = value; }
	}

	public Texture texture { get { Material m = spriteMaterial; return m != null ? m.mainTexture : null; } }

	public Coordinates coordinates
	{
		get { return mReplacement != null ? mReplacement.coordinates : mCoordinates; }
		set { if (mReplacement != null) mReplacement.coordinates = value; else mCoordinates = value; }
	}

	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in spriteList)
			if (s.name == name) return s;
		return null;
	}
}

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored, Colored }

	/// <summary>Size of the text in line heights: widest line (half a line per character) by line count.</summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		return Measure(text);
	}

	internal static Vector2 Measure(string text)
	{
		string[] lines = (text ?? "").Split('\n');
		int widest = 0;
		foreach (string line in lines) widest = Math.Max(widest, line.Length);
		return new Vector2(widest * 0.5f, lines.Length);
	}
}
