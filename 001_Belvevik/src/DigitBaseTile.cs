using UnityEngine;
using Belvevik.Kotr.Model.WorldMap;

/// <summary>
/// Base of the interactive map tiles drawn by DynamicTileRender. Each tile writes its quads for one
/// material at a time into shared buffers; positions are in tile units of 128 with Y negated and
/// are divided by 1000 when written. New tiles fade in over a second.
/// </summary>
public abstract class DigitBaseTile
{
	protected static readonly Color white = Color.white;

	private const float BlendSeconds = 1f;

	/// <summary>
	/// The additive material of the tower fires; set by the map when it has one.
	/// </summary>
	public static Material ParticleAdditiveMaterial;

	protected float alpha = 0f;
	protected Color spriteColor = new Color(1, 1, 1, 0);
	protected bool blendingIn = true;
	protected bool ReRenderText = true;

	public MapPoint TilePosition { get; set; }
	public Material FontMaterial { get; private set; }
	public Material SpriteMaterial { get; private set; }
	public Material SigilMaterial { get; private set; }
	public UIAtlas SpriteAtlas { get; private set; }
	public UIAtlas SigilAtlas { get; private set; }

	/// <summary>
	/// Set when drawing this tile failed; UITileChunk.ProcessErrorTiles drops such tiles.
	/// </summary>
	public bool HasError { get; set; }

	protected DigitBaseTile(MapPoint tilePos, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas)
	{
		TilePosition = tilePos;
		FontMaterial = fontMat;
		SpriteAtlas = spriteAtlas;
		SigilAtlas = sigilAtlas;
		SpriteMaterial = spriteAtlas != null ? spriteAtlas.spriteMaterial : null;
		SigilMaterial = sigilAtlas != null ? sigilAtlas.spriteMaterial : null;
	}

	public abstract void GenerateMeshData(Material material, float zoomLevel, float zoomLevelNormalized,
										  ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer,
										  ref int index, int maxIndex);

	public virtual void ReleaseSigilSprite()
	{
	}

	/// <summary>
	/// Advances the fade-in and sets spriteColor to white at the current alpha.
	/// </summary>
	protected void UpdateBlending()
	{
		if (blendingIn)
		{
			alpha = Mathf.Min(1f, alpha + Time.deltaTime / BlendSeconds);
			if (alpha >= 1f)
			{
				blendingIn = false;
			}
		}
		spriteColor = SetColorAlpha(white, alpha);
	}

	/// <summary>
	/// Maps value from [inMin, inMax] to [outMin, outMax], clamped to the output range.
	/// </summary>
	protected static float LinearMap(float value, float inMin, float inMax, float outMin, float outMax)
	{
		float t = Mathf.Clamp01((value - inMin) / (inMax - inMin));
		return outMin + (outMax - outMin) * t;
	}

	protected static Color SetColorAlpha(Color color, float a)
	{
		color.a = a;
		return color;
	}

	/// <summary>
	/// Writes one sprite quad at a position in tile units, if it fits before maxIndex.
	/// </summary>
	protected void RenderSpriteWorldSpace(Vector3 position, Color color, CachedSpriteData sprite,
										  ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer,
										  ref int index, int maxIndex)
	{
		if (index + 4 < maxIndex)
		{
			for (int i = 0; i < 4; ++i)
			{
				vertBuffer[index] = (position + sprite.vertices[i]) / 1000;
				UvBuffer[index] = sprite.uvs[i];
				colorBuffer[index] = color;
				++index;
			}
		}
	}

	/// <summary>
	/// Fades a sigil in over half a second from the first time it is drawn.
	/// </summary>
	public class AlphaLerp
	{
		private const float FadeSeconds = 0.5f;
		private float _startTime = -1f;

		public float Alpha
		{
			get
			{
				if (_startTime < 0f)
				{
					_startTime = Time.time;
				}
				return Mathf.Clamp01((Time.time - _startTime) / FadeSeconds);
			}
		}

		public Color CalculateColor(Color color, float tileAlpha)
		{
			return SetColorAlpha(color, tileAlpha * Alpha);
		}
	}
}
