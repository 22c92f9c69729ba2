/*
 * Runs the drag-and-drop overlay in which the player moves workers between an idle pool and rows
 * of district slots. Start builds ten slot objects for each district. ToggleOverlay plays the
 * tween group to show or hide the overlay, pulls model state through the DragWorkersMediator, and
 * locks camera panning and zooming while the overlay is shown. A press picks up a worker from the
 * nearest holder, and the release drops it on the nearest district; if that district refuses it,
 * the worker goes back to its source. Each frame Update moves the dragged icon, previews
 * production for the hovered district, and submits allocations after two seconds pass without a
 * press or drag.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Settlement.Events;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class WorkerSettlementManager : MediatedUi
{
    public SettlementManager _settlementManager;
    private BoxCollider _touchCapture;
    public List<WorkerSlots> _districts;
    public List<GameObject> _districtSlotHolders;
    public GameObject _idlePool;

    public SettlementTouchCapture _panZoom;
    public GameObject _overlayTexture;
    public UISprite _cursor;
    private TweenGroup _tweenGroup;

    public GameObject _workerSlotPrefab;

    public UILabel _idleWorkerLabel;
    public UILabel _foodPerHour;
    public UILabel _timberPerHour;
    public UILabel _stonePerHour;
    public UILabel _orePerHour;
    public UISprite _workerStack;
    public UISprite _workerOne;

    public GameObject _tutorialArrow;
    public GameObject _tutorialHighlight;

    public UIImageButton _closeButton;

    /// <summary>
    /// Seconds of quiet needed before Update auto-saves. _saveTimer counts down from this value and
    /// is reset to it on every press, every frame with a drag and every save.
    /// </summary>
    private float _saveDelay = 2f;
    private float _saveTimer = 2f;

    private bool _isOverlayActive = false;

    private UIPanel _panel;

    /// <summary>
    /// Temporary worker icon that follows the touch. It is non-null exactly while a drag is in
    /// progress, which IsDragging reports.
    /// </summary>
    private GameObject _drag;
    private Transform _idleIconHolder;
    /// <summary>
    /// Set when a drag ends and cleared by SaveWorkers. Both the auto-save and hiding the overlay
    /// save only while it is set.
    /// </summary>
    private bool _somethingChanged = false;

    /// <summary>
    /// Maps district ids to their per-hour production labels. It is filled in Awoken, and districts
    /// missing from it get no production text.
    /// </summary>
    private Dictionary<string, UILabel> _labelProductionDict = new Dictionary<string, UILabel>();

    /// <summary>
    /// When set, the next Update with the overlay shown pulls state from the mediator and then
    /// clears the flag.
    /// </summary>
    private bool _updateThisFrame = false;
    
    /// <summary>
    /// District the dragged worker was taken from, or null when it came from the idle pool. A
    /// refused drop puts the worker back here.
    /// </summary>
    private WorkerSlots _lastUsedWorkerSlot;
    /// <summary>
    /// Unassigned workers shown in the idle pool. The value comes from the model and is adjusted
    /// locally as workers are picked up or returned.
    /// </summary>
    private int _idleWorkerCount;

    /// <summary>
    /// Deferred toggle request, carried out by Update once the camera stops lerping.
    /// </summary>
    private bool _toggleWhenIdle = false;

    /// <summary>
    /// Mediator and view configuration.
    /// </summary>
    private void Start()
    {
        // The mediator is created and registered first, so later calls through _mediator such as
        // UpdateFromModel have a target.
        _mediator = new DragWorkersMediator(this);
        _mediator.RegisterEvents();

        _panel = gameObject.GetComponent<UIPanel>();
        _idleIconHolder = _workerOne.transform.parent;
        _touchCapture = gameObject.GetComponent<BoxCollider>();
        // The panel starts fully transparent; the tween group brings it in when the overlay is
        // turned on.
        gameObject.GetComponent<UIPanel>().alpha = 0f;

        _tweenGroup = gameObject.GetComponent<TweenGroup>();
        // TweenFinished runs after each show or hide animation to settle overlay visibility and
        // camera locks.
        _tweenGroup.onFinished += TweenFinished;

        foreach (WorkerSlots holder in _districts)
        {
            // Generate the worker slots for each district
            for (var i = 0; i < 10; i++)
            {
                // Exactly ten slots per district. UpdateFromModel indexes slots 0 through 9, so
                // this count must match.
                var rt = (GameObject)Instantiate(_workerSlotPrefab);
                // The object is parented first, then its scale and position are reset so the grid
                // decides where it sits.
                rt.transform.parent = holder._slotHolder.transform;
                rt.transform.localScale = new Vector3(1f, 1f, 1f);
                rt.transform.localPosition = Vector3.zero;
            }
            // Asks the grid to lay out the new children.
            holder._slotHolder.GetComponent<UIGrid>().repositionNow = true;
        }
    }

    protected override void Awoken()
    {
        // Dictionary.Add throws if two keys are equal. Only these four districts get production
        // labels.
        _labelProductionDict.Add(Utilities.DISTRICT_FOOD_PRODUCTION, _foodPerHour);
        _labelProductionDict.Add(Utilities.DISTRICT_TIMBER_PRODUCTION, _timberPerHour);
        _labelProductionDict.Add(Utilities.DISTRICT_STONE_PRODUCTION, _stonePerHour);
        _labelProductionDict.Add(Utilities.DISTRICT_ORE_PRODUCTION, _orePerHour);
    }

    string FormatProductionText(int numWorkers, string districtName)
    {
        // Takes the producer's rate for the given worker count, formats it as a localized number
        // and inserts it into the localized template. Update passes the count plus one to preview
        // a drop.
        return string.Format(
            L10NUtils.Localize("settlement_worker_panel"),
            L10NUtils.LocalizeNumber(ProducerService.GetProducer(districtName).CalculateProductionRate(numWorkers))
        );
    }

    public void ToggleWhenNotAnimatingCamera()
    {
        // Only records the request; Update performs the toggle once the pan/zoom camera is no
        // longer lerping.
        _toggleWhenIdle = true;
        _panZoom.IgnoreNextDismissal();
    }

    public void ToggleOverlay(bool onOff)
    {
        // A call with the current state returns at once, so tweens, saves and bar changes are not
        // run again.
        if (_isOverlayActive == onOff)
        {
            return;
        }

        if (!onOff)
        {
            //save changes on pan out & hide
            if (_somethingChanged)
            {
                SaveWorkers();
            }

            _settlementManager.DisableAllRadials(false, 0.5f);

            // Plays the tween in reverse. The overlay texture is hidden and pan/zoom unlocked in
            // TweenFinished once the tween ends.
            _tweenGroup.Play(false);
            _panZoom.IgnoreNextDismissal();

            // Building upgrade bars under the same parent become fully visible again, undoing the
            // show branch.
            var buildingBars = transform.parent.GetComponentsInChildren<BuildingUpgradeBar>();
            foreach (var bar in buildingBars)
            {
                bar._icon.alpha = 1f;
                bar._timeLabel.alpha = 1f;
                bar._titleLabel.alpha = 1f;
                bar._background.alpha = 1f;
                bar._progressImage.alpha = 1f;
            }
        }
        else
        {
            // The overlay is activated before the tween so it is visible while fading in, and the
            // slot states are refreshed from the model before they appear.
            _overlayTexture.gameObject.SetActive(true);
            ((DragWorkersMediator)_mediator).UpdateFromModel();
            _settlementManager.DisableAllRadials(true, 0.5f);

            _panZoom.PanToCenter();

            _tweenGroup.Play(true);
            // Pan and zoom are locked straight away; TweenFinished keeps them locked while the
            // overlay is active.
            _panZoom.AllowPanning = false;
            _panZoom.AllowZooming = false;

            // The stack icon shows for two or more idle workers and the single icon for one or
            // more. For example, one idle worker shows only the single icon.
            _workerStack.enabled = _idleWorkerCount >= 2;
            _workerOne.enabled = _idleWorkerCount > 0;

            // Building upgrade bars under the same parent are fully hidden while workers are being
            // assigned.
            var buildingBars = transform.parent.GetComponentsInChildren<BuildingUpgradeBar>();
            foreach (var bar in buildingBars)
            {
                bar._icon.alpha = 0f;
                bar._timeLabel.alpha = 0f;
                bar._titleLabel.alpha = 0f;
                bar._background.alpha = 0f;
                bar._progressImage.alpha = 0f;
            }
        }

        // The state is recorded last, and the touch collider is enabled only while the overlay is
        // shown.
        _isOverlayActive = onOff;
        _touchCapture.enabled = _isOverlayActive;
    }

    public bool IsDragging()
    {
        return _drag != null;
    }

    void TweenFinished(MonoBehaviour tweenGroup)
    {
        // Runs after either direction. After hiding, it deactivates the overlay texture and
        // unlocks panning and zooming; after showing, it keeps the texture on and both locked.
        _overlayTexture.gameObject.SetActive(_isOverlayActive);
        _panZoom.AllowPanning = !_isOverlayActive;
        _panZoom.AllowZooming = !_isOverlayActive;
    }


    Vector2 ToScreenSpace(Vector3 vec)
    {
        // Drops the z component, so positions are compared in the x/y plane only.
        return new Vector2(vec.x, vec.y);
    }

    GameObject GetClosestObject(List<GameObject> list, Vector2 pos)
    {
        // Linear scan by squared distance, which gives the same order as true distance without a
        // square root. The list must not be empty because list[0] is read first, and a tie keeps
        // the earlier entry because the comparison is strict.
        var distance = float.MaxValue;
        var closest = list[0];
        foreach (var obj in list)
        {
            var mag = (pos - ToScreenSpace(obj.transform.position)).sqrMagnitude;
            if (mag < distance)
            {
                closest = obj;
                distance = mag;
            }
        }
        return closest;
    }

    Vector2 GetLastTouchPos()
    {
        // Scales the last touch position by the input scale, the same units used for the
        // screen-centre offset.
        return Utilities.GetInputScale() * UICamera.lastTouchPosition;
    }

    void Update()
    {
        // A deferred toggle waits until the camera stops lerping, then flips the overlay and
        // clears the request.
        if (_toggleWhenIdle && !_panZoom.IsLerping())
        {
            ToggleOverlay(!_isOverlayActive);
            _toggleWhenIdle = false;
        }

        if (_isOverlayActive)
        {
            if (_updateThisFrame)
            {
                ((DragWorkersMediator)_mediator).UpdateFromModel();
                _updateThisFrame = false;
            }

            // Touch position relative to the screen centre in input-scaled units. For example, a
            // touch at (600, 400) on a 1000x600 screen with scale 1 gives (100, 100, 0).
            Vector3 worldSpaceLocalScale = GetLastTouchPos() - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f) * Utilities.GetInputScale();

            foreach (var district in _districts)
            {
                // Hover highlights fade at four alpha units per second, so a full highlight is
                // gone in a quarter second unless a drag keeps resetting it to 1.
                district._hoverTexture.alpha = Mathf.Clamp01(district._hoverTexture.alpha - Time.deltaTime * 4f);
                // This shrinks the idle icon holder toward scale 1. Because it sits inside the
                // district loop, it is applied once per district each frame.
                _idleIconHolder.transform.localScale = Mathf.Max(_idleIconHolder.transform.localScale.x - Time.deltaTime, 1f) * new Vector3(1f, 1f, 1f);
                // A highlight is hidden once it has fully faded.
                district._hoverTexture.enabled = !(district._hoverTexture.alpha == 0);
            }

            // Counts down and is clamped to the range 0 to _saveDelay; zero means enough quiet
            // time has passed to save.
            _saveTimer = Mathf.Clamp(_saveTimer - Time.deltaTime, 0f, _saveDelay);

            GameObject highlightSlot = null;

            if (_drag)
            {
                // Every frame with a drag restarts the quiet period, so no save happens mid-drag.
                _saveTimer = _saveDelay;

                // The dragged icon follows the touch in the cursor parent's local space.
                _drag.transform.localPosition = new Vector3(worldSpaceLocalScale.x, worldSpaceLocalScale.y, worldSpaceLocalScale.z);

                // The district slot row nearest the touch is set to full hover alpha; the fade
                // above lowers it once the drag moves away.
                highlightSlot = GetClosestObject(_districtSlotHolders, _cursor.transform.parent.TransformPoint(worldSpaceLocalScale));
                highlightSlot.transform.parent.GetComponent<WorkerSlots>()._hoverTexture.alpha = 1f;
            }

            WorkerSlots highlightDistrict = null;
            if (highlightSlot)
            {
                highlightDistrict = highlightSlot.transform.parent.GetComponent<WorkerSlots>();
            }

            // Worker counts are re-read from slot states every frame, and the hovered district
            // previews its rate with one extra worker.
            foreach (var district in _districts)
            {
                district.GetWorkerInfo();

                // Only districts with a production label are updated, and only while a
                // ProducerService is present.
                if (_labelProductionDict.ContainsKey(district._districtID) && ProducerService != null)
                {
                    int amt = district.GetWorkerCount();
                    if (highlightDistrict == district)
                    {
                        amt++;
                    }
                    _labelProductionDict[district._districtID].text = FormatProductionText(amt, district._districtID);
                }
            }

            // Auto-save fires only when a drop has changed something, the quiet timer has run out
            // and no drag is active.
            if (_somethingChanged && _saveTimer == 0f && !_drag)
            {
                SaveWorkers();
            }
        }
    }

    void SaveWorkers()
    {
        // Collects each district's id and current worker count, freshly read from slot states, in
        // district list order.
        var allocs = new List<KeyValuePair<string, int>>(_districts.Count);
        foreach (var district in _districts)
        {
            district.GetWorkerInfo();
            allocs.Add(new KeyValuePair<string, int>(district._districtID, district.GetWorkerCount()));
        }

        // Sends the whole allocation to the mediator as a single event.
        DispatchToMediator(new SubmitSettlementWorkersChangedEvent(allocs));

        // Clearing the flag and resetting the timer keeps Update from saving the same state again.
        _somethingChanged = false;
        _saveTimer = _saveDelay;
    }

    public void UpdateFromModel(Dictionary<string, int> workerCaps, Dictionary<string, int> workerCounts, int availableWorkers, int population, int maxUnassigned, int populationCap)
    {
        foreach (var district in _districts)
        {
            // Both dictionaries must contain every district id, because indexing a missing key
            // throws.
            var unlocks = workerCaps[district._districtID];
            var workers = workerCounts[district._districtID];

            if (_labelProductionDict.ContainsKey(district._districtID) && ProducerService != null)
            {
                _labelProductionDict[district._districtID].text = FormatProductionText(workers, district._districtID);
            }

            var slots = district.GetSlots();
            // Slot states for unlocks U and workers W are decided in order: an index above U is
            // Unavailable, an index below W has a worker, an index below U is Empty, and index U
            // itself is Locked. For example, U=3 and W=2 give slots 0-1 HasWorker, 2 Empty, 3
            // Locked and 4-9 Unavailable. When U is 10 or more, no slot is Locked.
            for (var i = 0; i < 10; i++)
            {
                var slot = slots[i];
                if (i > unlocks)
                {
                    slot.SetSlotState(WorkerTeamSlot.SlotState.Unavailable);
                }
                else if (i < workers)
                {
                    slot.SetSlotState(WorkerTeamSlot.SlotState.HasWorker);
                }
                else if (i < unlocks)
                {
                    slot.SetSlotState(WorkerTeamSlot.SlotState.Empty);
                }
                else if (i == unlocks)
                {
                    slot.SetSlotState(WorkerTeamSlot.SlotState.Locked);
                }
            }


        }

        // Replaces any locally adjusted idle count with the model's value.
        _idleWorkerCount = availableWorkers;
        _idleWorkerLabel.text = "" + availableWorkers;
    }

    public void SuccessChangeToDistrictWorkers()
    {
    }


    void OnPress(bool pressed)
    {
        // Any press or release restarts the save timer.
        _saveTimer = _saveDelay;

        Vector3 worldSpaceLocalScale = GetLastTouchPos() - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f) * Utilities.GetInputScale();

        if (pressed && !_drag)
        {
            // The candidates are the idle pool plus every district row, and the one nearest the
            // touch becomes the pickup source.
            var holders = new List<GameObject>();
            holders.Add(_idlePool);
            holders.AddRange(_districtSlotHolders);

            Vector2 pos = ToScreenSpace(_cursor.transform.parent.TransformPoint(worldSpaceLocalScale));
            var closest = GetClosestObject(holders, pos);

            // Taking from a district removes its last worker; if it has none, the press is ignored
            // and no drag starts.
            if (closest != _idlePool)
            {
                //check if the worker is valid.
                if (!closest.transform.parent.GetComponent<WorkerSlots>().RemoveWorker())
                {
                    return;
                }
                _lastUsedWorkerSlot = closest.transform.parent.GetComponent<WorkerSlots>();
            }
            else
            {
                // Taking from the idle pool needs at least one idle worker. The count drops now
                // and is restored if the drop fails.
                if (_idleWorkerCount <= 0)
                {
                    return;
                }
                _lastUsedWorkerSlot = null;
                _idleWorkerCount--;
            }

            // The drag icon is a new slot prefab, enlarged 1.47 times and placed at the touch
            // under the cursor's parent.
            _drag = (GameObject)Instantiate(_workerSlotPrefab);
            _drag.transform.parent = _cursor.transform.parent;
            _drag.transform.localScale = new Vector3(1.47f, 1.47f, 1.47f);
            _drag.transform.localPosition = GetLastTouchPos() - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f) * Utilities.GetInputScale();
        }

        // On release only district rows are candidates, so a drop near the idle pool still lands
        // on the nearest district.
        if (!pressed && _drag)
        {
            //check if dropped onto district worker slots
            Vector2 pos = ToScreenSpace(_cursor.transform.parent.TransformPoint(worldSpaceLocalScale));
            var closest = GetClosestObject(_districtSlotHolders, pos);

            //check if the add is valid.
            if (!closest.transform.parent.GetComponent<WorkerSlots>().AddWorker())
            {
                // If the target district refuses the worker, it returns to the district it came
                // from, or to the idle count if it came from the pool.
                if (_lastUsedWorkerSlot)
                {
                    _lastUsedWorkerSlot.AddWorker();
                }
                else
                {
                    _idleWorkerCount++;
                }
            }

            // The drop counts as a change even when the worker went back to its source, which
            // schedules a save.
            Destroy(_drag);
            _somethingChanged = true;
        }

        // The idle label and icons refresh after every press or release, whether or not a drag
        // started.
        _idleWorkerLabel.text = "" + _idleWorkerCount;
        _workerStack.enabled = _idleWorkerCount >= 2;
        _workerOne.enabled = _idleWorkerCount > 0;
    }


}
