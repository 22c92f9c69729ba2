/*
 * Scene object for one path marker on the world map. When PathMarkerData is assigned, it chooses
 * whose sigil to show and whether the loot icon is visible. Every frame it scales its box collider
 * with the camera zoom, and IsInCurrentGrid turns that collider on or off. Awake caches the
 * collider and camera, so the setter and Update rely on it having run.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using System;
using UnityEngine;
public class UIPathMarker: MonoBehaviour  {

    [SerializeField] private UISprite               _crest;
    [SerializeField] private UISprite               _loot;
    [SerializeField] private SigilSpriteController  _sigilController;

    public PathMarkerData                           _pathMarkerData;

    private BoxCollider              _boxCollider;
    private bool                     _isInGrid;
    private PanZoom                  _panZoom;

    /// <summary>
    /// Setting this also enables or disables the collider, so markers outside the current grid
    /// cannot be hit.
    /// </summary>
    public bool IsInCurrentGrid
    {
        get
        {
            return _isInGrid;
        }
        set
        {
            _isInGrid = value;

            _boxCollider.enabled = _isInGrid;
        }
    }

    private void Awake()
    {
        _boxCollider = GetComponent<BoxCollider>();
        _panZoom = (PanZoom)ClientSingleton.Instance.UIStateManager.SceneComponents["CameraController"];
    }

    public PathMarkerData PathMarkerData
    {
        get
        {
            return _pathMarkerData;
        }
        set
        {
			_pathMarkerData = value;
			
            // Our own kingdom is the default sigil owner; incoming and public markers switch it to
            // the attacker.
            string kingdomName = _pathMarkerData.OurKingdomName;
			string kingdomId = _pathMarkerData.OurKingdomId;
			
			
			switch(_pathMarkerData.Type)
			{
            case PathMarkerData.PathMarkerType.DetectedIncoming:
                kingdomName = _pathMarkerData.Battle.GetAttackerName();
                kingdomId = _pathMarkerData.Battle.GetAttackerUserId();
                break;
            case PathMarkerData.PathMarkerType.UnDetectedIncoming:
                kingdomName = _pathMarkerData.Battle.GetAttackerName();
                kingdomId = _pathMarkerData.Battle.GetAttackerUserId();
                break;
			// A public path only provides the attacker's identifier, so that value serves as both
			// name and id.
			case PathMarkerData.PathMarkerType.Public:
                kingdomName = _pathMarkerData.PublicPath.GetAttacker();
                kingdomId = _pathMarkerData.PublicPath.GetAttacker();
                break;
			case PathMarkerData.PathMarkerType.ReturningFromBattle:
                // Loot shows after a battle if the commander collected resources or the report has
                // spoils; a no-battle return checks collected resources only.
                _loot.gameObject.SetActive(_pathMarkerData.CommanderData.ResourcesCollected > 0 || _pathMarkerData.BattleReport.Spoils.HasSomeSpoils());
                break;
            case PathMarkerData.PathMarkerType.ReturningFromNoBattle:
                _loot.gameObject.SetActive((_pathMarkerData.CommanderData.ResourcesCollected > 0));
                break;

            }
            _sigilController.SetupSigilOwner(kingdomId, kingdomName, true);
        }
    }

    private void Update()
    {
        // The collider is interpolated between a small box at zoom 0 and a large one at zoom 1.
        // For example, 0.5 gives centre (-14.5, 32.5, -60) and size (62.5, 74, 1).
        float zoomPercent = _panZoom.GetZoomAsPercentOfMinMax();

        Vector3 maxCenter = new Vector3(-13.0f, 40.0f, -60);
        Vector3 maxSize = new Vector3(85.0f, 98.0f, 1.0f);

        Vector3 minCenter = new Vector3(-16.0f, 25.0f, -60);
        Vector3 minSize = new Vector3(40.0f, 50.0f, 1.0f);

        _boxCollider.center = Vector3.Lerp(minCenter, maxCenter, zoomPercent);
        _boxCollider.size = Vector3.Lerp(minSize, maxSize, zoomPercent);
    }

    /// <summary>
    /// Size of the crest sprite's outer UV rectangle, as width and height.
    /// </summary>
    public Vector2 GetCrestDimensions()
    {
        return new Vector2(_crest.outerUV.width, _crest.outerUV.height);
    }
}
