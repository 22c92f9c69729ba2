/*
 * Fills a grid with one sprite per atlas entry whose name starts with FilterPrefix, cloning a
 * prototype sprite for each, then repositions the UIGrid. PopulateGrid runs from Awake and guards
 * against repeats. The lookup methods then map between child index and sprite name.
 */
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using UnityEngine;

[AddComponentMenu("Digit/NGUI/Grid/Atlas Sprites Fill")]
[RequireComponent(typeof(UIGrid))]
public class UIAtlasSpritesGrid : MonoBehaviour {
    public GameObject PrototypeUISprite;
    public UIAtlas Atlas;
    public UIPanel SpritesParentPanel;
    public bool OverwritePrototype;
    
    public string FilterPrefix = "i_";
    
    private bool _isPopulated;
    
    private void Awake() {
        if (PrototypeUISprite == null) {
            // This is only logged; PopulateGrid still runs afterwards.
            Logger.LogUi(LogLevel.ERROR, "UIAtlasSpritesGrid: prototype GO with UISprite component not available: " + name);
        }
        PopulateGrid();
    }

    public void PopulateGrid() {
        // Later calls do nothing, so the grid never gains duplicate children.
        if (_isPopulated) {
            return;
        }
        
        UISprite prototypeSprite = PrototypeUISprite.GetComponent<UISprite>();
        
        if (prototypeSprite == null) {
            Logger.LogUi(LogLevel.ERROR, "UIAtlasSpritesGrid: prototype GO has not UISprite component: " + name);
            return;
        }
        
        var filteredList = Atlas.spriteList.FindAll(FindSprites);
        int i = 0;
        
        if (OverwritePrototype) {
            // With OverwritePrototype, the first match reuses the prototype itself and cloning
            // starts at the second. In that case at least one sprite must match.
            OverwritePrototypeSprite(0, filteredList[0]);
            i = 1;   
        }
       
        for ( ; i < filteredList.Count; i++ ) {
            CreateElement(i, filteredList[i]);
        }

        GetComponent<UIGrid>().Reposition(false);
        _isPopulated = true;
    }

    private bool FindSprites(UIAtlas.Sprite sprite)
	{
		// Prefix match on the sprite name; an empty FilterPrefix matches every sprite.
		if (sprite.name.StartsWith(FilterPrefix))
			return true;
		
		return false;
	}

	private void CreateElement(int index, UIAtlas.Sprite atlasSprite)
	{
		GameObject item = (GameObject)Instantiate(PrototypeUISprite);
		UISprite uiSprite = item.GetComponent<UISprite>();
		uiSprite.panel = PrototypeUISprite.GetComponent<UISprite>().panel;
		uiSprite.atlas = this.Atlas;
		uiSprite.spriteName = (string)atlasSprite.name;
 
        // The parent is then replaced by this grid, so each clone ends up as a child here.
        // Position is copied in world space, scale and rotation locally.
        item.transform.parent = PrototypeUISprite.transform.parent;
        // E.g. a prototype named Icon and a sprite named i_gold give Icon_i_gold.
        item.name = PrototypeUISprite.name + "_" + atlasSprite.name;
        item.transform.parent = transform;
        item.transform.position = PrototypeUISprite.transform.position;
        item.transform.localScale = PrototypeUISprite.transform.localScale;
        item.transform.localRotation = PrototypeUISprite.transform.localRotation;
		
	}
    
    private void OverwritePrototypeSprite(int index, UIAtlas.Sprite atlasSprite)
    {
		GameObject item = PrototypeUISprite;
		UISprite uiSprite = item.GetComponent<UISprite>();
		uiSprite.spriteName = (string)atlasSprite.name;
        item.name = PrototypeUISprite.name + "_" + atlasSprite.name;
        item.transform.parent = transform;
        item.transform.position = PrototypeUISprite.transform.position;
        item.transform.localScale = PrototypeUISprite.transform.localScale;
        item.transform.localRotation = PrototypeUISprite.transform.localRotation;
    }

	public string GetAtlasSpriteNameByIndex(int index)
	{
		// Indexes this transform's children in sibling order, which includes the prototype if it
		// sits under this grid.
		return ((UISprite)transform.GetChild(index).GetComponent<UISprite>()).spriteName;		
	}

	public int GetAtlasSpriteIndexByName(string name)
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			if( ((UISprite)transform.GetChild(i).GetComponent<UISprite>()).spriteName == name)
				return i;
		}
		// Returns the first child whose sprite name matches, or -1 when none does.
		return -1;		
	}
}
