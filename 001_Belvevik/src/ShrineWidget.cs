/*
 * A list row that shows either a summary of current buff totals or the details of one shrine,
 * chosen by the flag in element 0 of the array passed to SetData or UpdateData. In shrine mode
 * SetData stores the id and three delegates, resets the owner fields, and asks requestDataDelegate
 * for data, which arrives through Callbacks. Callbacks ignores replies whose id no longer matches
 * _shrineId, so a reused row never shows a shrine it has moved away from. The shrine sprite table
 * is static and filled once, by the first instance's Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.Buffs;
using Belvevik.Shared.Utility.Locale;

public class ShrineWidget : MonoBehaviour, IDigitScrollWidget {
    /// <summary>
    /// -1 marks a row with no item; the Index setter hides both views for that value.
    /// </summary>
    private int _index = -1;
    private string _shrineId;
    private ShrineInfo _shrineInfo; 

    [SerializeField] private GameObject _emptyViewHolder;
    [SerializeField] private GameObject _effectViewHolder;
    [SerializeField] private GameObject _shrineViewHolder;
    [SerializeField] private UILabel _titleLabel;
    [SerializeField] private UILabel _effectLabel;
    [SerializeField] private UILabel _positionLabel;
    [SerializeField] private UILabel _playerLabel;
    [SerializeField] private UILabel _allianceLabel;
    [SerializeField] private UISprite _shrineImage;
    [SerializeField] private SigilSpriteController _sigilSprite;
    [SerializeField] private GameObject _playerLabelObj;
    [SerializeField] private GameObject _allianceHolder;
    [SerializeField] private GameObject _allianceOwnObj;
    [SerializeField] private GameObject _allianceOtherObj;
    [SerializeField] private UIEventListener _viewOnMapButton;
    [SerializeField] private Vector3 _namePosWithAlliance;
    [SerializeField] private Vector3 _namePosNoAlliance;

    // Buff holder variables
    [SerializeField] private UILabel _numEffectsLabel;
    [SerializeField] private UILabel _effectsLabel;

    private ShrineWindow.ShrineDataCall requestDataDelegate;
    private ShrineWindow.ViewShrineOnMapCall viewOnMapCallback;
    private ShrineWindow.ShrineBuffCall shrineBuffCall;
    /// <summary>
    /// Shared by every instance and filled once in Awake. Callbacks indexes it directly, so a
    /// shrine type missing here throws KeyNotFoundException.
    /// </summary>
    private static Dictionary<ShrineTypes, string> _shrineSpriteHeld;
    
    public int Index {
        get {
            return _index;
        }set {
            // Placeholders are set only when the index really changes, so a reassigned row does
            // not show the previous shrine while waiting for Callbacks.
            if(value != _index) {
                _positionLabel.text = "?";
                _titleLabel.text = "?";
                _shrineImage.enabled = false;
                _effectLabel.text = string.Empty;
				
                _numEffectsLabel.text = string.Empty;
            }
            _index = value;
            if(value == -1) {
                _effectViewHolder.SetActive(false);
                _shrineViewHolder.SetActive(false);
            }
        }
    }

    private void Awake() {
        // Only the first instance builds the table; later Awakes reuse it.
        if(_shrineSpriteHeld == null) {
            _shrineSpriteHeld = new Dictionary<ShrineTypes, string>();
            _shrineSpriteHeld.Add(ShrineTypes.DAMNED,"shrine_abolition_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.OPPRESSION,"shrine_damned_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.FAITH,"shrine_life_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.FIRE,"shrine_fire_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.HASTE,"shrine_wind_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.PROTECTION,"shrine_protection_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.STRENGTH,"shrine_strength_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.TOWER,"realm_tower_center");
            _shrineSpriteHeld.Add(ShrineTypes.NW_WALL,"realm_tower_small");
            _shrineSpriteHeld.Add(ShrineTypes.NE_WALL,"realm_tower_small");
            _shrineSpriteHeld.Add(ShrineTypes.SW_WALL,"realm_tower_small");
            _shrineSpriteHeld.Add(ShrineTypes.SE_WALL,"realm_tower_small");
        }
    }
    
    public void Callbacks(string CID, ShrineInfo shrineInfo, Belvevik.Kotr.Model.KingdomInfo.KingdomInfo kingdomInfo, string userId, AllianceInfo allianceInfo) {
        // Drops a reply to a request made before SetData gave this row a different id.
        if(CID != _shrineId) {
            return;
        }
        _shrineInfo = shrineInfo;
        if(shrineInfo != null) {
            _positionLabel.text = shrineInfo.Location.ToFancyString();
            _titleLabel.text = ("shrine_title_" + (int)shrineInfo.Type).Localize();
            _shrineImage.enabled = true;
            _shrineImage.spriteName = _shrineSpriteHeld[shrineInfo.Type];
            // Sizes the sprite to its atlas inner rect, so it draws at its native pixel size
            // before the parent's scale is applied.
            _shrineImage.width = (int)_shrineImage.atlas.GetSprite(_shrineSpriteHeld[shrineInfo.Type]).inner.width;
            _shrineImage.height = (int)_shrineImage.atlas.GetSprite(_shrineSpriteHeld[shrineInfo.Type]).inner.height;
            // The tower gets its own offset and a smaller scale (0.5 against 0.6) than every other
            // type.
            _shrineImage.transform.parent.localPosition = shrineInfo.Type == ShrineTypes.TOWER ? new Vector3(100, -78, 0) :  new Vector3(100, 0, 0);
            _shrineImage.transform.parent.localScale = shrineInfo.Type == ShrineTypes.TOWER ? Vector3.one * 0.5f :  Vector3.one * 0.6f;

            List<Buff> buffArray = shrineBuffCall(shrineInfo);
            string effectsLabel = string.Empty;
            _effectLabel.text = effectsLabel;
        }

        // Owner fields change only when both a kingdom and a user id are given; otherwise the
        // unoccupied state set in SetData stays.
        if(kingdomInfo != null && !string.IsNullOrEmpty(userId)) {
            _sigilSprite.gameObject.SetActive(true);
            _sigilSprite.SetupSigilOwner(userId, kingdomInfo.Name, true);
            _playerLabel.text = kingdomInfo.Name;
        }

        if(allianceInfo != null) {
            _allianceHolder.SetActive(true);
            _playerLabelObj.transform.localPosition = _namePosWithAlliance;
            // ContainsPlayer decides which of the two alliance markers is shown.
            _allianceOwnObj.SetActive(allianceInfo.ContainsPlayer());
            _allianceOtherObj.SetActive(!allianceInfo.ContainsPlayer());
            _allianceLabel.text = allianceInfo.Name;
        }
    }
    
    

    private void OnViewMapClick(GameObject go) {
        // Clicks do nothing until a shrine reply has arrived.
        if(_shrineInfo != null) {
            viewOnMapCallback(_index, _shrineInfo);
        }
    }
    
    public void Init() {
        
    }


    /// <summary>
    /// Appends one localized line in colour markup. For example, 0.1234 becomes Math.Round(12.34,
    /// 2), shown as "+12.34%", and a negative value keeps its own minus sign. ARMY_SPEED shows a
    /// localized fixed text instead of the number.
    /// </summary>
    private void SetBuffText(BuffCategories category, double totalValue, ref string label) {
        string buffKey = "buff_shrine_name_" + category.ToString().ToLower();
        label += buffKey.Localize();
        if(category == BuffCategories.ARMY_SPEED) {
            label += " [87d700]" + string.Format("{0}_value", buffKey).Localize() + "[-]\n\n";		
        } else {
            label += ": [87d700]" + (totalValue > 0 ? "+" : string.Empty) + Math.Round(totalValue * 100, 2) + "%[-]\n\n";
        }
    }

    private int _lastShrineCount = 0;
    private void ShowBuffs(Dictionary<BuffCategories, double> buffTotals, int shrineCount) {
        // With counts 3 then 0, the first 0 is skipped and the labels keep "3". The next 0 goes
        // through, because _lastShrineCount is now 0.
        if(shrineCount == 0 && _lastShrineCount > 0) { // cache the last number of shrines to fight flickering
            _lastShrineCount = shrineCount;
            return;
        }
        _lastShrineCount = shrineCount;
        _numEffectsLabel.text = shrineCount.ToString();
        
        string effectsLabel = string.Empty;
        foreach(KeyValuePair<BuffCategories, double> kvp  in buffTotals) {
            SetBuffText(kvp.Key, kvp.Value, ref effectsLabel);
        }
        _effectsLabel.text = effectsLabel;
    }

    /// <summary>
    /// Expects [bool, unused, int count, buff totals] in buff mode, or [bool, string id, data
    /// request, view-on-map, buff lookup] in shrine mode. A wrong type in any slot throws
    /// InvalidCastException.
    /// </summary>
    public void SetData(object[] data) {
        bool isCurrentBuffDisplay = (bool)data[0];
        _effectViewHolder.SetActive(isCurrentBuffDisplay);
        _shrineViewHolder.SetActive(!isCurrentBuffDisplay);
        
        if(isCurrentBuffDisplay) {
            // Current buffs
            Dictionary<BuffCategories, double> buffTotals = (Dictionary<BuffCategories, double>)data[3];
            ShowBuffs(buffTotals, (int)data[2]);
        } else if(data.Length > 1) {
            string id = (string)data[1];
            _shrineId = id;
            requestDataDelegate = (ShrineWindow.ShrineDataCall)data[2];
            viewOnMapCallback = (ShrineWindow.ViewShrineOnMapCall)data[3];
            shrineBuffCall = (ShrineWindow.ShrineBuffCall)data[4];
            // Removing before adding keeps exactly one handler when SetData runs again on a reused
            // row.
            _viewOnMapButton.onClick -= OnViewMapClick;
            _viewOnMapButton.onClick += OnViewMapClick;
            
            // Reset data
            _playerLabelObj.transform.localPosition = _namePosNoAlliance;
            _sigilSprite.gameObject.SetActive(false);
            _allianceHolder.SetActive(false);
            _playerLabel.text = "not_occupied".Localize();

            // The reply may come now or later; either way Callbacks checks that the id still
            // matches.
            requestDataDelegate(id, Callbacks);
        }
    }

    /// <summary>
    /// Unlike SetData, shrine mode here only switches the views and sends no new request.
    /// </summary>
    public void UpdateData(object[] data) {
        bool isCurrentBuffDisplay = (bool)data[0];
        _effectViewHolder.SetActive(isCurrentBuffDisplay);
        _shrineViewHolder.SetActive(!isCurrentBuffDisplay);
        
        if(isCurrentBuffDisplay) {
            // Current buffs
            var buffTotals = (Dictionary<BuffCategories, double>)data[3];
            ShowBuffs(buffTotals, (int)data[2]);
        }
    }
}
