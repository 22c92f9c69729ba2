/*
 * Builds the vertex, colour and UV data for one realm-tower map tile: a central tower, four small
 * corner towers with chains, gate pieces and doors, flame flares with particle fires, and sigil
 * sprites for the tower occupants. GenerateMeshData is called once per material and picks what to
 * draw. The particle-additive material draws the fires, the sprite material draws the tower
 * geometry plus a sigil glow, and the sigil material draws the per-tower sigils and the banner
 * sigil. Tower part sprites sit in a static cache shared by all instances, while sigil sprites are
 * kept per instance, keyed by user id, and filled through SetSigilCallBack after RequestSigil.
 * Each path writes quads of four vertices into the shared buffers, advances index, and divides
 * positions by 1000.
 */
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DigitTowerTile : DigitBaseTile
{
    /// <summary>
    /// Sprite names looked up in SpriteAtlas; they double as the keys of _cachedSpriteData, so a
    /// name used in rendering must also be cached in the constructor or the dictionary lookup
    /// throws.
    /// </summary>
    const string sigilGlow = "SigilGlow";
    const string towerFlare = "RealmGateGlow01";
    const string centerBigTower = "realm_tower_center";
    const string smallTowerLeft = "realm_tower_small";
    const string gateLeft = "GateLeft";
    const string gateRight = "GateRight";
    const string doorsOpen = "DoorsOpen";
    const string doorsClosed = "DoorsClosed";
    const string chainHolesRight = "ChainHolesRight";
    const string chainHolesLeft = "ChainHolesLeft";
    const string chains = "Chain";

    /// <summary>
    /// Shared by every instance and filled once, by the first constructor call, from that
    /// instance's SpriteAtlas; later instances reuse it even if they were given a different atlas.
    /// </summary>
    static protected Dictionary<string,CachedSpriteData> _cachedSpriteData = null;
    static protected Dictionary<ShrineTypes,string> _shrineSpriteHeld = null;
    static protected Dictionary<ShrineTypes,Vector3> _shrineOffsets = null;

    /// <summary>
    /// Added to the tile position times 128 to get the base offset of every part. For example, tile
    /// (2,3) gives (0,360,0) + (256,-384,0) = (256,-24,0) before the divide by 1000.
    /// </summary>
    public static Vector3 MainTowerPosition = new Vector3(0,360,0);
    public static Vector3 MainTowerOffset = new Vector3(0,-150,0);
    /// <summary>
    /// Packs the corner layout: x is the sideways distance, y the depth of one row of small towers
    /// and z the depth of the other, so the four corners are (±250,-174) and (±250,-430).
    /// </summary>
    public static Vector3 TowerPositions = new Vector3(250,174,430);

    /// <summary>
    /// Added only to vertices 0 and 2 of a tower's shadow quad, which skews those two corners away
    /// from the tower.
    /// </summary>
    public static Vector3 MainTowerShadowOffset = new Vector3(610,-120,0);
    public static Vector3 SmallTowerShadowOffset = new Vector3(102,-76,0);

    /// <summary>
    /// Tints for flares and fire particles, chosen in RenderTowerParticles from the occupant's
    /// alliance relation to the player.
    /// </summary>
    public static Color32 AllianceColor = new Color32(146,41,255,255);
    public static Color32 OwnColor = new Color32(58,109,255,255);
    public static Color32 OtherAllianceColor = new Color32(229,112,49,255);

    public static Vector3 GateOffset = new Vector3(1.5f,-209.64f,0);

    /// <summary>
    /// Chain offsets are indexed by small-tower slot (0 to 3); the hole offsets apply to slots 0
    /// and 1 and the door offsets to slots 2 and 3.
    /// </summary>
    public static Vector3 Chain0Offset = new Vector3(-114.34f,-38.5f,-72.9f);
    public static Vector3 Chain1Offset = new Vector3(110.8f,-50.2f,-117.7f);
    public static Vector3 Chain2Offset = new Vector3(84.4f,80.4f,-51.65f);
    public static Vector3 Chain3Offset = new Vector3(-81.4f,81.2f,-132.91f);
    public static Vector3 ChainHoles0Offset = new Vector3(-22.03f,4.93f,0);
    public static Vector3 ChainHoles1Offset = new Vector3(22.1f,3.38f,0);
    public static Vector3 Door2Offset = new Vector3(-26,-87.84f,0);
    public static Vector3 Door3Offset = new Vector3(26,-87.84f,0);

    /// <summary>
    /// SigilOffsetR is added to the vertices at index 2 and up, and SigilOffsetB to vertices 0 and
    /// 2. This shifts two corners of a sigil quad and skews it into place on the tower.
    /// </summary>
    public static Vector3 SigilOffset = new Vector3(0,-52,-36);
    public static Vector3 SigilGateHouseOffset = new Vector3(11.3f,10.5f,0);
    public static Vector3 SigilOffsetR = new Vector3(36.5f,-37.4f,0);
    public static Vector3 SigilOffsetB = new Vector3(-0.4f,-19.5f,0);
    public static Vector3 FireParticleOffset = new Vector3(0,94f,0);
    public static Vector3 FlareOffset = new Vector3(0,84,31);
    public static Vector3 MainFireAOffset = new Vector3(11.7f,54.54f,1);
    public static Vector3 MainFireBOffset = new Vector3(-8.6f,54.8f,1);
    public static Vector3 MainFireCOffset = new Vector3(-0.6f,117.24f,1);
    /// <summary>
    /// x widens the particle quads of the three main-tower fires; y and z are the range passed to
    /// LinearMap for their pulsing flare scale.
    /// </summary>
    public static Vector3 MainFireSettings = new Vector3(0.15f,0.95f,1.23f);
    
    /// <summary>
    /// Occupant of the big tower; set by KingdomInfoRecievedCallback and used for the banner sigil
    /// and the sigil glow.
    /// </summary>
    public string UserID;
    KingdomInfo _kingdomInfo;
    /// <summary>
    /// Per-instance sigil sprites by user id. A null value marks an entry that rendering must skip
    /// until SetSigilCallBack refills it.
    /// </summary>
    Dictionary<string,CachedSpriteData> sigilSpriteData = new Dictionary<string, CachedSpriteData>();
    AlphaLerp _sigilAlphaLerp = new AlphaLerp();
    
    
    RealmTowerClick _realmTower;
    bool canAttackTower = false;

    /// <summary>
    /// Shared fire particle source; it must be assigned before any tile renders with the particle
    /// material, because RenderTowerParticles reads its Sprite and Particles without a null check.
    /// </summary>
    public static TileParticleSystem FireParticleSystem;

    public  DigitTowerTile (MapPoint tilePos,RealmTowerClick realmTower,Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas) : base(tilePos,fontMat,spriteAtlas,sigilAtlas)
    {
        _realmTower = realmTower;
        
        // The null check keeps the cache from being rebuilt, and it is required because
        // Dictionary.Add throws on a duplicate key.
        if (_cachedSpriteData == null)
        {
            _cachedSpriteData = new Dictionary<string, CachedSpriteData>();
            CreateCachedSpriteData(sigilGlow,SpriteAtlas);
            CreateCachedSpriteData(centerBigTower,SpriteAtlas);
            CreateCachedSpriteData(smallTowerLeft,SpriteAtlas);
            CreateCachedSpriteData(towerFlare,SpriteAtlas);
            CreateCachedSpriteData(gateLeft,SpriteAtlas);
            CreateCachedSpriteData(gateRight,SpriteAtlas);
            CreateCachedSpriteData(doorsOpen,SpriteAtlas);
            CreateCachedSpriteData(doorsClosed,SpriteAtlas);
            CreateCachedSpriteData(chainHolesRight,SpriteAtlas);
            CreateCachedSpriteData(chainHolesLeft,SpriteAtlas);
            CreateCachedSpriteData(chains,SpriteAtlas);
        }
    }

    /// <summary>
    /// Stores the kingdom info and user id for the big tower. When the info is null, or a different
    /// user arrives than the one already stored, the cached sigil entry for the incoming id is set
    /// to null and a warning is logged.
    /// </summary>
    public void KingdomInfoRecievedCallback(string userId, KingdomInfo kingdomInfo)
    {
        if (kingdomInfo == null || (!string.IsNullOrEmpty(UserID) && userId != UserID))
        {
            if (sigilSpriteData != null && !string.IsNullOrEmpty(userId))
            {
                if (sigilSpriteData.ContainsKey(userId)) sigilSpriteData[userId] = null;
            }
            Logger.LogUi(LogLevel.WARN,"KingdomInfoRecievedCallback userID changed"); 
        }
       // Both fields are overwritten in every case, including a null kingdomInfo, which makes the
       // flame colour fall back to OwnColor.
       _kingdomInfo = kingdomInfo;
       UserID = userId;
    }


    /// <summary>
    /// Left empty, so sigil sprite data stays cached in sigilSpriteData for the life of the
    /// instance.
    /// </summary>
    public override void ReleaseSigilSprite ()
    {
    }

    /// <summary>
    /// Reads the sprite's vertices and UVs from the atlas once and stores them under the sprite
    /// name.
    /// </summary>
    void CreateCachedSpriteData(string spriteName, UIAtlas atlas)
    {
        CachedSpriteData data = new CachedSpriteData();
        data.FillData(atlas.GetSprite(spriteName), atlas, false);
        _cachedSpriteData.Add (spriteName, data);
    }



    /// <summary>
    /// Emits the sprite-material tower geometry in buffer order: big tower shadow, then for each
    /// small tower its shadow, chains, body, doors or chain holes, with the main tower body
    /// inserted after slot 1, and finally the gate doors.
    /// </summary>
    void RenderWorld(ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex )
    {
        CachedSpriteData cachedSprite = _cachedSpriteData[centerBigTower];
        Vector3 baseOffset = MainTowerPosition + new Vector3(TilePosition.X,-TilePosition.Y,0)*128;
        //big tower
        if ((index + 4) < maxIndex)
        {
            // Shadow quad: vertices 0 and 2 are pushed by MainTowerShadowOffset and fully
            // transparent, while vertices 1 and 3 sit 20 units up at black with 0.4 alpha, so the
            // alpha ramps across the skewed quad.
            for (int i = 0; i < 4; ++i)
            {
                UvBuffer[index] = cachedSprite.uvs[i];
                Vector3 shadowOffset = new Vector3(0,20,0);
                colorBuffer[index] = new Color(0,0,0,0.4f); 
                          
                if (i==0 || i==2) 
                {
                    shadowOffset = MainTowerShadowOffset;
                    colorBuffer[index] = new Color(0,0,0,0); 
                }
                    vertBuffer[index] = (baseOffset + MainTowerOffset + cachedSprite.vertices[i] + shadowOffset )/1000; 
                
                index += 1;
            }
        }

        // Slot order is 0 (+x,-y), 1 (-x,-y), 2 (-x,-z), 3 (+x,-z); RenderTowerParticles and the
        // sigil pass swap the sign of x for slots 0 and 1.
        Vector3[] smallTowerOffset = new [] {
            new Vector3(TowerPositions.x,-TowerPositions.y),
            new Vector3(-TowerPositions.x,-TowerPositions.y),
            new Vector3(-TowerPositions.x,-TowerPositions.z),
            new Vector3(TowerPositions.x,-TowerPositions.z)
        };

        cachedSprite = _cachedSpriteData[smallTowerLeft];
        int towerIndex =0;
        foreach(Vector3 vec in smallTowerOffset)
        {
            //small tower
            if ((index + 4) < maxIndex)
            {
                for (int i = 0; i < 4; ++i)
                {
                    UvBuffer[index] = cachedSprite.uvs[i];
                    Vector3 shadowOffset = new Vector3(0,20,0);
                    colorBuffer[index] = new Color(0,0,0,0.4f); 
                          
                    if (i==0 || i==2) 
                    {
                        shadowOffset = SmallTowerShadowOffset;
                         colorBuffer[index] = new Color(0,0,0,0); 
                        
                    }
                    vertBuffer[index] = (baseOffset + vec + cachedSprite.vertices[i] + shadowOffset)/1000; 
                    index += 1;
                }
            }

            // Slots 2 and 3 draw their two chain segments before the tower body, while slots 0 and
            // 1 draw theirs after it. The second segment is offset by (±13.09,10.1) from the
            // first.
            if (towerIndex == 2)
            {
                RenderSpriteWorldSpace(baseOffset + vec + Chain2Offset,spriteColor,_cachedSpriteData[chains],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  
                RenderSpriteWorldSpace(baseOffset + vec + Chain2Offset + new Vector3(-13.09f,10.1f),spriteColor,_cachedSpriteData[chains],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  
            } 
            else if (towerIndex == 3)
            {
                RenderSpriteWorldSpace(baseOffset + vec + Chain3Offset,spriteColor,_cachedSpriteData[chains],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  
                RenderSpriteWorldSpace(baseOffset + vec + Chain3Offset + new Vector3(13.09f,10.1f),spriteColor,_cachedSpriteData[chains],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  
             }
            RenderSpriteWorldSpace(baseOffset + vec,spriteColor,cachedSprite,ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  
            if (towerIndex == 2)
            {
                RenderSpriteWorldSpace(baseOffset + vec + Door2Offset,spriteColor,_cachedSpriteData[gateLeft],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  
            } 
            else if (towerIndex == 3)
            {
                RenderSpriteWorldSpace(baseOffset + vec + Door3Offset,spriteColor,_cachedSpriteData[gateRight],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);    
            }
            if (towerIndex == 0)
            {
                RenderSpriteWorldSpace(baseOffset + vec + ChainHoles0Offset,spriteColor,_cachedSpriteData[chainHolesLeft],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  

                RenderSpriteWorldSpace(baseOffset + vec + Chain0Offset,spriteColor,_cachedSpriteData[chains],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  
                RenderSpriteWorldSpace(baseOffset + vec + Chain0Offset + new Vector3(-13.09f,10.1f),spriteColor,_cachedSpriteData[chains],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  
            }
            else if (towerIndex == 1)
            {
                RenderSpriteWorldSpace(baseOffset + vec + ChainHoles1Offset ,spriteColor,_cachedSpriteData[chainHolesRight],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  
                RenderSpriteWorldSpace(baseOffset + vec + Chain1Offset ,spriteColor,_cachedSpriteData[chains],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  
                RenderSpriteWorldSpace(baseOffset + vec + Chain1Offset + new Vector3(13.09f,10.1f),spriteColor,_cachedSpriteData[chains],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  
            }
            // The main tower body goes in after slot 1's parts and before slots 2 and 3, so its
            // quads sit between the two rows in the buffer.
            if (towerIndex==1)
                RenderSpriteWorldSpace(baseOffset + MainTowerOffset,spriteColor,_cachedSpriteData[centerBigTower],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  
            
            towerIndex ++;
        }

        //gate
        canAttackTower =_realmTower.CanAttackTower();
        // CanAttackTower is queried on every render, so the doors switch between open and closed
        // as soon as its answer changes.
        RenderSpriteWorldSpace(baseOffset + MainTowerOffset + GateOffset,spriteColor,_cachedSpriteData[canAttackTower ?doorsOpen:doorsClosed],ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);  
    }

    /// <summary>
    /// Draws seven fire sites, four small towers and then the main-tower fires C, A and B, each as
    /// a tinted flare quad plus a copy of every particle in FireParticleSystem.
    /// </summary>
    void RenderTowerParticles(Vector3 tileWorldPos, float zoomLevel, float zoomLevelNormalized, ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
    {
        CachedSpriteData cachedSprite = FireParticleSystem.Sprite;
        Vector3[] fireOffsets =new [] {
                new Vector3(-TowerPositions.x,-TowerPositions.y,1.8f),
                new Vector3(TowerPositions.x,-TowerPositions.y,1.8f),
                new Vector3(-TowerPositions.x,-TowerPositions.z,1.8f),
                new Vector3(TowerPositions.x,-TowerPositions.z,1.8f),
                MainFireCOffset,MainFireAOffset,MainFireBOffset         
        };

        // count indexes both fireOffsets and _realmTower.Tiles. Sites past Tiles.Count take their
        // owner from the big tower tile and this tile's _kingdomInfo.
        int count = -1;
        foreach(Vector3 offset in fireOffsets)
        {
            count++;
            string userID = string.Empty;
            KingdomInfo kingdom = null;
            if (count < _realmTower.Tiles.Count)
            {
                userID=(_realmTower.Tiles[count] as ConquerableTile).UserInfo.UserId;
                _realmTower.Occupiers.TryGetValue(_realmTower.Tiles[count].Point,out kingdom);
            }
            
            if (count >= _realmTower.Tiles.Count)
                {
                     kingdom = _kingdomInfo;
                      if (_realmTower._bigTowerTile != null)  
                      {
                          userID = (_realmTower._bigTowerTile as ConquerableTile).UserInfo.UserId;
                      }
                }
            // Unoccupied sites get no flare and no particles.
            if (string.IsNullOrEmpty(userID)) continue;
            // Colour rules: no kingdom or an empty alliance gives OwnColor; a member of the
            // player's alliance gives AllianceColor; a pending member gives OwnColor; anyone else,
            // or any case where ownAlliance is null, keeps OtherAllianceColor.
            Color kingdomColor = OtherAllianceColor; 

            if (kingdom == null || (kingdom != null && string.IsNullOrEmpty(kingdom.Alliance)))
            {
                kingdomColor = OwnColor;
            }
            else if (DigitKingdomTile.ownAlliance != null)
            {  
                if (DigitKingdomTile.ownAlliance.Members.Contains(userID))
                {
                    kingdomColor = AllianceColor;
                }
                else if (DigitKingdomTile.ownAlliance.PendingMembers.Contains(userID))
                {
                   kingdomColor = OwnColor;
                }
            }

            cachedSprite = _cachedSpriteData[towerFlare];
            //render of tower firebase
            float fireScale = (count>4?LinearMap(Mathf.PingPong(Time.time,0.5f),0,0.5f,MainFireSettings.y,MainFireSettings.z):offset.z);
            if ((index + 4) < maxIndex)
            {
                for (int i = 0; i < 4; ++i)
                {
                    UvBuffer[index] = cachedSprite.uvs[i];
                    // The flare bobs vertically by PingPong over 0.04 times FlareOffset.z (31), so
                    // by up to 1.24 units. Each site's phase is shifted by 0.01 s, which keeps the
                    // sites from moving in lockstep.
                    vertBuffer[index] = (tileWorldPos + offset + FlareOffset + new Vector3(0,Mathf.PingPong(Time.time + count*0.01f,0.04f)*FlareOffset.z,0) + cachedSprite.vertices[i] * fireScale)/1000; 
                    colorBuffer[index] = (Color) (new Color(1,1,1,0.7f)) * kingdomColor;
                    index += 1;
                }
            }
            cachedSprite = FireParticleSystem.Sprite;
            // The same particle set is replayed at every site. Each particle's position is scaled
            // by 500, and its quad is rotated by the particle rotation about z and scaled by size
            // times 10, or by 0.15 on x for the main-tower fires.
            for( int i =0;i<FireParticleSystem.ParticleCount;i++)
            {
                ParticleSystem.Particle particle = FireParticleSystem.Particles[i];
                Vector3 particlePos = particle.position * 500;
                Matrix4x4 tm = Matrix4x4.TRS(Vector3.zero,Quaternion.AngleAxis(particle.rotation,Vector3.forward),new Vector3(count>4?MainFireSettings.x:1,1,1)* particle.size * 10);
                
                if ((index + 4) < maxIndex)
                {
                    for (int b = 0; b < 4; ++b)
                    {
                        UvBuffer[index] = cachedSprite.uvs[b];
                        vertBuffer[index] = (tileWorldPos + offset + particlePos + FireParticleOffset + tm.MultiplyPoint(cachedSprite.vertices[b]))/1000; 
                        colorBuffer[index] = ((Color)particle.color) * kingdomColor;
                        index += 1;
                    }
                }
            }
        }
    }

       /// <summary>
       /// Negates x only; used to flip sigil offsets for the towers on the left side.
       /// </summary>
       Vector3 Mirror(Vector3 pos)
       {
            pos.Scale(new Vector3(-1,1,1));
            return pos;
       }

    /// <summary>
    /// Dispatches on the material being filled; the font material branch emits nothing for this
    /// tile.
    /// </summary>
    public override void GenerateMeshData(Material material, float zoomLevel, float zoomLevelNormalized, ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
    {
        Vector3 baseOffset = MainTowerPosition + new Vector3(TilePosition.X,-TilePosition.Y,0)*128;
        // Runs before any branch, so the blending state is updated once per material pass.
        UpdateBlending();
        if (material == ParticleAdditiveMaterial)
        {
            RenderTowerParticles(baseOffset,zoomLevel,zoomLevelNormalized,ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);           
        }
        else if (material == FontMaterial)
        {
        }
        else if (material == SpriteMaterial)
        {
            RenderWorld(ref vertBuffer,ref colorBuffer,ref UvBuffer,ref index,maxIndex);

            // The glow is drawn only once the big tower occupant's sigil has been stored in
            // sigilSpriteData, even though the glow itself uses the shared sigilGlow sprite.
            if (  !string.IsNullOrEmpty(UserID) && sigilSpriteData.ContainsKey(UserID) && sigilSpriteData[UserID] != null && (index + 4) < maxIndex)
            {
                Color c = SetColorAlpha(DigitBaseTile.white,alpha * _sigilAlphaLerp.Alpha);
                CachedSpriteData sprite = _cachedSpriteData[sigilGlow];
                for (int i = 0; i < 4; ++i)
                {
                    Vector3 vertex = sprite.vertices[i];
                    // The glow quad is scaled by DigitKingdomTile.SigilGlow and then skewed with
                    // the same corner offsets as the sigils. It is enlarged by 1.2 and lifted 20
                    // units.
                    vertex.Scale(DigitKingdomTile.SigilGlow);
                    if (i>=2) vertex += SigilOffsetR;
                    if (i==2 || i==0) vertex += SigilOffsetB;

                    vertBuffer[index] = (baseOffset + new Vector3(0,20,0) + vertex *1.2f + SigilOffset )/1000; 
                    UvBuffer[index] = sprite.uvs[i];
                    colorBuffer[index] = c; 
                    
                    index += 1;
                } 
            }
        }
        else if (material == SigilMaterial)
        {
            //gates
            if (zoomLevelNormalized > 0.2f)
            {
                // The z value 1.8 is carried over from the fire layout and has no effect here,
                // because the sigil vertices take their own depth.
                Vector3[] smallTowerOffset = new [] {
                    new Vector3(-TowerPositions.x,-TowerPositions.y,1.8f),
                    new Vector3(TowerPositions.x,-TowerPositions.y,1.8f),
                    new Vector3(-TowerPositions.x,-TowerPositions.z,1.8f),
                    new Vector3(TowerPositions.x,-TowerPositions.z,1.8f)
                };

                int towerIndex =-1;
                foreach(Vector3 vec in smallTowerOffset)
                {
                    towerIndex++;
                    //small tower
                    string userID =null;
                    if (_realmTower != null && _realmTower.Tiles.Count > towerIndex)
                    {
                        userID=(_realmTower.Tiles[towerIndex] as ConquerableTile).UserInfo.UserId;
                        // A sigil is requested for each occupied small tower on every pass of this
                        // material. It is drawn only after SetSigilCallBack has stored a non-null
                        // entry for that user.
                        ClientSingleton.Instance.SigilManager.RequestSigil (userID,SetSigilCallBack);
                    }
                    if ( !string.IsNullOrEmpty(userID) && sigilSpriteData.ContainsKey(userID) && sigilSpriteData[userID] != null && (index + 4) < maxIndex)
                    {
                        CachedSpriteData sprite = sigilSpriteData[userID];
                        // Slots 1 and 3 use the offsets as given. Slots 0 and 2 mirror them and
                        // apply SigilOffsetR to vertices 0 and 1 instead of 2 and 3, so their
                        // sigil skews the other way.
                        if ( towerIndex==1	|| towerIndex ==3)
                        {
                            for (int i = 0; i < 4; ++i)
                            {
                                Vector3 vertex = sprite.vertices[i];
                                // Narrows the sigil to 0.8333 of its width before halving its size
                                // for the gatehouse.
                                vertex.Scale(new Vector3(0.8333f,1,1));
                                if (i>=2) vertex += SigilOffsetR;
                                if (i==2 || i==0) vertex += SigilOffsetB;

                                vertBuffer[index] = (baseOffset + vec + vertex *0.5f + SigilGateHouseOffset )/1000; 
                                UvBuffer[index] = sprite.uvs[i];
                                colorBuffer[index] = Color.white; 
                                
                                index += 1;
                            }
                        } else
                        {
                            for (int i = 0; i < 4; ++i)
                            {
                                Vector3 vertex = sprite.vertices[i];
                                vertex.Scale(new Vector3(0.8333f,1,1));
                                if (i<2) vertex += Mirror(SigilOffsetR);
                                if (i==2 || i==0) vertex += Mirror(SigilOffsetB);

                                vertBuffer[index] = (baseOffset + vec + vertex *0.5f + Mirror(SigilGateHouseOffset))/1000; 
                                UvBuffer[index] = sprite.uvs[i];
                                colorBuffer[index] = Color.white; 
                                
                                index += 1;
                            }
                        }
                    }
                }
            }
            //banner
            if (!string.IsNullOrEmpty(UserID))
            {
                // The banner sigil for UserID is requested on every pass, and it is drawn larger
                // (scale 1.5) at SigilOffset with the lerped alpha.
                ClientSingleton.Instance.SigilManager.RequestSigil (UserID,SetSigilCallBack);

                //render sigil 
                 if (  !string.IsNullOrEmpty(UserID) && sigilSpriteData.ContainsKey(UserID) && sigilSpriteData[UserID] != null && (index + 4) < maxIndex)
                {
                    Color c =_sigilAlphaLerp.CalculateColor(DigitBaseTile.white,alpha);
                    CachedSpriteData sprite = sigilSpriteData[UserID];
                    for (int i = 0; i < 4; ++i)
                    {
                        Vector3 vertex = sprite.vertices[i];
                        vertex.Scale(new Vector3(0.8333f,1,1));
                        vertBuffer[index] = (baseOffset + vertex *1.5f + SigilOffset )/1000; 
                        UvBuffer[index] = sprite.uvs[i];
                        colorBuffer[index] = c; 
                        
                        index += 1;
                    } 
                }
            }
        }
    }

    /// <summary>
    /// Stores a sigil sprite delivered by SigilManager. An empty id or a null sprite is ignored. A
    /// missing or nulled entry is recreated, and then the entry is filled from SigilAtlas, which
    /// also replaces data already held for that user.
    /// </summary>
    void SetSigilCallBack (string userId, UIAtlas.Sprite sigilSprite)
    {
        if (string.IsNullOrEmpty(userId) || sigilSprite == null) return;

        if (!sigilSpriteData.ContainsKey(userId))
        {
            sigilSpriteData.Add(userId,new CachedSpriteData());
        } else if (sigilSpriteData[userId] == null)
        {
            sigilSpriteData[userId] = new CachedSpriteData();
        }
        sigilSpriteData[userId].FillData(sigilSprite,SigilAtlas,false);
    }

}
