/*
 * Fills a grid with one sprite per entry in colors: the prototype takes the first colour, a clone
 * is made for each further one, and the UIGrid is repositioned once. FindIndexByColor maps a
 * colour back to its list index.
 */
using System.Collections.Generic;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using UnityEngine;

[AddComponentMenu("Digit/NGUI/Grid/Color Fill")]
[RequireComponent(typeof(UIGrid))]
public class UIColorGrid : MonoBehaviour {
    public GameObject PrototypeUISprite;
    public List<Color32> colors = new List<Color32>();
    private bool _isPopulated;
    
    private void Awake() {
        if (PrototypeUISprite == null) {
            Logger.LogUi(LogLevel.ERROR, "UIColorGrid: prototype GO with UISprite component not available: " + name);
        }
        PopulateGrid();
    }

    public void PopulateGrid() {
        if (_isPopulated) {
            return;
        }
        
        UISprite prototypeSprite = PrototypeUISprite.GetComponent<UISprite>();
        
        if (prototypeSprite == null) {
            Logger.LogUi(LogLevel.ERROR, "UIColorGrid: prototype GO has not UISprite component: " + name);
            return;
        }
        
        // colors needs at least one entry, since the prototype takes colors[0]. E.g. three colours
        // give the prototype plus two clones.
        prototypeSprite.color = colors[0];
       
        for (int i = 1; i < colors.Count; i++) {
            CreateColorElement(i);
        }

        GetComponent<UIGrid>().Reposition(false);
        _isPopulated = true;
    }

    private void CreateColorElement(int index) {
        GameObject item = (GameObject)Instantiate(PrototypeUISprite);
        UISprite uiSprite = item.GetComponent<UISprite>();
        uiSprite.color = colors[index];
        // Instantiate names the copy with a (Clone) suffix, so index 2 of a prototype named Swatch
        // becomes Swatch(Clone)2.
        item.name = item.name + index.ToString();
        item.transform.parent = transform;
        item.transform.position = PrototypeUISprite.transform.position;
        item.transform.localScale = PrototypeUISprite.transform.localScale;
        item.transform.localRotation = PrototypeUISprite.transform.localRotation;
    }
    
   
    public int FindIndexByColor(Color col) {
        for (int i = 0 ; i < colors.Count; i++) {
            // Each channel is scaled from 0–1 to 0–255 and rounded before the exact compare, e.g.
            // r 0.2 gives 51. The first matching entry wins, and -1 means no match.
            if( Mathf.RoundToInt(col.r * 255) == colors[i].r && 
                Mathf.RoundToInt(col.g * 255) == colors[i].g && 
                Mathf.RoundToInt(col.b * 255) == colors[i].b && 
                Mathf.RoundToInt(col.a * 255) == colors[i].a) {
                return i;
            } 
        }
        return -1;  
    }
}
