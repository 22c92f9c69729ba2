/*
 * Builds vertex, UV and color data for one map tile holding a PVE target, writing quads into
 * caller-owned buffers once per material pass. Every constructor runs SetSpriteData, which fills
 * static sprite caches shared by all instances the first time, and the render code looks sprites
 * up by name in them. SetAll and SetEmpty change what the tile shows and restart the fade through
 * the inherited blendingIn and alpha. GenerateMeshData then writes either the empty ground sprite
 * or, depending on zoom, the resource ground sprite or marker, plus a level marker and level text
 * whose glyphs are cached until ReRenderText is set.
 */
using UnityEngine;
using System.Collections.Generic;

using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.Info;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;

public class DigitPVETile : DigitBaseTile
{	
	/// <summary>
	/// Cache key of the level marker quad drawn on every sprite pass of a non-empty tile.
	/// </summary>
	private const string markerSprite = "map_pve_level";
	private const string emptySprite = "swamp";
	
	private ResourceTypes 	_resourceType;
	private int				_level;
	private bool			_isEmpty;
	
	/// <summary>
	/// Static, so the first constructed tile's SpriteAtlas supplies the sprites for every later
	/// tile, since the caches are built only while null.
	/// </summary>
	protected static Dictionary<string, CachedSpriteData> 	_cachedSpriteData 	= null;
	/// <summary>
	/// A resource type missing from either map throws KeyNotFoundException when that tile renders.
	/// </summary>
	protected static Dictionary<ResourceTypes, string>		_resourceSpriteNames = null;
	protected static Dictionary<ResourceTypes, string>		_resourceMarkers = null;
	
	/// <summary>
	/// In the 128-units-per-tile space before the divide by 1000; GenerateMeshData swaps this for
	/// zero below a normalized zoom of 0.2.
	/// </summary>
	private static readonly Vector3 zoomedInMarkerPos 		= new Vector3(50, -24 ,0);
	private static readonly Vector3 zoomedInMarkerTextPos 	= new Vector3(-10,11,0);
	
	/// <summary>
	/// Glyph quads for the level number, refilled only on a font pass with ReRenderText set.
	/// </summary>
	private BetterList<Vector3> 	_fontVerts 	= new BetterList<Vector3>();
	private BetterList<Vector2> 	_fontUvs 	= new BetterList<Vector2>();

	/// <summary>
	/// Zero means the text is not yet measured; SetAll resets it on a change so the next font pass
	/// measures again.
	/// </summary>
	private Vector2 levelSize = Vector2.zero;

	#region Constructors	
	public DigitPVETile(MapPoint tilePos, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas) 
		: base (tilePos, fontMat, spriteAtlas, sigilAtlas)
	{
		SetSpriteData();
		_isEmpty = true;
	}
	
	public DigitPVETile(ResourceTypes type, int level, MapPoint tilePos, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas) 
		: base (tilePos, fontMat, spriteAtlas, sigilAtlas)
	{
		_resourceType 	= type;
		_level 			= level;
		_isEmpty		= false;
		SetSpriteData();
	}
	#endregion
	
	#region Public
	public bool IsEmpty {
		get {
			return _isEmpty;	
		}
		set {
			_isEmpty = value;	
		}
	}
	
	/// <summary>
	/// A change of type or level forces blend to true, so level 3 to 4 with blend false still fades
	/// in from alpha 0; unchanged values with blend false keep alpha but still clear _isEmpty.
	/// </summary>
	public void SetAll(ResourceTypes type, int level, bool blend = true)
	{
		if(type != _resourceType || level != _level)
		{
			ReRenderText = true;
			levelSize = Vector2.zero;
			blend = true;
		}
		
		_resourceType	= type;
		_level			= level;
		_isEmpty		= false;
		
		if(blend)
		{
			blendingIn = true;
			alpha = 0;
		}
	}
	
	public void SetEmpty()
	{
		_isEmpty = true;
		// Empty tiles draw no text, so no glyph rebuild is asked for.
		ReRenderText = false;
		blendingIn = true;
		alpha = 0;
	}
	#endregion
	
	#region Sprite Data
	/// <summary>
	/// Dictionary.Add throws on a duplicate key; the ground and marker names differ, and each cache
	/// is filled only once.
	/// </summary>
	private void CreateCachedSpriteData(string spriteName, UIAtlas atlas)
	{
		CachedSpriteData csd = new CachedSpriteData();
		
		csd.FillData( atlas.GetSprite(spriteName), atlas, false);
		
		_cachedSpriteData.Add(spriteName, csd);
	}
	
	private void SetSpriteData()
	{
		if(_cachedSpriteData == null)
		{
			_cachedSpriteData = new Dictionary<string, CachedSpriteData>();
			CreateCachedSpriteData(markerSprite, SpriteAtlas);
			CreateCachedSpriteData(emptySprite, SpriteAtlas);
		}
		
		if(_resourceSpriteNames == null)
		{
			_resourceSpriteNames = new Dictionary<ResourceTypes, string>();
			
			_resourceSpriteNames.Add(ResourceTypes.FOOD, 		"map_pve_mid_food");
			_resourceSpriteNames.Add(ResourceTypes.ORE, 		"map_pve_mid_ore");
			_resourceSpriteNames.Add(ResourceTypes.SILVER, 	"map_pve_mid_silver");
			_resourceSpriteNames.Add(ResourceTypes.STONE, 		"map_pve_mid_stone");
			_resourceSpriteNames.Add(ResourceTypes.TIMBER, 		"map_pve_mid_timber");
			
			foreach(string name in _resourceSpriteNames.Values)
			{
				CreateCachedSpriteData(name, SpriteAtlas);
			}
			
		}
		
		if(_resourceMarkers == null)
		{
			_resourceMarkers = new Dictionary<ResourceTypes, string>();
			_resourceMarkers.Add(ResourceTypes.FOOD, 		"map_pve_food");
			_resourceMarkers.Add(ResourceTypes.ORE, 		"map_pve_ore");
			_resourceMarkers.Add(ResourceTypes.SILVER, 	"map_pve_silver");
			_resourceMarkers.Add(ResourceTypes.STONE, 		"map_pve_stone");
			_resourceMarkers.Add(ResourceTypes.TIMBER, 		"map_pve_timber");
			
			foreach(string name in _resourceMarkers.Values)
			{
				CreateCachedSpriteData(name, SpriteAtlas);
			}
		}
	}
	#endregion

	#region rendering
	/// <summary>
	/// Tile (2,3) gives worldPos (256,-384,0), so the quad lands at (0.256,-0.384) plus
	/// vertex/1000. With no room for four vertices it writes nothing and leaves index unchanged.
	/// </summary>
	private void RenderWorld(ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
	{
		CachedSpriteData cachedSprite = _isEmpty ? _cachedSpriteData[emptySprite] : _cachedSpriteData[_resourceSpriteNames[_resourceType]];
		
		Vector3 worldPos = new Vector3(TilePosition.X, -TilePosition.Y, 0) * 128;
		
		if(index + 4 < maxIndex)
		{
			for(int i = 0; i < 4; ++i)
			{
				UvBuffer[index] 	= cachedSprite.uvs[i];
				vertBuffer[index] 	= (worldPos + cachedSprite.vertices[i]) /1000;
				colorBuffer[index] 	= spriteColor;
				++index;
			}
		}
	}
	
	public override void GenerateMeshData(Material material, float zoomLevel, float zoomLevelNormalized, 
										 ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, 
										 ref int index, int maxIndex)
	{
		Vector3 worldPos 		= new Vector3(TilePosition.X, -TilePosition.Y, 0) * 128;
		
		Vector3 markerPos 		= zoomedInMarkerPos;
		
		if(zoomLevelNormalized < 0.2f)
			markerPos = Vector3.zero;
		
		// Runs before the empty check so empty tiles also advance their fade.
		UpdateBlending();
		
		// Empty tiles draw only the ground sprite, on the sprite pass.
		if(_isEmpty)
		{
			if(material == SpriteMaterial)
			{
				RenderWorld(ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
				return;
			}
			
			return;
		}
		
		if(material == FontMaterial)
		{
			if(ReRenderText)
			{
				_fontVerts.Clear();
				_fontUvs.Clear();
				
				//Oddly this is the only way to handle font sizing right now.
				TileTextRenderer.finalSize = 14;
				TileTextRenderer.Print("" + _level, _fontVerts, _fontUvs);
				
				// Measured once per change, since SetAll is what zeroes it.
				if(levelSize == Vector2.zero)
				{
					levelSize = TileTextRenderer.CalculatePrintedSize("" + _level);
				}
			}
			
			// The whole number is skipped rather than cut off when it does not fit.
			if(index + _fontVerts.size < maxIndex)
			{
				for(int i = 0; i < _fontVerts.size; ++i)
				{
					// Glyphs and offsets shrink as zoomLevel grows. The (20 - width)/2 shift
					// centres the text in a width of 20, so a width of 12 moves it 4 units before
					// the zoom divide. The z of -21 keeps it off the markers' -20.
					vertBuffer[index] 	= ((worldPos + (markerPos + (_fontVerts[i] / zoomLevel) + (zoomedInMarkerTextPos / zoomLevel) + new Vector3((20 - levelSize.x)*0.5f, 0, 0)/zoomLevel + new Vector3(0,0,-21)))/1000);
					UvBuffer[index] 	= _fontUvs[i];
					colorBuffer[index] 	= spriteColor;
					++index;
				}
			}
			
			// Cleared only after a font pass, so later passes reuse the cached glyphs.
			ReRenderText = false;
		}
		else if(material == SpriteMaterial)
		{
			// Above 0.7 the ground sprite is drawn and below it the resource marker; at exactly
			// 0.7 neither is.
			if(zoomLevelNormalized > 0.7f)
			{
				RenderWorld(ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
			}
			
			if(zoomLevelNormalized < 0.7f)
			{
				if(index + 4 < maxIndex)
				{
					CachedSpriteData cachedSprite = _cachedSpriteData[_resourceMarkers[_resourceType]];
					
					for(int i = 0; i < 4; ++i)
					{
						vertBuffer[index] 	= (worldPos + cachedSprite.vertices[i] + new Vector3(0,0,-20))/1000;
						UvBuffer[index]		= cachedSprite.uvs[i];
						colorBuffer[index] 	= spriteColor;
						++index;
					}
				}
			}
			
			// The level marker is drawn at every zoom, scaled by 1/zoomLevel and placed at
			// markerPos.
			if(index + 4 < maxIndex)
			{
				CachedSpriteData cachedSprite = _cachedSpriteData[markerSprite];
				
				for(int i = 0; i < 4; ++i)
				{
					vertBuffer[index] 	= (worldPos + (markerPos + (cachedSprite.vertices[i]/zoomLevel)) + new Vector3(0,0,-20))/1000;
					UvBuffer[index]		= cachedSprite.uvs[i];
					colorBuffer[index] 	= spriteColor;
					++index;
				}
			}
		}
		else if(material == SigilMaterial)
		{
			return;
		}
	}

	#endregion
}
