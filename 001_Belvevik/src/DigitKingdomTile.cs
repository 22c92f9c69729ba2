using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;

/// <summary>
/// A player's kingdom on the map: its castle sprite, its name and level, and its owner's sigil
/// with a glow. The statics hold who the player is, so every kingdom tile can tell own, allied and
/// other kingdoms apart, and the alliance influences shown for a while after an alliance is
/// looked at.
/// </summary>
public class DigitKingdomTile : DigitBaseTile
{
	private const string kingdomSprite = "map_kingdom";
	private const string sigilGlow = "SigilGlow";
	private const float InfluenceSeconds = 10f;

	public static string ownAllianceId;
	public static string ownKingdomId;
	public static AllianceInfo ownAlliance;
	public static Vector3 SigilGlow = new Vector3(1.2f, 1.2f, 1);
	public static Vector3 SigilOffset = new Vector3(0, 40, -36);
	public static Material InfluenceMaterial;
	public static List<AllianceInfluence> s_allianceInfluences = new List<AllianceInfluence>();

	protected static Dictionary<string, CachedSpriteData> _cachedSpriteData = null;

	/// <summary>
	/// An alliance's area shown on the map from TimeActivated until TimeDisabled.
	/// </summary>
	public class AllianceInfluence
	{
		public string AllianceId;
		public AllianceInfo Alliance;
		public float TimeActivated;
		public float TimeDisabled;
	}

	public string UserID;
	protected KingdomInfo _kingdomInfo;
	private CachedSpriteData _sigilSpriteData;
	private AlphaLerp _sigilAlphaLerp = new AlphaLerp();
	private BetterList<Vector3> _fontVerts = new BetterList<Vector3>();
	private BetterList<Vector2> _fontUvs = new BetterList<Vector2>();

	public DigitKingdomTile(string userId, MapPoint tilePos, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas)
		: base(tilePos, fontMat, spriteAtlas, sigilAtlas)
	{
		UserID = userId;
		if (_cachedSpriteData == null)
		{
			_cachedSpriteData = new Dictionary<string, CachedSpriteData>();
			foreach (string name in new string[] { kingdomSprite, sigilGlow })
			{
				CachedSpriteData data = new CachedSpriteData();
				data.FillData(spriteAtlas != null ? spriteAtlas.GetSprite(name) : null, spriteAtlas, false);
				_cachedSpriteData.Add(name, data);
			}
		}
	}

	public KingdomInfo KingdomInfo
	{
		get { return _kingdomInfo; }
	}

	/// <summary>
	/// Shows the alliance's influence for the next seconds; showing it again restarts the time. The
	/// player's own alliance is also kept in ownAlliance.
	/// </summary>
	public static void ShowAllianceInfluence(string allianceId, AllianceInfo alliance)
	{
		if (alliance == null)
		{
			return;
		}
		if (allianceId == ownAllianceId)
		{
			ownAlliance = alliance;
		}
		s_allianceInfluences.RemoveAll(influence => influence.AllianceId == allianceId);
		AllianceInfluence added = new AllianceInfluence();
		added.AllianceId = allianceId;
		added.Alliance = alliance;
		added.TimeActivated = Time.time;
		added.TimeDisabled = Time.time + InfluenceSeconds;
		s_allianceInfluences.Add(added);
	}

	/// <summary>
	/// Takes the kingdom's info; a different owner than before drops the sigil so it is fetched
	/// again, and a new name is printed again.
	/// </summary>
	public void KingdomInfoRecievedCallback(string userId, KingdomInfo kingdomInfo)
	{
		if (kingdomInfo == null)
		{
			return;
		}
		if (userId != UserID)
		{
			_sigilSpriteData = null;
			UserID = userId;
		}
		if (_kingdomInfo == null || _kingdomInfo.Name != kingdomInfo.Name || _kingdomInfo.Level != kingdomInfo.Level)
		{
			ReRenderText = true;
		}
		_kingdomInfo = kingdomInfo;
	}

	public override void ReleaseSigilSprite()
	{
		_sigilSpriteData = null;
	}

	public override void GenerateMeshData(Material material, float zoomLevel, float zoomLevelNormalized,
										  ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer,
										  ref int index, int maxIndex)
	{
		Vector3 worldPos = new Vector3(TilePosition.X, -TilePosition.Y, 0) * 128;
		UpdateBlending();

		if (material == SpriteMaterial)
		{
			RenderSpriteWorldSpace(worldPos, spriteColor, _cachedSpriteData[kingdomSprite], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
			if (_sigilSpriteData != null)
			{
				RenderSpriteWorldSpace(worldPos + SigilOffset, SetColorAlpha(white, alpha * _sigilAlphaLerp.Alpha), ScaledGlow(), ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
			}
		}
		else if (material == FontMaterial)
		{
			if (_kingdomInfo == null)
			{
				return;
			}
			string text = string.Format("{0} {1}", _kingdomInfo.Name, _kingdomInfo.Level);
			if (ReRenderText)
			{
				_fontVerts.Clear();
				_fontUvs.Clear();
				TileTextRenderer.finalSize = 14;
				TileTextRenderer.Print(text, _fontVerts, _fontUvs);
				ReRenderText = false;
			}
			Vector3 centre = new Vector3(-TileTextRenderer.CalculatePrintedSize(text).x * 0.5f, -60, -21);
			if (index + _fontVerts.size < maxIndex)
			{
				for (int i = 0; i < _fontVerts.size; ++i)
				{
					vertBuffer[index] = (worldPos + (_fontVerts[i] + centre) / zoomLevel) / 1000;
					UvBuffer[index] = _fontUvs[i];
					colorBuffer[index] = OwnerColor();
					++index;
				}
			}
		}
		else if (material == SigilMaterial)
		{
			if (string.IsNullOrEmpty(UserID))
			{
				return;
			}
			if (_sigilSpriteData == null)
			{
				ClientSingleton.Instance.SigilManager.RequestSigil(UserID, SetSigilCallBack);
				return;
			}
			RenderSpriteWorldSpace(worldPos + SigilOffset, _sigilAlphaLerp.CalculateColor(white, alpha), _sigilSpriteData, ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
		}
	}

	private CachedSpriteData ScaledGlow()
	{
		CachedSpriteData glow = new CachedSpriteData();
		for (int i = 0; i < 4; ++i)
		{
			Vector3 vertex = _cachedSpriteData[sigilGlow].vertices[i];
			vertex.Scale(SigilGlow);
			glow.vertices[i] = vertex;
			glow.uvs[i] = _cachedSpriteData[sigilGlow].uvs[i];
		}
		return glow;
	}

	/// <summary>
	/// Kingdoms of the player's alliance are named in the alliance colour, others in white.
	/// </summary>
	private Color OwnerColor()
	{
		bool allied = _kingdomInfo != null && !string.IsNullOrEmpty(ownAllianceId) && _kingdomInfo.Alliance == ownAllianceId;
		return SetColorAlpha(allied ? Utilities.KOTR_Alliance_Own_Color : white, alpha);
	}

	private void SetSigilCallBack(string userId, UIAtlas.Sprite sigilSprite)
	{
		if (userId != UserID || sigilSprite == null)
		{
			return;
		}
		_sigilSpriteData = new CachedSpriteData();
		_sigilSpriteData.FillData(sigilSprite, SigilAtlas, false);
	}
}
