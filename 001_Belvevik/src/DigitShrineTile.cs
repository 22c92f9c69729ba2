/*
 * Renders a shrine tile and its occupier's sigil into caller buffers per material pass, and tracks
 * who holds the shrine. The constructor fills static caches of held-shrine sprites, per-type
 * offsets, the sigil glow sprite and a disk mesh on first construction. UpdateContents and
 * KingdomInfoRecievedCallback keep _occupier, UserID, _kingdomInfo and sigilSpriteData in step: a
 * new occupier clears kingdom info and sigil, and UpdateContents returns true while kingdom info
 * is still needed. GenerateMeshData looks up a live alliance influence for the occupier's
 * alliance, then draws the influence disk, the shrine with shadow and sigil glow, or the sigil,
 * which it requests from the sigil manager and receives through SetSigilCallBack.
 */
using UnityEngine;
using System.Collections.Generic;

using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;

public class DigitShrineTile : DigitBaseTile
{
	private	const string sigilGlow 				= "SigilGlow";
	
	/// <summary>
	/// Set from the occupier; KingdomInfoRecievedCallback compares incoming user IDs against it.
	/// </summary>
	public string 	UserID;
	private ShrineTypes 					_resourceType;
	private bool 							_occupied			 = false;
	private TileOccupier					_occupier		 	= null;
	private KingdomInfo						_kingdomInfo 		= null;
	
	/// <summary>
	/// Per-instance sigil quad; null means no sigil or glow is drawn. SetSigilCallBack fills it,
	/// and it is cleared when the occupier changes or the shrine becomes unoccupied.
	/// </summary>
	private CachedSpriteData sigilSpriteData = null;
	
	/// <summary>
	/// Static fields belong to their declaring class, so this cache is separate from the one in
	/// DigitPVETile.
	/// </summary>
	protected static Dictionary<string, CachedSpriteData> 	_cachedSpriteData 	= null;
	
	protected static Dictionary<ShrineTypes, string> _shrineSpriteHeld = null;
	/// <summary>
	/// Every entry is a zero vector, so RenderWorld adds no shift.
	/// </summary>
	protected static Dictionary<ShrineTypes, Vector3> _shrineOffsets = null;
	
	/// <summary>
	/// Built once; only its vertices are written, on the influence pass.
	/// </summary>
	protected static CachedDiskData _cachedDiskData = null;
	
	public static Vector3 ShrineShadowOffset = new Vector3(210,-120,0);
	
	/// <summary>
	/// SigilOffsetR is added to vertices 2 and 3 and SigilOffsetB to vertices 0 and 2. Being public
	/// static, a change moves the sigil on every shrine.
	/// </summary>
	public static Vector3 SigilOffset = new Vector3(102, -145, -36);
	public static Vector3 SigilOffsetR = new Vector3(0, 0, 0);
	public static Vector3 SigilOffsetB = new Vector3(0, 0, 0);
	
	private DigitBaseTile.AlphaLerp _sigilAlphaLerp = new DigitBaseTile.AlphaLerp();
	
	#region Constructors
	public DigitShrineTile(ShrineTypes type, TileOccupier occupier, bool occupied, MapPoint tilePos, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas) 
		: base (tilePos, fontMat, spriteAtlas, sigilAtlas)
	{
		_resourceType 		= type;
		_occupied			= occupied;
		_occupier			= occupier;
		
		if(_occupier != null)
			UserID = _occupier.UserId;
		
		if(_cachedSpriteData == null)
		{
			_cachedSpriteData = new Dictionary<string, CachedSpriteData>();
		}
		
		// The disk mesh and glow sprite are created only inside this block, that is, on the first
		// construction.
		if(_shrineSpriteHeld == null) 
		{
			_shrineSpriteHeld = new Dictionary<ShrineTypes, string>();
			_shrineOffsets = new Dictionary<ShrineTypes, Vector3>();
			
			_shrineSpriteHeld.Add(ShrineTypes.FAITH,"shrine_abolition_occupied");
			
			_shrineSpriteHeld.Add(ShrineTypes.DAMNED,	"shrine_damned_occupied");
			_shrineSpriteHeld.Add(ShrineTypes.OPPRESSION, 	"shrine_life_occupied");
			
			_shrineSpriteHeld.Add(ShrineTypes.FIRE, 	"shrine_fire_occupied");
			_shrineSpriteHeld.Add(ShrineTypes.HASTE, 	"shrine_wind_occupied");
			
			_shrineSpriteHeld.Add(ShrineTypes.PROTECTION, "shrine_protection_occupied");
			_shrineSpriteHeld.Add(ShrineTypes.STRENGTH, "shrine_strength_occupied");
			
			_shrineOffsets.Add(ShrineTypes.FAITH,	new Vector3(0, 0, 0));
			
			_shrineOffsets.Add(ShrineTypes.DAMNED,		new Vector3(0, 0, 0));
			_shrineOffsets.Add(ShrineTypes.OPPRESSION, 		new Vector3(0, 0, 0));
			
			_shrineOffsets.Add(ShrineTypes.FIRE, 		new Vector3(0, 0, 0));
			_shrineOffsets.Add(ShrineTypes.HASTE, 		new Vector3(0, 0, 0));
			
			_shrineOffsets.Add(ShrineTypes.PROTECTION,	new Vector3(0, 0, 0));
			_shrineOffsets.Add(ShrineTypes.STRENGTH,	new Vector3(0, 0, 0));
			
			foreach(string name in _shrineSpriteHeld.Values)
			{
				CreateCachedSpriteData(name, SpriteAtlas);
			}
			
			if(_cachedDiskData == null)
			{
				_cachedDiskData = new CachedDiskData();
				
				_cachedDiskData.FillData(30, 0.01f, 300f);
			}
			
			CreateCachedSpriteData(sigilGlow, SpriteAtlas);
			
			
		}
	}
	#endregion
	
	#region Request callbacks
	public void KingdomInfoRecievedCallback(string userId, KingdomInfo kingdomInfo)
	{	
		// Clears the sigil when the ID is empty, the info is null, or it belongs to someone other
		// than UserID; in every case _kingdomInfo takes the passed value, even null.
		if(string.IsNullOrEmpty(userId) || kingdomInfo == null || (!string.IsNullOrEmpty(UserID) && userId != UserID))
		{
			sigilSpriteData = null;
			Logger.LogUi(LogLevel.WARN, "KingdomInfoRecievedCallback userID changed");
		}
		
		_kingdomInfo = kingdomInfo;
	}
	
	#endregion
	
	#region Kingdom Sigil Data
	public override void ReleaseSigilSprite()
	{
		// Clears the sigil only once kingdom info has arrived.
		if(_kingdomInfo != null && sigilSpriteData != null)
		{
			sigilSpriteData = null;	
		}
	}
	#endregion

	
	/// <summary>
	/// Returns true when a different occupier arrives or the current one has no kingdom info yet.
	/// With the same occupier, info already received and occupied unchanged it returns false; a
	/// null userInfo keeps the current occupier.
	/// </summary>
	public bool UpdateContents(TileOccupier userInfo, bool occupied)
	{
		bool madeRequest = false;
		
		if(occupied != _occupied)
		{
			_occupied = occupied;
			
			if(!_occupied)			
				sigilSpriteData = null;	
		}
		
		if(userInfo != null)
		{
			if(_occupier == null || _occupier.UserId != userInfo.UserId)
			{		
				_occupier = userInfo;
				
				if(_occupier != null)
				{
					UserID = _occupier.UserId;
					
					madeRequest = true;
					Logger.LogUi(LogLevel.WARN, "UpdateContents requestKingdomInfo");
				}
				
				sigilSpriteData = null;
				_kingdomInfo = null;
			}
		}
		
		// Also covers an occupier set in the constructor whose kingdom info never arrived.
		if(_occupier != null && _kingdomInfo == null)
		{
			madeRequest = true;
			sigilSpriteData = null;	
			UserID = _occupier.UserId;
		}
		
		return madeRequest;
	}
	
	#region Sprite management
	private void CreateCachedSpriteData(string spriteName, UIAtlas atlas)
	{
		CachedSpriteData csd = new CachedSpriteData();
		
		csd.FillData( atlas.GetSprite(spriteName), atlas, false);
		
		_cachedSpriteData.Add(spriteName, csd);
	}
	
	#endregion
	#region rendering
	/// <summary>
	/// Writes a shadow quad, then the shrine quad, each bounds-checked on its own. The base is one
	/// tile higher than GenerateMeshData's worldPos because the Y is raised before negation.
	/// </summary>
	private void RenderWorld(ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
	{
		string shrineSprite = _shrineSpriteHeld[_resourceType];
		Vector3 offset = _shrineOffsets[_resourceType];
		CachedSpriteData cachedSprite = _cachedSpriteData[shrineSprite];
		
		Vector3 worldPos = offset + new Vector3(TilePosition.X, -TilePosition.Y + 1, 0) * 128;
		
		if(index + 4 < maxIndex)
		{
			for(int i = 0; i < 4; ++i)
			{
				UvBuffer[index] = cachedSprite.uvs[i];
				Vector3 shadowOffset = new Vector3(0,20,0);

				colorBuffer[index] = new Color(0,0,0,0.4f);
				
				// Vertices 0 and 2 are pushed by ShrineShadowOffset and made fully transparent; 1
				// and 3 stay 20 units up in black at 0.4 alpha.
				if(i == 0 || i == 2)
				{
					shadowOffset = ShrineShadowOffset;
					colorBuffer[index] = new Color(0,0,0,0);
				}
				
				vertBuffer[index] = (worldPos + cachedSprite.vertices[i] + shadowOffset)/1000;
				
				++index;
			}
		}
		
		if(index + 4 < maxIndex)
		{
			for(int i = 0; i < 4; ++i)
			{
				UvBuffer[index] = cachedSprite.uvs[i];
				vertBuffer[index] = (worldPos + cachedSprite.vertices[i])/1000;
				colorBuffer[index] = spriteColor;
				++index;
			}
		}
	}
	
	public override void GenerateMeshData(Material material, float zoomLevel, float zoomLevelNormalized, 
										 ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, 
										 ref int index, int maxIndex)
	{
		Vector3 worldPos = new Vector3(TilePosition.X, -TilePosition.Y, 0) * 128;
		
		UpdateBlending();
		
		bool inAlliance = false;
		bool isMember = false;
		bool isCreator = false;
		bool isPending = false;
		
		bool ownAlliance = false;

		bool isPendingSelf = false;
		
		DigitKingdomTile.AllianceInfluence allianceInfluence = null;
		
		// No break, so the last live matching influence wins; one with TimeDisabled at or before
		// Time.time is ignored.
		foreach(DigitKingdomTile.AllianceInfluence influencer in DigitKingdomTile.s_allianceInfluences) {
			if(_kingdomInfo != null && influencer.AllianceId == _kingdomInfo.Alliance && !string.IsNullOrEmpty(UserID) && influencer.TimeDisabled > Time.time) {
				inAlliance = true;
				
				isMember		= influencer.Alliance.Members.Contains(UserID);
				isCreator		= influencer.Alliance.Creator == UserID;
				isPending		= influencer.Alliance.PendingMembers.Contains(UserID);
				ownAlliance		= influencer.AllianceId == DigitKingdomTile.ownAllianceId;
				
				// Marks the local kingdom itself as a pending member.
				if(isPending) {
					isPendingSelf = DigitKingdomTile.ownKingdomId == UserID;
				}
				allianceInfluence = influencer;
			}
		}
		
		if(material == DigitKingdomTile.InfluenceMaterial) {
			// The disk appears only for members of the player's own alliance, and only if all its
			// vertices fit.
			if(inAlliance && ownAlliance && isMember && allianceInfluence != null && index + _cachedDiskData.vertices.Length < maxIndex) {
				// The first factor maps Time.time over [TimeActivated, TimeActivated+0.6] to
				// [0,1], the second over [TimeDisabled-2, TimeDisabled] to [1,0]; their product,
				// times alpha and 0.2, sets the disk alpha.
				float t = LinearMap(Time.time, allianceInfluence.TimeActivated, allianceInfluence.TimeActivated+0.6f, 0, 1);
				t *= LinearMap(Time.time, allianceInfluence.TimeDisabled-2, allianceInfluence.TimeDisabled, 1, 0);
				
				Color final = SetColorAlpha(ownAlliance ? Utilities.KOTR_Alliance_Own_Color : Utilities.KOTR_Alliance_Other_Color, alpha * t * 0.2f);
				
				for(int i = 0; i < _cachedDiskData.vertices.Length; ++i) {
					// Disk vertices get only positions and colors; the UV buffer is left untouched
					// for them.
					vertBuffer[index] = (worldPos + _cachedDiskData.vertices[i] + new Vector3(0,0,-20))/1000;
					colorBuffer[index] = final;
					++index;
				}
				
				
			}
			
			return;
		}
		
		if(material == FontMaterial)
		{
			return;
		}
		
		if(material == SpriteMaterial)
		{
			RenderWorld(ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
			
			// The glow is drawn only once both kingdom info and the sigil sprite are present.
			if(_kingdomInfo != null && sigilSpriteData != null)
			{
				if(index + 4 < maxIndex)
				{
					Color sigilColor 			= SetColorAlpha(white, alpha*_sigilAlphaLerp.Alpha);
					
					CachedSpriteData cachedSprite = _cachedSpriteData[sigilGlow];
					for(int i = 0; i < 4; ++i)
					{
						Vector3 vec = cachedSprite.vertices[i];
						
						// Scaled by DigitKingdomTile.SigilGlow, given the same corner offsets as
						// the sigil, then raised 20 units so it sits around the sigil drawn on the
						// sigil pass.
						vec.Scale(DigitKingdomTile.SigilGlow);
						if(i >= 2)
							vec += SigilOffsetR;
						
						if(i == 2 || i == 0)
							vec += SigilOffsetB;
						
						vertBuffer[index] 	= (worldPos + new Vector3(0,20,0) + vec * 1.2f + SigilOffset)/1000;
						UvBuffer[index]		= cachedSprite.uvs[i];
						colorBuffer[index] 	= sigilColor;
						++index;
					}
				}
			}
		}
		else if(material == SigilMaterial)
		{
			if(_occupied && _occupier != null)
			{
				// The request is made on every sigil pass while the shrine is occupied. The quad
				// appears only after SetSigilCallBack has filled sigilSpriteData.
				ClientSingleton.Instance.SigilManager.RequestSigil(_occupier.UserId, SetSigilCallBack);
				
				if(sigilSpriteData != null && index + 4 < maxIndex)
				{
					Color sigilColor = _sigilAlphaLerp.CalculateColor(white, alpha);
					
					CachedSpriteData cachedSprite = sigilSpriteData;
					for(int i = 0; i < 4; ++i)
					{
						Vector3 vec = cachedSprite.vertices[i];
						// Narrows the sigil horizontally before the shared 1.2 scale.
						vec.Scale(new Vector3(0.8333f, 1,1));
						if(i >= 2)
							vec += SigilOffsetR;
						
						if(i == 2 || i == 0)
							vec += SigilOffsetB;
						
						vertBuffer[index] 	= (worldPos + vec * 1.2f + SigilOffset)/1000;
						UvBuffer[index]		= cachedSprite.uvs[i];
						colorBuffer[index] 	= sigilColor;
						++index;
					}
				}
			}
		}
	}
	#endregion
	
	
	/// <summary>
	/// userId is not checked; the existing CachedSpriteData is reused and refilled from SigilAtlas.
	/// </summary>
	private void SetSigilCallBack(string userId, UIAtlas.Sprite sigilSprite)
	{
		if(sigilSpriteData == null)
			sigilSpriteData = new CachedSpriteData();
		
		sigilSpriteData.FillData(sigilSprite, SigilAtlas, false);
	}
}
