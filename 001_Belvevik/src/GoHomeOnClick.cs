/*
 * Pans the world map home when this object is clicked, finding the map manager through the
 * "MapManager" tag.
 */
using UnityEngine;

public class GoHomeOnClick : MonoBehaviour
{
    
    private WorldMapManager _worldManager = null;
    
    protected void Awake()
    {
        // Removing the handler before adding it keeps a single GoHome subscription if Awake's
        // registration runs again on the same listener.
        UIEventListener.Get(gameObject).onClick -= GoHome;
        UIEventListener.Get(gameObject).onClick += GoHome;
    }

    void Start()
    {
        GameObject mapManGo = GameObject.FindGameObjectWithTag("MapManager");
        if(mapManGo != null)
        {
            _worldManager = mapManGo.GetComponent<WorldMapManager>();
        }
        else
        {
            _worldManager = null;
        }
    }
    
    private void GoHome(GameObject button)
    {
        // Looked up again on every click so that a map manager created after Start is still found.
        // If the lookup finds nothing, the reference from Start is used.
        GameObject mapManGo = GameObject.FindGameObjectWithTag("MapManager");
        if(mapManGo != null)
        {
            _worldManager = mapManGo.GetComponent<WorldMapManager>();
        }
        if(_worldManager != null)
        {
            _worldManager.PanHome();
        }
    }
        
}
