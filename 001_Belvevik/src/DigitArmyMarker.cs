using UnityEngine;

/// <summary>
/// The army sprite drawn under a path's marker, following the marker as it moves along the path.
/// A stale marker (one already on the map when the scene loaded) shows at once instead of fading
/// in.
/// </summary>
public class DigitArmyMarker : DigitBaseTile
{
	private const string armySprite = "map_army_marker";

	private static CachedSpriteData _cachedSpriteData = null;

	private UIPath _path;

	public DigitArmyMarker(UIPath path, bool isStale, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas)
		: base(path.StartTilePosition, fontMat, spriteAtlas, sigilAtlas)
	{
		_path = path;
		if (isStale)
		{
			alpha = 1f;
			blendingIn = false;
		}
		if (_cachedSpriteData == null)
		{
			_cachedSpriteData = new CachedSpriteData();
			_cachedSpriteData.FillData(spriteAtlas != null ? spriteAtlas.GetSprite(armySprite) : null, spriteAtlas, false);
		}
	}

	public override void GenerateMeshData(Material material, float zoomLevel, float zoomLevelNormalized,
										  ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer,
										  ref int index, int maxIndex)
	{
		UIPathMarker marker = _path.GetMarker();
		if (material != SpriteMaterial || marker == null)
		{
			return;
		}
		UpdateBlending();
		Vector3 position = marker.transform.localPosition;
		position.z = -20;
		RenderSpriteWorldSpace(position, spriteColor, _cachedSpriteData, ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
	}
}
