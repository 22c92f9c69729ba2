using UnityEngine;

/// <summary>
/// One atlas sprite as a quad ready to copy into a mesh: the corners in tile units centred on the
/// origin, in the order bottom-left, top-left, bottom-right, top-right, with their texture
/// coordinates. A missing sprite gives an empty quad.
/// </summary>
public class CachedSpriteData
{
	public Vector3[] vertices = new Vector3[4];
	public Vector2[] uvs = new Vector2[4];

	public void FillData(UIAtlas.Sprite sprite, UIAtlas atlas, bool bottomAnchored)
	{
		vertices = new Vector3[4];
		uvs = new Vector2[4];
		if (sprite == null || atlas == null)
		{
			return;
		}

		Texture texture = atlas.texture;
		Rect pixels = sprite.outer;
		Rect uv = sprite.outer;
		if (texture != null)
		{
			if (atlas.coordinates == UIAtlas.Coordinates.TexCoords)
			{
				pixels = new Rect(uv.x * texture.width, uv.y * texture.height, uv.width * texture.width, uv.height * texture.height);
			}
			else
			{
				uv = NGUIMath.ConvertToTexCoords(sprite.outer, texture.width, texture.height);
			}
		}

		float halfWidth = pixels.width * 0.5f;
		float bottom = bottomAnchored ? 0f : -pixels.height * 0.5f;
		float top = bottom + pixels.height;
		vertices[0] = new Vector3(-halfWidth, bottom, 0);
		vertices[1] = new Vector3(-halfWidth, top, 0);
		vertices[2] = new Vector3(halfWidth, bottom, 0);
		vertices[3] = new Vector3(halfWidth, top, 0);

		uvs[0] = new Vector2(uv.xMin, uv.yMin);
		uvs[1] = new Vector2(uv.xMin, uv.yMax);
		uvs[2] = new Vector2(uv.xMax, uv.yMin);
		uvs[3] = new Vector2(uv.xMax, uv.yMax);
	}
}
