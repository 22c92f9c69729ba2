/*
 * Shows a selected troop's name, stats and bust picture, and opens a troop info popup on request.
 * Awake loads the commander troop image atlas, instantiates the name and stats widgets, and points
 * the picture texture at the atlas material. SetData then fills the widgets and crops the texture
 * to the unit's sprite. The spec stored by SetData is what OnInfoClick passes to the popup.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;

public class TroopInfoColumn : MonoBehaviour
{
    [SerializeField]
    private PrefabInstantiator _infoHolder;
    [SerializeField]
    private PrefabInstantiator _statsHolder;
    [SerializeField]
    private UITexture _troopTexture;
    [SerializeField]
    private UIForwardEvents _imageTouchForwarder;

    private NameInfoWidget _nameInfoWidget;
    private StatsInfo _statsInfo;

    private UIAtlas _troopsAtlas;
    private AssetBundleManager _assetManager;
    private IUIStateManager _stateManager;
    private UnitSpec _spec;

    #region Unity Events
    private void OnBundleChange(Object obj)
    {
        // Setting replacement makes widgets that reference the original atlas draw from the newly
        // loaded one.
        _troopsAtlas.replacement = (_assetManager.LoadAsset("ngui_atlases/commander_troop_image_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
    }

    private void Awake()
    {
        _assetManager = ClientSingleton.Instance.AssetBundleManager;
        _stateManager = ClientSingleton.Instance.UIStateManager;

        _troopsAtlas = (_assetManager.LoadAsset("ngui_atlases/commander_troop_image_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
        _assetManager.SubscribeToBundleChange("ngui_atlases");

        _nameInfoWidget = _infoHolder.InstantiatePrefab<NameInfoWidget>();
        _nameInfoWidget.InfoButtonListener.onClick -= OnInfoClick;
        _nameInfoWidget.InfoButtonListener.onClick += OnInfoClick;
        // Taps on the troop picture are forwarded to the info button, so they open the same popup.
        _imageTouchForwarder.target = _nameInfoWidget.InfoButtonListener.gameObject;
        _statsInfo = _statsHolder.InstantiatePrefab<StatsInfo>();
        _statsInfo.ShowSize = false;

        _troopTexture.mainTexture = _troopsAtlas.spriteMaterial.mainTexture;
        // The alpha channel comes from a separate _AlphaTex texture on the atlas material.
        _troopTexture.alphaTexture = _troopsAtlas.spriteMaterial.GetTexture("_AlphaTex");

        // reapply material, ui texture does not update when material settings change
        _troopTexture.enabled = false;
        _troopTexture.enabled = true;
    }

    private void OnInfoClick(GameObject go)
    {
        ControllerData controllerData = new ControllerData();
        controllerData.TypeOfUI = UITypes.POPUP;
        controllerData.Animated = true;
        // _spec is null until SetData has run with a non-zero unit id, so a tap before that passes
        // null to the popup.
        GameObject popup = this._stateManager.InstantiateUI("PopupWindow", controllerData, "TroopInfoPopup", this._spec, true);
        this._stateManager.ShowUI(popup);
    }
    #endregion

    #region Methods
    public void SetData(int unitId, AttackStats stats, UnitSpec spec)
    {
        // Unit id 0 leaves the widgets, the stored spec and the picture as they were.
        if (unitId != 0)
        {
            this._spec = spec;
            this._nameInfoWidget.Init(L10NUtils.Localize("unit_TRINITY_UNIT_short_" + unitId), spec.EnumType);
            
            this._statsInfo.SetAllTroops(stats);

            string key = "troop_bust_" + unitId;

            UIAtlas.Sprite sprite = _troopsAtlas.GetSprite(key);
            if (sprite != null)
            {
                // The picture moves to the new unit only when its sprite exists, e.g.
                // troop_bust_12 for unit 12; otherwise the previous crop stays.
                _troopTexture.uvRect = sprite.outer;
            }
        }
    }
    #endregion
}
