/*
 * Fills one district panel of a scout report: a tint and resource icon from the district's
 * resource type, the defending commander with army size and a percentage per troop kind, the wall
 * level, and the resource amount. Awake loads the commander atlas used by SetCommanderSprite.
 * SetDistrict must come before SetData, because SetResources picks the amount by the stored
 * resource type. Reveal plays a clip only when the requested direction differs from IsOpen.
 * SetResources is overridable so the keep panel can add labels.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

public class DistrictScoutInfo : MonoBehaviour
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
    private UILabel _armySize;

    [SerializeField]
    private GameObject _levelHolder;
    
    [SerializeField]
    private UILabel _levelLabel;
    
    [SerializeField]
    private UISprite _commanderImage;

    [SerializeField]
    private GameObject _infantryIcon;
    
    [SerializeField]
    private UILabel _infantryPercentage;

    [SerializeField]
    private GameObject _rangedIcon;
    
    [SerializeField]
    private UILabel _rangedPercentage;

    [SerializeField]
    private GameObject _cavalryIcon;
    
    [SerializeField]
    private UILabel _cavalryPercentage;

    [SerializeField]
    private GameObject _monsterIcon;
    
    [SerializeField]
    private UILabel _monsterPercentage;

    [SerializeField]
    private UILabel _wallsLevel;
    
    [SerializeField]
    private UISprite _wallsIcon;

    [SerializeField]
    private UILabel _resourceCount;

    [SerializeField]
    private UISprite _resourceIcon;
    
    [SerializeField]
    private Animation _animation;

    /// <summary>
    /// Set by SetDistrict and read by SetResources. Until SetDistrict runs, it holds the enum's
    /// default value.
    /// </summary>
    private Belvevik.Kotr.Model.ResourceTypes _resourceType;

    private UIAtlas _commanderAtlas;
    
    /// <summary>
    /// Read by Reveal to skip a clip that matches the current state. Reveal does not change it, so
    /// whatever opens or closes the panel must keep it current.
    /// </summary>
    public bool IsOpen = false;

    private void Awake()
    {
        // Loads the commander atlas as a GameObject asset and assigns it to the image, so that
        // later sprite names resolve in it.
        _commanderAtlas = (Belvevik.Kotr.Services.ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_troop_image_atlas", typeof(UIAtlas))
                           as GameObject).GetComponent<UIAtlas>();
        _commanderImage.atlas = _commanderAtlas;
    }

    protected virtual string RevealAnimationName
    {
        get { return "OuterDistrictRevealAnimation"; }
    }

    protected virtual string HideAnimationName
    {
        get { return "DistrictScoutHideAnimation"; }
    }

    public void Reveal(bool forward)
    {
        if (_animation != null)
        {
            // Reveal plays only while closed and hide plays only while open. For example, forward
            // true with IsOpen already true does nothing.
            if((forward && !IsOpen) || (!forward && IsOpen))
            {
                _animation.Play(forward ? RevealAnimationName : HideAnimationName);
            }
        }
    }


    public void SetDistrict(Belvevik.Kotr.Model.ResourceTypes type)
    {
        _resourceType = type;

        var color = Belvevik.Shared.Utility.Utilities.GetResourceColor(_resourceType);

        // The icon name is the lower-cased enum name after icon_18px_, so FOOD gives
        // icon_18px_food.
        Belvevik.Shared.Utility.Utilities.ChangeSprite(_resourceIcon,"icon_18px_"+_resourceType.ToString().ToLower());

        _mainBackground.color = _arrow.color = _wallsIcon.color = color;
    }

    public void SetData(Belvevik.Kotr.Model.Scouting.ScoutedDistrict districtData)
    {
        if(districtData.Commander != null)
        {

            var commander = districtData.Commander;

            _commanderName.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_name_CMD_"+commander.Id).ToUpperDigit();
            _armySize.gameObject.SetActive(true);
            // The army size goes into the localized scouting_army_size format. This label is
            // hidden again in the no-commander branch.
            _armySize.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("scouting_army_size"), commander.ArmySize);
            _levelHolder.SetActive(true);
            _levelLabel.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(commander.Level);

            SetCommanderSprite("hud_commander_thumb_"+commander.Id);

            // Each troop kind shows its icon and a percentage only when its value is above zero;
            // otherwise the icon is hidden and the text is a dash. For example, Infantry 40 and
            // Ranged 0 give 40% and a hidden ranged icon showing -.
            if(commander.ArmyBreakdown.Infantry > 0)
            {
                _infantryIcon.SetActive(true);
                _infantryPercentage.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Infantry)+"%";
            }
            else
            {
                _infantryIcon.SetActive(false);
                _infantryPercentage.text = "-";
            }

            if(commander.ArmyBreakdown.Ranged > 0)
            {
                _rangedIcon.SetActive(true);
                _rangedPercentage.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Ranged)+"%";
            }
            else
            {
                _rangedIcon.SetActive(false);
                _rangedPercentage.text = "-";
            }

            if(commander.ArmyBreakdown.Cavalry > 0)
            {
                _cavalryIcon.SetActive(true);
                _cavalryPercentage.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Cavalry)+"%";
            }
            else
            {
                _cavalryIcon.SetActive(false);
                _cavalryPercentage.text = "-";
            }

            if(commander.ArmyBreakdown.Monster > 0)
            {
                _monsterIcon.SetActive(true);
                _monsterPercentage.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Monster)+"%";
            }
            else
            {
                _monsterIcon.SetActive(false);
                _monsterPercentage.text = "-";
            }
        }
        else
        {
            // Without a commander, every troop icon and the army size label are hidden and all
            // four percentages read -.
            _levelHolder.SetActive(false);
            _commanderName.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("no_commander");
            
            SetCommanderSprite("commander_blank");

            _infantryIcon.SetActive(false);
            _rangedIcon.SetActive(false);
            _cavalryIcon.SetActive(false);
            _monsterIcon.SetActive(false);
            _armySize.gameObject.SetActive(false);
            _infantryPercentage.text = _monsterPercentage.text = _cavalryPercentage.text = _rangedPercentage.text = "-";
        }

        // The wall level label is hidden at level 0 or below, but its text is still written.
        _wallsLevel.gameObject.SetActive(districtData.WallLevel > 0);
        _wallsLevel.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(districtData.WallLevel);

        // Resources are written last; SetResources depends on the _resourceType stored by
        // SetDistrict.
        SetResources(districtData.Resources);
    }

    /// <summary>
    /// Hides both holders at once, without playing the hide clip or touching IsOpen.
    /// </summary>
    public void HideImmediate(){
        _foregroundHolder.SetActive(false);
        _backgroundHolder.SetActive(false);
    }

    /// <summary>
    /// Shows only the amount that matches this district's type, so a FOOD district reads
    /// resources.Food. A resource type with no case here leaves val at 0, and the count shows zero.
    /// </summary>
    protected virtual void SetResources(Belvevik.Kotr.Model.Scouting.ScoutedResources resources)
    {
        var val = 0;

        switch(_resourceType)
        {
            case Belvevik.Kotr.Model.ResourceTypes.FOOD:
                val = resources.Food;
                break;
            case Belvevik.Kotr.Model.ResourceTypes.ORE:
                val = resources.Ore;
                break;
            case Belvevik.Kotr.Model.ResourceTypes.STONE:
                val = resources.Stone;
                break;
            case Belvevik.Kotr.Model.ResourceTypes.TIMBER:
                val = resources.Timber;
                break;
            case Belvevik.Kotr.Model.ResourceTypes.SILVER:
                val = resources.Silver;
                break;
        }

        _resourceCount.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(val);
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
