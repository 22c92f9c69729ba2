/*
 * Fills one panel describing a district's defence: a tint from the district's resource type, the
 * defending commander's name, level, thumbnail, attack and health, and the wall level. Awake loads
 * the commander atlas that SetCommanderSprite draws from. SetDistrict tints the panel, and SetData
 * writes the figures from a DistrictDefenseData. Reveal switches visibility with an animation
 * clip, and HideImmediate switches both holders off directly.
 */
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class DistrictDefenseInfo : MonoBehaviour
{
    [SerializeField]
    private GameObject _foregroundHolder;
    
    [SerializeField]
    private GameObject _backgroundHolder;
    
    [SerializeField]
    private UISprite _mainBackground;

    [SerializeField]
    private UISprite _arrow;
    
    [SerializeField]
    private UILabel _commanderName;
    
    [SerializeField]
    private UILabel _attack;
    
    [SerializeField]
    private UILabel _defense;
    
    [SerializeField]
    private GameObject _levelHolder;
    
    [SerializeField]
    private UILabel _levelLabel;
    
    [SerializeField]
    private UISprite _commanderImage;
    
    [SerializeField]
    private UILabel _wallsLevel;
    
    [SerializeField]
    private UISprite _wallsIcon;
    
    [SerializeField]
    private Animation _animation;

    private Belvevik.Kotr.Model.ResourceTypes _resourceType;

    private UIAtlas _commanderAtlas;
    
    public bool IsOpen = false;

    /// <summary>
    /// Input for SetData. A null Commander switches SetData to the no-commander layout, where
    /// WallHealth alone is shown as health.
    /// </summary>
    public class DistrictDefenseData
    {
        public Belvevik.Kotr.Model.CommanderData Commander;
        public int WallLevel;
        public int WallHealth;
    }

    private void Awake()
    {
        // The asset is loaded as a GameObject and its UIAtlas component is taken. The image gets
        // this atlas here, before SetCommanderSprite names sprites in it.
        _commanderAtlas = (Belvevik.Kotr.Services.ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_troop_image_atlas", typeof(UIAtlas))
                           as GameObject).GetComponent<UIAtlas>();
        _commanderImage.atlas = _commanderAtlas;
    }

    /// <summary>
    /// Overridable so a subclass can play other clips; Reveal picks between the two names by its
    /// argument.
    /// </summary>
    protected virtual string RevealAnimationName
    {
        get { return "DefenseDistrictRevealAnimation"; }
    }

    protected virtual string HideAnimationName
    {
        get { return "DistrictDefenseHideAnimation"; }
    }

    public void Reveal(bool forward)
    {
        if (_animation != null)
        {
          // The clip plays on every call, without checking IsOpen; with no Animation assigned,
          // nothing happens.
          _animation.Play(forward ? RevealAnimationName : HideAnimationName);
        }
    }


    public void SetDistrict(Belvevik.Kotr.Model.ResourceTypes type)
    {
        _resourceType = type;

        var color = Belvevik.Shared.Utility.Utilities.GetResourceColor(_resourceType);

        // One resource colour tints the background, the arrow and the walls icon alike.
        _mainBackground.color = _arrow.color = _wallsIcon.color = color;
    }

    public void SetData(DistrictDefenseData districtData)
    {
        if(districtData.Commander != null)
        {
            
            var commander = districtData.Commander;
            
            _commanderName.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_name_CMD_"+commander.Id).ToUpperDigit();
            _levelHolder.SetActive(true);
            _levelLabel.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(commander.Level.Id);
            
            SetCommanderSprite("hud_commander_thumb_"+commander.Id);
            
            _attack.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("def_attack"), Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(commander.CommanderStats.TotalAttack));
            // Health adds wall health to the commander's armour: TotalArmour 500 with WallHealth
            // 200 shows 700.
            _defense.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("def_health"), Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(commander.CommanderStats.TotalArmour+districtData.WallHealth));
        }
        else
        {
            _levelHolder.SetActive(false);
            _commanderName.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("no_commander");
            
            SetCommanderSprite("commander_blank");
            
            // Without a commander, attack is formatted as a plain 0 and health is the wall health
            // alone.
            _attack.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("def_attack"), 0);
            _defense.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("def_health"), Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(districtData.WallHealth));
        }
        
        // The walls icon and level are set in both branches, so they show whether or not there is
        // a commander.
        _wallsIcon.gameObject.SetActive(true);
        _wallsLevel.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(districtData.WallLevel);
    }
    
    /// <summary>
    /// Hides both holders at once, without playing the hide clip.
    /// </summary>
    public void HideImmediate(){
        _foregroundHolder.SetActive(false);
        _backgroundHolder.SetActive(false);
    }
    
    /// <summary>
    /// Swaps the sprite, then turns it into an inverted, vertically filled sprite at 0.93 fill, so
    /// about 7% of its height is not drawn.
    /// </summary>
    private void SetCommanderSprite(string spriteName)
    {
        Belvevik.Shared.Utility.Utilities.ChangeSprite(_commanderImage, spriteName);
        
        _commanderImage.type = UISprite.Type.Filled;
        _commanderImage.fillDirection = UISprite.FillDirection.Vertical;
        _commanderImage.invert = true;
        _commanderImage.fillAmount = 0.93f;
    }
}
