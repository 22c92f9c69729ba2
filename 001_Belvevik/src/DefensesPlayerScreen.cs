/*
 * Lets the player assign commanders to defend five districts (ore, food, stone, timber and keep)
 * and shows each district's walls, defender and incoming attacks. Awoken builds the per-district
 * widgets and wires their input once. InitUI and ShowUI create the mediator and refresh
 * everything, and the mediator pushes data back through the public Update and Notify methods.
 * Presses, clicks and drags on pads and commander buttons become AssignCommander or
 * RemoveCommander requests, which are blocked while the mediator waits for a response. Update runs
 * the drag object, hover glow, spinner and attack counter every frame, and HideUI releases the
 * mediator.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class DefensesPlayerScreen : MediatedUi, IUIManaged
{
    /// <summary>
    /// Enum order is the shared index into _districtColliders, _districtPads, _districtInfos and
    /// _districtData, so those lists must follow this order. Count (5) bounds every per-district
    /// loop, so each list needs at least five entries.
    /// </summary>
    private enum AttackDistricts {
        Ore,
        Food,
        Stone,
        Timber,
        Keep,
        Count
    }

    /// <summary>
    /// Typed view of the base _mediator, set in InitMediator and nulled in DestroyMediator; Update
    /// checks it for null because it stays null between a hide and the next init.
    /// </summary>
    private DefensesPlayerScreenMediator _defenseScreenMediator;

    [SerializeField] private PrefabInstantiator _commanderSelectionWidget;

    [SerializeField] private List<UIEventListener> _districtColliders;

    /// <summary>
    /// Pads are found by DistrictId against the settlement's district list, and a pad's position
    /// here is the index used for _districtData and _attackInfos.
    /// </summary>
    [SerializeField] private List<DistrictDefenderPad> _districtPads;

    [SerializeField] private List<PrefabInstantiator> _districtInfoInstantiators;

    [SerializeField] private List<PrefabInstantiator> _attackInfoInstantiators;

    [SerializeField] private UIEventListener _closeButton;

    [SerializeField] private UIEventListener _showAttacksButton;

    [SerializeField] private UIEventListener _showInfoButton;

    [SerializeField] private UIEventListener _clearAllButton;

    [SerializeField] private UILabel _infoLabel;

    [SerializeField] private Transform _hoverObject;

    [SerializeField] private UISprite _bgBorders;

    [SerializeField] private UILabel _incomingAttacksText;

    [SerializeField] private UILabel _incomingAttacksTitleText;

    [SerializeField] private UILabel _watchtowerLabel;

    private HudCommandersBar _commanderSelection;

    private List<DistrictAttackInfo> _attackInfos = new List<DistrictAttackInfo>();

    private List<DistrictDefenseInfo> _districtInfos = new List<DistrictDefenseInfo>();

    /// <summary>
    /// Parallel to _districtInfos, with one record added per info widget in Awoken; the Update and
    /// Notify methods edit these records and then push them to the widgets.
    /// </summary>
    private List<DistrictDefenseInfo.DistrictDefenseData> _districtData = new List<DistrictDefenseInfo.DistrictDefenseData>();

    /// <summary>
    /// Set by InitUI when it gets any argument and used up once by ShowUI, which opens the incoming
    /// attacks panel.
    /// </summary>
    private bool _openIncomingAttacks;

    /// <summary>
    /// District indexes whose pad hover sprite fades in during Update; every other pad fades out.
    /// </summary>
    private List<int> _hoverDistricts = new List<int>();

    /// <summary>
    /// -1 means no commander is selected; every check treats any value above -1 as a selection.
    /// </summary>
    private int _selectedCommanderId = -1;

    private DefenseScreenSpinner _spinner;

    /// <summary>
    /// Time at which a held press on an occupied pad shows the drag object; 0 means nothing is
    /// pending. A press sets Time.time + 0.17, so the object appears after a 0.17 s hold.
    /// </summary>
    private float _startPressTime;

    private float maxAlpha = 1f;

    /// <summary>
    /// Seconds since the drag object last moved more than 0.2 units; once this passes 0.15 the
    /// object's tilt resets.
    /// </summary>
    private float _noAccel = 1f;

    /// <summary>
    /// Maps a district index to its resource colour. The keep uses the silver colour and any index
    /// outside the enum gets white.
    /// </summary>
    private Color GetColor(int index)
    {

        switch ((AttackDistricts)index) {

            case AttackDistricts.Food:
                return Utilities.GetResourceColor(ResourceTypes.FOOD);

            case AttackDistricts.Ore:
                return Utilities.GetResourceColor(ResourceTypes.ORE);

            case AttackDistricts.Stone:
                return Utilities.GetResourceColor(ResourceTypes.STONE);

            case AttackDistricts.Timber:
                return Utilities.GetResourceColor(ResourceTypes.TIMBER);

            case AttackDistricts.Keep:
                return Utilities.GetResourceColor(ResourceTypes.SILVER);

            default:
                return Color.white;
        }
    }

    /// <summary>
    /// Same mapping as GetColor, but any unmatched index falls back to SILVER, which is also what
    /// the keep returns.
    /// </summary>
    private ResourceTypes GetResourceType(int index)
    {
        switch ((AttackDistricts)index) {

            case AttackDistricts.Food:
                return ResourceTypes.FOOD;

            case AttackDistricts.Ore:
                return ResourceTypes.ORE;

            case AttackDistricts.Stone:
                return ResourceTypes.STONE;

            case AttackDistricts.Timber:
                return ResourceTypes.TIMBER;

            case AttackDistricts.Keep:
                return ResourceTypes.SILVER;

        }

        return ResourceTypes.SILVER;
    }

    protected override void Awoken()
    {
        base.Awoken();

        // The commander bar is created from a prefab here. ShowUI later attaches
        // CommanderBarButtonOnPress to its buttons, so this must run before ShowUI.
        _commanderSelection = _commanderSelectionWidget.InstantiatePrefab<HudCommandersBar>();
        _commanderSelection.OpenCommandersScreenAsPanel = true;
        _commanderSelection.SuscribeCommanderSelect(OnCommanderSelected, false);

        foreach (PrefabInstantiator ins in _districtInfoInstantiators) {

            _districtInfos.Add(ins.InstantiatePrefab<DistrictDefenseInfo>());
            _districtData.Add(new DistrictDefenseInfo.DistrictDefenseData());
        }

        foreach (PrefabInstantiator ins in _attackInfoInstantiators) {

            _attackInfos.Add(ins.InstantiatePrefab<DistrictAttackInfo>());
        }

        _showInfoButton.GetComponent<RadioButton>().onStateChange += ToggleDefenseInfo;

        _showAttacksButton.GetComponent<RadioButton>().onStateChange += ToggleAttacksInfo;

        for (int i = 0; i < (int)AttackDistricts.Count; i++) {

            int index = i;

            UIEventListener listener = _districtColliders[i];

            // Loops i from 0 to 4 and reads _districtColliders[i] and _districtInfos[i], so both
            // lists must hold at least five entries or this throws.
            _districtInfos[i].SetDistrict(GetResourceType(index));

            listener.onHover += delegate(GameObject go, bool state) {
                                    // The handlers find the sender among _districtColliders
                                    // instead of using the captured index, so a sender that is not
                                    // in the list gives -1.
                                    int ind = _districtColliders.FindIndex(obj => (obj.gameObject == go));
                                    OnDistrictHover(ind, state);
                                };

            listener.onPress += delegate(GameObject go, bool state) {
                                    int ind = _districtColliders.FindIndex(obj => (obj.gameObject == go));
                                    OnDistrictPress(ind, state);
                                };

            listener.onClick += delegate(GameObject go) {
                                    int ind = _districtColliders.FindIndex(obj => (obj.gameObject == go));
                                    OnDistrictClick(ind);
                                };
        }

        _closeButton.onClick += delegate(GameObject go) {
                                    ClientSingleton.Instance.UIStateManager.HideUI(gameObject);
                                };

        _clearAllButton.onClick += ClearAll;
        // The spinner is a child of this screen, at a z offset of -50 from its origin.
        _spinner = Utilities.InstantiatePrefab("DefenseScreenSpinner", gameObject, true).GetComponent<DefenseScreenSpinner>();
        _spinner.transform.localPosition = new Vector3(0, 0, -50);
    }

    /// <summary>
    /// For each district id from the settlement, finds its pad and updates the pad and the matching
    /// attack info. Districts with no pad are skipped, and a district missing from the attack data
    /// has both cleared with null.
    /// </summary>
    public void NotifyIncomingAttackDataChanged()
    {
        foreach (string districtId in SettlementService.GetDistrictList()) {

            DistrictDefenderPad pad = _districtPads.Find(obj => (obj.DistrictId == districtId));

            if (pad != null) {

                int index = _districtPads.IndexOf(pad);

                if (_defenseScreenMediator.GetIncomingAttackData().ContainsKey(districtId)) {

                    pad.SetIncomingAttackData(true, _defenseScreenMediator.GetIncomingAttackData()[districtId]);
                    _attackInfos[index].SetData(_defenseScreenMediator.GetIncomingAttackData()[districtId]);

                } else {

                    pad.SetIncomingAttackData(false, null);
                    _attackInfos[index].SetData(null);
                }
            }
        }
    }

    public void OnError()
    {
    }

    /// <summary>
    /// Turning this panel on unchecks the attacks radio button, so only one panel shows; turning it
    /// off leaves the other button as it is.
    /// </summary>
    private void ToggleDefenseInfo(bool state, RadioButton button)
    {
        if (state) {

            ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/info_appear_01", typeof(AudioClip)) as AudioClip);
        } else {
            ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/info_disappear_01", typeof(AudioClip)) as AudioClip);
        }

        foreach (DistrictDefenseInfo district in _districtInfos) {

            district.Reveal(state);
        }

        if (_showAttacksButton.GetComponent<RadioButton>().isChecked && state == true) {
            _showAttacksButton.GetComponent<RadioButton>().isChecked = false;
        }
    }

    /// <summary>
    /// Mirror of ToggleDefenseInfo: turning the attacks panel on unchecks the defense info button.
    /// </summary>
    private void ToggleAttacksInfo(bool state, RadioButton button)
    {
        if (state) {

            ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/info_appear_01", typeof(AudioClip)) as AudioClip);
        } else {
            ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/info_disappear_01", typeof(AudioClip)) as AudioClip);
        }

        foreach (DistrictAttackInfo attack in _attackInfos) {

            attack.Reveal(state);
        }

        if (_showInfoButton.GetComponent<RadioButton>().isChecked && state == true) {
            _showInfoButton.GetComponent<RadioButton>().isChecked = false;
        }
    }

    /// <summary>
    /// Press or release on a commander bar button. UICamera.lastHit gives the collider under the
    /// pointer. If that is a district, the event is forwarded as a press on that district, so
    /// releasing over an empty pad assigns the selected commander (drag and drop); otherwise a
    /// press just shows the drag object. Buttons whose CommanderId is -1 only get the release
    /// handling.
    /// </summary>
    private void CommanderBarButtonOnPress(GameObject go, bool state)
    {
        int index = -1;

        if (UICamera.lastHit.collider != null) {

            index = _districtColliders.FindIndex(obj => (obj.gameObject == UICamera.lastHit.collider.gameObject));
        }

        if (go.GetComponent<HUDCommanderStatusButton>().CommanderId > -1) {

            _selectedCommanderId = go.GetComponent<HUDCommanderStatusButton>().CommanderId;
            _commanderSelection.SelectCommander(_selectedCommanderId);
            Validate();

            if (CanSelectedCommanderDefend()) {

                if (index > -1) {

                    OnDistrictPress(index, state);

                } else {

                    _hoverObject.gameObject.SetActive(true);
                }
            }
        }

        // The drag object is always hidden on release, whatever the selection state.
        if (state == false) {

            _hoverObject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Keyed by district id: a district in the map gets that commander on its pad and in its data
    /// record, and a missing district gets CommanderId -1 and a null commander.
    /// </summary>
    public void UpdateDefendingCommanders(Dictionary<string, CommanderData> defendingCommanders)
    {
        foreach (string districtId in SettlementService.GetDistrictList()) {

            DistrictDefenderPad pad = _districtPads.Find(obj => (obj.DistrictId == districtId));

            if (pad != null) {

                pad.ShowArmyToken = defendingCommanders.ContainsKey(districtId);

                int index = _districtPads.IndexOf(pad);

                if (defendingCommanders.ContainsKey(districtId)) {

                    pad.CommanderId = defendingCommanders[districtId].Id;
                    _districtData[index].Commander = defendingCommanders[districtId];

                } else {

                    pad.CommanderId = -1;
                    _districtData[index].Commander = null;
                }
            }
        }

        UpdateDistrictDefenseInfos();
    }

    /// <summary>
    /// Pushes all five data records to their info widgets; called after every change to
    /// _districtData.
    /// </summary>
    private void UpdateDistrictDefenseInfos()
    {
        for (int i = 0; i < (int)AttackDistricts.Count; i++) {

            _districtInfos[i].SetData(_districtData[i]);
        }
    }

    /// <summary>
    /// A district is updated only when both dictionaries contain it; otherwise it keeps its earlier
    /// values.
    /// </summary>
    public void UpdateWallLevels(Dictionary<string, WallState> wallstates, Dictionary<string, DistrictDefenseStats> stats)
    {
        foreach (string districtId in SettlementService.GetDistrictList()) {

            DistrictDefenderPad pad = _districtPads.Find(obj => (obj.DistrictId == districtId));

            if (pad != null) {

                int index = _districtPads.IndexOf(pad);

                if (stats.ContainsKey(districtId) && wallstates.ContainsKey(districtId)) {

                    // An online wall shows its stats hp (for example 500) and an offline wall
                    // shows 0, while the level is copied either way.
                    _districtData[index].WallHealth = (wallstates[districtId].Online) ? stats[districtId].hp : 0;
                    _districtData[index].WallLevel = wallstates[districtId].Level;
                }
            }
        }

        UpdateDistrictDefenseInfos();
    }

    /// <summary>
    /// Choosing from the bar only changes the selection and the info label; no request is sent.
    /// </summary>
    private void OnCommanderSelected(CommanderData commander)
    {
        _selectedCommanderId = commander.Id;
        Validate();
    }

    /// <summary>
    /// Press down on an occupied pad selects its defender, arms the delayed drag object and
    /// disables the pad. On release the district is taken from the collider under the pointer, not
    /// from index. Example: press the Ore pad holding commander 7, release over an empty Food pad,
    /// and AssignCommander(7, Food's id) is sent.
    /// </summary>
    private void OnDistrictPress(int index, bool state)
    {
        // While a request is pending this returns early, so both press and release are ignored.
        if (!ReadyToReceiveRequest()) {

            return;
        }

        if (state) {

            if (_districtPads[index].CommanderId > -1) {

                _commanderSelection.SelectCommander(_districtPads[index].CommanderId);
                _startPressTime = Time.time + 0.17f;
                _districtPads[index].Enabled = false;
                ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/defense_remove_03", typeof(AudioClip)) as AudioClip);

            }

        } else if (UICamera.lastHit.collider != null) {

            int ind = _districtColliders.FindIndex(obj => (obj.gameObject == UICamera.lastHit.collider.gameObject));

            _startPressTime = 0f;
            _hoverObject.gameObject.SetActive(false);

            if (ind >= 0) {

                if (_districtPads[ind].CommanderId == -1) {
                    if (CanSelectedCommanderDefend()) {
                        ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/defense_place_troop", typeof(AudioClip)) as AudioClip);
                        _defenseScreenMediator.AssignCommander(_selectedCommanderId, _districtPads[ind].DistrictId);

                    } else {
                        ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/selection_denied", typeof(AudioClip)) as AudioClip);
                    }
                } else {
                    ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/selection_denied", typeof(AudioClip)) as AudioClip);
                    _districtPads[index].Enabled = true;
                }

            } else if (_districtPads[index].CommanderId > -1) {

                ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/defense_place_troop", typeof(AudioClip)) as AudioClip);
                _defenseScreenMediator.RemoveCommander(_selectedCommanderId);
            }
        }
    }

    /// <summary>
    /// Entering adds the district only if the selected commander can defend it; leaving always
    /// removes it. The first CanSelectedCommanderDefend call has no side effects and its result is
    /// discarded.
    /// </summary>
    private void OnDistrictHover(int index, bool state)
    {
        CanSelectedCommanderDefend();

        if (state) {

            if (!_hoverDistricts.Contains(index) && CanSelectedCommanderDefend()) {

                _hoverDistricts.Add(index);
            }

        } else {

            if (_hoverDistricts.Contains(index)) {

                _hoverDistricts.Remove(index);
            }
        }
    }

    /// <summary>
    /// Click on an occupied pad selects its defender; click on an empty pad assigns the selected
    /// commander if it can defend.
    /// </summary>
    private void OnDistrictClick(int index)
    {
        if (!ReadyToReceiveRequest()) {

            return;
        }

        if (_districtPads[index].CommanderId > -1) {

            _commanderSelection.SelectCommander(_districtPads[index].CommanderId);

        } else if (CanSelectedCommanderDefend() && ReadyToReceiveRequest()) {

            _defenseScreenMediator.AssignCommander(_selectedCommanderId, _districtPads[index].DistrictId);
        }
    }

    /// <summary>
    /// Besides reporting readiness, this makes the spinner play its grow animation when input is
    /// blocked, which gives the player feedback.
    /// </summary>
    private bool ReadyToReceiveRequest()
    {
        if (_defenseScreenMediator.WaitingForResponse) {

            _spinner.AnimateGrow = true;
        }

        return !_defenseScreenMediator.WaitingForResponse;
    }

    /// <summary>
    /// Sends a separate RemoveCommander request for each roster commander in DEFENDING state that
    /// is not healing. Empty slots and ids of 0 or less are skipped.
    /// </summary>
    private void ClearAll(GameObject go)
    {
        ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/attack_deselect_district_01", typeof(AudioClip)) as AudioClip);

        List<CommanderRosterSlot> slots = CommanderService.GetCommanderRoster();

        foreach (CommanderRosterSlot slot in slots) {

            if (slot.IsEmpty == false && slot.CommanderId > 0) {

                CommanderData commander = CommanderService.GetCommander(slot.CommanderId);

                if (commander.Commander.State == CommanderState.DEFENDING && commander.Commander.IsHealing == false && commander.Commander.IsHealing == false) {

                    _defenseScreenMediator.RemoveCommander(commander.Id);
                }
            }
        }
    }

    /// <summary>
    /// Fades the renderer's alpha toward maxAlpha (the parameter, not the field) or toward 0 at 3
    /// units per second, with the colour halved. At 60 fps that is about 0.05 per frame, so 0 to 1
    /// takes about a third of a second.
    /// </summary>
    private System.Collections.IEnumerator TweenDistrictGlow(MeshRenderer renderer, Color c, bool fadeIn, float maxAlpha)
    {
        float colorChange = 0.5f;
        c *= colorChange;
        float fadespeed = 3f;

        if (fadeIn) {

            while (renderer.material.color.a < maxAlpha) {

                float alpha = Mathf.Min(renderer.material.color.a + (Time.deltaTime * fadespeed), maxAlpha);
                renderer.material.color = new Color(c.r, c.g, c.b, alpha);
                yield return null;
            }

        } else {

            while (renderer.material.color.a > 0) {

                float alpha = Mathf.Max(renderer.material.color.a - (Time.deltaTime * fadespeed), 0);
                renderer.material.color = new Color(c.r, c.g, c.b, alpha);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Creates the mediator only when none exists, so calls from both InitUI and ShowUI do not
    /// replace it.
    /// </summary>
    private void InitMediator()
    {
        if (_mediator == null) {

            _mediator = new DefensesPlayerScreenMediator(this);
            _defenseScreenMediator = (DefensesPlayerScreenMediator)_mediator;
            UpdateInterval = 3f;
        }
    }

    /// <summary>
    /// The typed reference is cleared first, so Update and the other handlers stop using it before
    /// RemoveMediator runs.
    /// </summary>
    protected void DestroyMediator()
    {
        _defenseScreenMediator = null;
        RemoveMediator();
    }

    private void Update()
    {
        if (_defenseScreenMediator != null) {

            _spinner.ShowSpinner = _defenseScreenMediator.WaitingForResponse;
        }

        if (UICamera.lastHit.collider != null) {

            int index = _districtColliders.FindIndex(obj => (obj.gameObject == UICamera.lastHit.collider.gameObject));

            Vector3 pos = _hoverObject.transform.localPosition;
            // Converts the touch position from pixels to local coordinates centred on the screen.
            // Example: input scale 1, size 1024x768 and touch (612, 384) give (100, 0).
            _hoverObject.transform.localPosition = new Vector2(UICamera.lastTouchPosition.x * Utilities.GetInputScale() - Utilities.GetNonRetinaScreenSize().x * 0.5f, UICamera.lastTouchPosition.y * Utilities.GetInputScale() - Utilities.GetNonRetinaScreenSize().y * 0.5f);
            Vector3 delta = _hoverObject.transform.localPosition - pos;

            if (delta.magnitude > 0.2f) {

                _noAccel = 0f;
                // While moving, tilts the drag object 30 degrees toward the direction of
                // horizontal motion: +30 when moving left, -30 when moving right.
                _hoverObject.transform.eulerAngles = new Vector3(0, 0, (delta.x < 0) ? 30 : -30);

            } else {

                _noAccel += Time.deltaTime;

                if (_noAccel > 0.15f) {

                    _hoverObject.transform.eulerAngles = new Vector3(0, 0, 0);
                }
            }

            // Moving onto a new district clears the hover set and then adds that district only if
            // its pad is empty and the selected commander can defend. Pointing at a collider that
            // is not a district leaves the set unchanged.
            if (index >= 0 && !_hoverDistricts.Contains(index)) {

                if (_hoverDistricts.Count > 0) {

                    _hoverDistricts.Clear();
                }

                if (CanSelectedCommanderDefend() && _districtPads[index].CommanderId == -1) {

                    _hoverDistricts.Add(index);
                }
            }
        }

        // Fires the delayed drag object that OnDistrictPress armed once the 0.17 s hold has
        // passed.
        if (_startPressTime < Time.time && _startPressTime > 0f) {

            _hoverObject.gameObject.SetActive(true);
            _startPressTime = 0f;
        }

        // Hover sprites fade at 3 alpha per second, about a third of a second from 0 up to
        // maxAlpha 1.
        float fadeSpeed = 3f;

        for (int i = 0; i < (int)AttackDistricts.Count; i++) {

            UISprite radius = _districtPads[i].GetHoverSprite();

            if (_hoverDistricts.Contains(i)) {

                radius.alpha = Mathf.Min(radius.alpha + (Time.deltaTime * fadeSpeed), maxAlpha);

            } else {

                radius.alpha = Mathf.Max(radius.alpha - (Time.deltaTime * fadeSpeed), 0f);
            }
        }

        if (_defenseScreenMediator != null) {

            // Any incoming attack turns the border red and shows the counter (for example "x3"),
            // its title and the show-attacks button. With zero attacks all three are hidden.
            _bgBorders.color = (_defenseScreenMediator.IncomingAttacksAmount > 0) ? Utilities.KOTR_Red_Color : Color.white;
            _incomingAttacksText.text = "x" + _defenseScreenMediator.IncomingAttacksAmount;
            _incomingAttacksText.gameObject.SetActive((_defenseScreenMediator.IncomingAttacksAmount > 0));
            _incomingAttacksTitleText.gameObject.SetActive((_defenseScreenMediator.IncomingAttacksAmount > 0));
            _showAttacksButton.gameObject.SetActive((_defenseScreenMediator.IncomingAttacksAmount > 0));
        }
    }

    /// <summary>
    /// Returns true only when a commander is selected, the service and commander data exist, the
    /// commander is DEFENDING or IDLE, and it is neither injured nor healing. It has no side
    /// effects.
    /// </summary>
    private bool CanSelectedCommanderDefend()
    {
        if (_selectedCommanderId > -1 && CommanderService != null) {

            CommanderData data = CommanderService.GetCommander(_selectedCommanderId);

            if (data != null && data.Commander != null) {

                if (data.Commander.State == CommanderState.DEFENDING || data.Commander.State == CommanderState.IDLE) {

                    if (data.Commander.IsInjured == false && data.Commander.IsHealing == false) {

                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Sets the info label from the selected commander's state. Unlike CanSelectedCommanderDefend
    /// it has no null checks, so it expects GetCommander to return data with a Commander for any
    /// selected id.
    /// </summary>
    private void Validate()
    {
        if (_selectedCommanderId > -1) {

            CommanderData data = CommanderService.GetCommander(_selectedCommanderId);

            if (data.Commander.State == CommanderState.DEFENDING || data.Commander.State == CommanderState.IDLE) {

                if (data.Commander.IsInjured ||
                    data.Commander.IsHealing) {

                    _infoLabel.text = L10NUtils.Localize("def_screen_info_injured");

                } else {

                    _infoLabel.text = L10NUtils.Localize("def_screen_info_select");
                }

            } else {

                _infoLabel.text = L10NUtils.Localize("def_screen_info_unavailable");
            }

        } else {

            _infoLabel.text = L10NUtils.Localize("def_screen_info_unavailable");
        }
    }

    /// <summary>
    /// Any argument, whatever its value, requests that the incoming attacks panel open on show.
    /// HideUI calls the same subscription method with true.
    /// </summary>
    public void InitUI(params object[] args)
    {
        _openIncomingAttacks = false;

        if (args.Length > 0) {

            _openIncomingAttacks = true;
        }

        if (_commanderSelection != null) {

            _commanderSelection.SuscribeCommanderSelect(OnCommanderSelected, false);
        }

        InitMediator();
    }

    /// <summary>
    /// Order matters: the mediator must exist before RefreshDistictAssignments, and attack data is
    /// pushed before the attacks button may be checked.
    /// </summary>
    public void ShowUI(OnAnimationCompleted callback)
    {
        InitMediator();

        _commanderSelection.transform.localPosition = Vector3.zero;
        _hoverObject.gameObject.SetActive(false);
        _defenseScreenMediator.RefreshDistictAssignments();

        foreach (HUDCommanderStatusButton button in _commanderSelection.GetCommanderButtons()) {

            // Removing the handler before adding it keeps repeated shows from attaching
            // CommanderBarButtonOnPress more than once.
            button.EventListener.onPress -= CommanderBarButtonOnPress;
            button.EventListener.onPress += CommanderBarButtonOnPress;
        }

        _commanderSelection.OverrideScreenSize = true;
        _commanderSelection.TriggerDummyScreenChangeEvent();
        _commanderSelection.SelectValidDefenseCommander();

        NotifyIncomingAttackDataChanged();

        if (_openIncomingAttacks) {

            _showAttacksButton.gameObject.SetActive(true);
            _openIncomingAttacks = false;

            _showAttacksButton.GetComponent<RadioButton>().isChecked = true;
        }

        // With an empty roster, an alert is shown whose confirm action hides this screen.
        if (CommanderService.IsRosterEmpty()) {

            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("error_empty_roster_title"), L10NUtils.Localize("error_empty_roster_body"),
                                delegate(Alert.Action action) {
                                     ClientSingleton.Instance.UIStateManager.HideUI(gameObject);
                                 });
        }

        _spinner.ShowSpinner = false;

        _watchtowerLabel.text = SettlementService.GetWatchTowerLevel().ToString();
    }

    /// <summary>
    /// Called with null at the start of HideUI, if set.
    /// </summary>
    public TweenGroup.AllTweensCompleted SecondaryHideCallback { get; set; }

    /// <summary>
    /// Calls the secondary callback, then the subscription method with true, then drops the
    /// mediator; after this Update skips everything that needs the mediator.
    /// </summary>
    public void HideUI(OnAnimationCompleted callback)
    {
        if (SecondaryHideCallback != null) {

            SecondaryHideCallback(null);
        }

        if (_commanderSelection != null) {

            _commanderSelection.SuscribeCommanderSelect(OnCommanderSelected, true);
        }

        DestroyMediator();
    }
}
