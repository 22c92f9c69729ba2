/*
 * Draws one conquerable resource tile on the interactive map, one material per call. The resource
 * art comes from a static per-resource-type cache filled on first construction. While the tile is
 * occupied, the holder's sigil is drawn. It is requested lazily from SigilManager and kept only if
 * the callback's user still matches the current holder. UpdateContents tracks holder changes and
 * tells the caller when kingdom info should be requested, which arrives through
 * KingdomInfoRecievedCallback.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;

/// <summary>
/// A conquerable resource tile: its resource art and level, and while a commander holds it
/// (occupied), the holder's sigil.
/// </summary>
public class DigitCRTTile : DigitBaseTile
{
	public string UserID;

	private ResourceTypes _resourceType;
	private int _level;
	private bool _occupied;
	private TileOccupier _occupier;
	private KingdomInfo _kingdomInfo;
	private CachedSpriteData _sigilSpriteData;
	private AlphaLerp _sigilAlphaLerp = new AlphaLerp();

	/// <summary>
	/// Built by the first constructor with that constructor's atlas and shared by all later tiles;
	/// holds one quad for every ResourceTypes value, looked up as "map_crt_" plus the lowercased
	/// value name.
	/// </summary>
	protected static Dictionary<ResourceTypes, CachedSpriteData> _cachedSpriteData = null;
	/// <summary>
	/// In tile units relative to the tile centre: 40 right, 40 up and nearer the camera than the
	/// resource art.
	/// </summary>
	public static Vector3 SigilOffset = new Vector3(40, 40, -36);

	public DigitCRTTile(ResourceTypes type, int level, TileOccupier occupier, bool occupied, MapPoint tilePos, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas)
		: base(tilePos, fontMat, spriteAtlas, sigilAtlas)
	{
		_resourceType = type;
		_level = level;
		_occupied = occupied;
		_occupier = occupier;
		if (_occupier != null)
		{
			UserID = _occupier.UserId;
		}
		if (_cachedSpriteData == null)
		{
			_cachedSpriteData = new Dictionary<ResourceTypes, CachedSpriteData>();
			foreach (ResourceTypes resource in System.Enum.GetValues(typeof(ResourceTypes)))
			{
				CachedSpriteData data = new CachedSpriteData();
				string name = "map_crt_" + resource.ToString().ToLower();
				data.FillData(spriteAtlas != null ? spriteAtlas.GetSprite(name) : null, spriteAtlas, false);
				_cachedSpriteData.Add(resource, data);
			}
		}
	}

	public void KingdomInfoRecievedCallback(string userId, KingdomInfo kingdomInfo)
	{
		// Clears the cached sigil so the next sigil pass asks SigilManager again; the info is
		// stored either way.
		if (string.IsNullOrEmpty(userId) || kingdomInfo == null || (!string.IsNullOrEmpty(UserID) && userId != UserID))
		{
			_sigilSpriteData = null;
		}
		_kingdomInfo = kingdomInfo;
	}

	/// <summary>
	/// Returns true when the holder's kingdom info should be requested: the holder changed or no
	/// info has arrived yet. Losing occupation drops the sigil.
	/// </summary>
	public bool UpdateContents(TileOccupier occupier, bool occupied)
	{
		bool madeRequest = false;
		if (occupied != _occupied)
		{
			_occupied = occupied;
			if (!_occupied)
			{
				_sigilSpriteData = null;
			}
		}
		string newUserId = occupier != null ? occupier.UserId : null;
		// A holder leaving makes UserID null, so nothing is requested.
		if (newUserId != UserID)
		{
			_occupier = occupier;
			UserID = newUserId;
			_sigilSpriteData = null;
			_kingdomInfo = null;
			madeRequest = !string.IsNullOrEmpty(UserID);
		}
		else if (_occupier != null && _kingdomInfo == null)
		{
			// Same holder but its info never came, so ask again.
			madeRequest = true;
		}
		return madeRequest;
	}

	public override void ReleaseSigilSprite()
	{
		_sigilSpriteData = null;
	}

	public override void GenerateMeshData(Material material, float zoomLevel, float zoomLevelNormalized,
										  ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer,
										  ref int index, int maxIndex)
	{
		// For example, tile (3, 5) gives (384, -640, 0), which RenderSpriteWorldSpace writes as
		// (0.384, -0.64, 0).
		Vector3 worldPos = new Vector3(TilePosition.X, -TilePosition.Y, 0) * 128;
		UpdateBlending();

		if (material == SpriteMaterial)
		{
			RenderSpriteWorldSpace(worldPos, spriteColor, _cachedSpriteData[_resourceType], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
		}
		else if (material == SigilMaterial)
		{
			if (!_occupied || string.IsNullOrEmpty(UserID))
			{
				return;
			}
			// Nothing is drawn this pass; SetSigilCallBack fills the quad for later passes.
			if (_sigilSpriteData == null)
			{
				ClientSingleton.Instance.SigilManager.RequestSigil(UserID, SetSigilCallBack);
				return;
			}
			// Tile fade times sigil fade: tile alpha 1 and 0.25 s after the first sigil draw gives
			// 0.5.
			RenderSpriteWorldSpace(worldPos + SigilOffset, _sigilAlphaLerp.CalculateColor(white, alpha), _sigilSpriteData, ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
		}
	}

	private void SetSigilCallBack(string userId, UIAtlas.Sprite sigilSprite)
	{
		// Ignores a sigil answered for a previous holder.
		if (userId != UserID || sigilSprite == null)
		{
			return;
		}
		_sigilSpriteData = new CachedSpriteData();
		_sigilSpriteData.FillData(sigilSprite, SigilAtlas, false);
	}
}
