using UnityEngine;

/// <summary>
/// Prints short labels (levels, names) on map tiles as one quad per character (corners bottom-left, top-left, bottom-right, top-right) in a fixed-width
/// cell of the current size; the font texture maps each character to its cell.
/// </summary>
public static class TileTextRenderer
{
	public static int finalSize = 16;

	private const float CharWidthRatio = 0.6f;
	private const int Columns = 16;

	public static void Print(string text, BetterList<Vector3> verts, BetterList<Vector2> uvs)
	{
		float charWidth = finalSize * CharWidthRatio;
		for (int i = 0; i < text.Length; i++)
		{
			float x = i * charWidth;
			verts.Add(new Vector3(x, -finalSize, 0));
			verts.Add(new Vector3(x, 0, 0));
			verts.Add(new Vector3(x + charWidth, -finalSize, 0));
			verts.Add(new Vector3(x + charWidth, 0, 0));

			int code = text[i] & 0xFF;
			float u = (code % Columns) / (float)Columns;
			float v = 1f - (code / Columns + 1) / (float)Columns;
			float size = 1f / Columns;
			uvs.Add(new Vector2(u, v));
			uvs.Add(new Vector2(u, v + size));
			uvs.Add(new Vector2(u + size, v));
			uvs.Add(new Vector2(u + size, v + size));
		}
	}

	public static Vector2 CalculatePrintedSize(string text)
	{
		return new Vector2(text.Length * finalSize * CharWidthRatio, finalSize);
	}
}
