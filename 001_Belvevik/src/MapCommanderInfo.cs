/*
 * Fills a map widget with one commander's portrait, name, level, army size and a count for each
 * unit type. Awake loads the commander portrait atlas through the asset bundle manager and creates
 * one ArmyBreakdownWidget per holder, so it must run before SetData. SetData cuts the portrait out
 * of the atlas, shows the recall button only when the commander is neither returning nor recalled,
 * and passes counts to the four breakdown widgets.
 */
using UnityEngine;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;

/// <summary>
/// Displays commander information on map view
/// </summary>
public class MapCommanderInfo : MonoBehaviour
{
    [SerializeField]
    private UITexture _commanderImage;
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private UILabel _level;
    [SerializeField]
    private UILabel _armySize;
    [SerializeField]
    private UIEventListener _recallButton;

    [SerializeField]
    private PrefabInstantiator _infantryHolder;
    [SerializeField]
    private PrefabInstantiator _rangedHolder;
    [SerializeField]
    private PrefabInstantiator _calvaryHolder;
    [SerializeField]
    private PrefabInstantiator _monsterHolder;

    private UIAtlas _commanderAtlas;
    private AssetBundleManager _assetManager;
    private ArmyBreakdownWidget _infantry;
    private ArmyBreakdownWidget _ranged;
    private ArmyBreakdownWidget _calvary;
    private ArmyBreakdownWidget _monster;

    void Awake()
    {
        _assetManager = ClientSingleton.Instance.AssetBundleManager;

        // The asset is loaded as a GameObject, and the UIAtlas component is taken from it.
        _commanderAtlas = (_assetManager.LoadAsset("ngui_atlases/commander_troop_image_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();

        _infantry = _infantryHolder.InstantiatePrefab<ArmyBreakdownWidget>();
        _infantry.Init(UnitSpec.UnitType.INFANTRY);

        _ranged = _rangedHolder.InstantiatePrefab<ArmyBreakdownWidget>();
        _ranged.Init(UnitSpec.UnitType.RANGED);

        _calvary = _calvaryHolder.InstantiatePrefab<ArmyBreakdownWidget>();
        _calvary.Init(UnitSpec.UnitType.CAVALRY);

        _monster = _monsterHolder.InstantiatePrefab<ArmyBreakdownWidget>();
        _monster.Init(UnitSpec.UnitType.MONSTER);
    }

    /// <summary>
    /// Returns listener for recall button
    /// </summary>
    public UIEventListener GetRecallClickListener()
    {
        return _recallButton;
    }
    
    /// <summary>
    /// Sets data by passing in a CommanderInfo object
    /// </summary>
    public void SetData(Belvevik.Kotr.Model.CommanderInfo commanderInfo)
    {
        _commanderImage.mainTexture = _commanderAtlas.spriteMaterial.mainTexture;
        // The texture shows the whole atlas; the sprite's outer rect below then selects the
        // portrait.
        _commanderImage.alphaTexture = _commanderAtlas.spriteMaterial.GetTexture("_AlphaTex");

        // The sprite name is built from the commander id. A missing sprite leaves the previous
        // uvRect and size in place.
        string commanderIcon = string.Format("hud_commander_thumb_{0}", commanderInfo.CommanderId);
        UIAtlas.Sprite sprite = _commanderAtlas.GetSprite(commanderIcon);

        if (sprite != null)
        {
            _commanderImage.uvRect = sprite.outer;

            // Pixel size is the sprite's normalised rect times the atlas texture size times
            // HDmodifer, rounded up. For example, 0.25 of a 1024 texture at modifier 1 gives 256.
            _commanderImage.width = Mathf.CeilToInt(sprite.outer.width * _commanderAtlas.texture.width * sprite.HDmodifer);
            _commanderImage.height = Mathf.CeilToInt(sprite.outer.height * _commanderAtlas.texture.height * sprite.HDmodifer);
        }

        // _recallButton and _level are null-checked, so a prefab can leave them out.
        if (_recallButton != null)
        {
            _recallButton.gameObject.SetActive(!commanderInfo.IsReturning && !commanderInfo.WasRecalled);
        }

        _name.text = L10NUtils.Localize(string.Format("commander_name_CMD_{0}", commanderInfo.CommanderId));
        _armySize.text = string.Format(L10NUtils.Localize("army_marker_size"), L10NUtils.LocalizeNumber(commanderInfo.Breakdown.ArmySize));

        if (_level != null)
        {
            _level.text = L10NUtils.LocalizeNumber(commanderInfo.Level);
        }

        // MonsterHunter units are counted with infantry. The other types map one to one.
        _infantry.SetData(commanderInfo.Breakdown.Infantry + commanderInfo.Breakdown.MonsterHunter);
        _ranged.SetData(commanderInfo.Breakdown.Ranged);
        _calvary.SetData(commanderInfo.Breakdown.Cavalry);
        _monster.SetData(commanderInfo.Breakdown.Monster);
    }
}
