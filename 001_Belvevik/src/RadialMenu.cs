/*
 * Base for a radial menu of segments around a center icon, animated in and out by the TweenGroup
 * required on the same object. SetState moves through Dismissed, Appearing,
 * AppearedNoSegmentSelected, Dismissing and back to Dismissed; the two settled states are entered
 * from the tween group's finish callback, and SelectSegment switches between the two appeared
 * states. SetupMenu must run first: it builds _segments, which appeared and dismissing states
 * iterate over, wires segment presses to SelectSegment and registers the listener that hides the
 * popout on dismissal. Subclasses supply segment ids and sprites and react when segments load.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI.Widget.API;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

[RequireComponent(typeof(TweenGroup))]
public abstract class RadialMenu : MonoBehaviour, IRadialMenu {

    public bool _scaleWithZoom = true;
    public UISprite _centerIcon;
    public GameObject _segmentHolder;

    public string _appearClipName;
    public string _dismissClipName;

    private TweenGroup _tweenGroup;
    private AudioClip _dismissClip;
    private AudioClip _appearClip;

    private OnStateChanged _stateListener;

    /// <summary>
    /// Kept across SetupMenu calls while the number of ids stays the same; rebuilt otherwise.
    /// </summary>
    protected List<RadialSegment> _segments;
    /// <summary>
    /// Copied from PanZoom in SetupMenu; CorrectZoom divides it by the scene zoom.
    /// </summary>
    protected float _zoomMaxLimt;

    /// <summary>
    /// Compared by reference in DestroyPopout to decide whether the selection is cleared with it.
    /// </summary>
    protected IShowable _currentPopout;

    protected OnMenuPressed menuPressedHandler;
    protected OnRadialAppeared radialAppearedHandler;
    protected OnRadialDismissed radialDismissedHandler;

    private BoxCollider _centerIconBoxCollider;
    protected RadialSegment _selectedSegment;
    protected string _menuId;
    /// <summary>
    /// SelectSegment writes this directly; only SetState notifies the state listener.
    /// </summary>
    public RadialState _state;


    // Must be implemented by subclasses.
    protected abstract string[] GetSegmentIds();
    protected abstract string[] GetSegmentSprites();
    protected abstract void SegmentsLoaded(List<RadialSegment> segments);

    public List<RadialSegment> GetSegments() {
        return _segments;
    }

    public RadialSegment SelectedSegment{
        get{ return _selectedSegment;}
    }

    public int SegmentCount() {
        if (_segments != null) {
            return _segments.Count;
        } else {
            return 0;
        }
    }
    public string MenuId{
        get{return _menuId;}
    }




    public RadialState GetState() {
        return _state;
    }

    public virtual IRadialFooter GetFooter() {
        return null;
    }

    public void SelectSegment(RadialSegment segment) {
        // The previous segment is unchecked and made interactive again before any new choice, so
        // at most one segment is checked.
        if (_selectedSegment != null) {
            _selectedSegment.InteractionEnabled = true;
            _selectedSegment.isChecked = false;
            _selectedSegment = null;
        }
        if (segment != null) {
            _state = RadialState.kAppearedSegmentSelected;
            _selectedSegment = segment;
            _selectedSegment.isChecked = true;
            // The chosen segment is checked with interaction off until another selection, or a
            // null one, releases it.
            _selectedSegment.InteractionEnabled = false;
        } else {
            // Null clears the selection and sets the no-selection state without notifying the
            // listener.
            _state = RadialState.kAppearedNoSegmentSelected;
        }
    }

    public void SetState(RadialState state) {
        if (state == RadialState.kAppearedSegmentSelected) {
            // The selected state needs a segment, which SetState cannot supply, so only
            // SelectSegment enters it.
            throw new NotSupportedException(" Use set SelectedSegment instead");
        }
		
        // A request for the current state does nothing and notifies no one.
        if (_state != state) {
            switch (state) {
                case RadialState.kAppearing:
                    _segmentHolder.SetActive(true);
                    break;
                case RadialState.kDismissing:
                    _segmentHolder.SetActive(true); // Not false since the animation goes to dismissedAnimationFinished and setActive(false) only happens there.
                    SelectSegment(null);
                    // While dismissing no segment can be pressed; entering the no-selection state
                    // turns them all back on.
                    foreach (RadialSegment segment in _segments) {
                        segment.InteractionEnabled = false;
                    }
                    break;
                case RadialState.kAppearedNoSegmentSelected:
                    _segmentHolder.SetActive(true);
                    SelectSegment(null);
                    foreach (RadialSegment segment in _segments) {
                        segment.InteractionEnabled = true;
                    }
                    break;
                case RadialState.kAppearedSegmentSelected:
                    break;
                case RadialState.kDismissed:
                    _segmentHolder.SetActive(false);
                    break;
            }
            // Stored before the listener runs, so a listener calling GetState sees the new value.
            _state = state;
            if(_stateListener!=null){
                _stateListener(_state);
            }
        }
    }

    /// <summary>
    /// With preRemove, adding the same method again, as on each SetupMenu call, does not stack it.
    /// </summary>
    public void AddStateListener(OnStateChanged listener, bool preRemove = true) {
        if (preRemove) {
            _stateListener -= listener;
        }
        _stateListener += listener;
    }

    public virtual void EnableInteraction(bool enable, bool showSpinner) {
    }

    private void InitAudioClips() {
        // Both clips load together on first use; a clip that fails to load stays null and is
        // skipped when playing, and a null appear clip makes both reload on the next call.
        if (_appearClip == null) {
            _appearClip = ClientSingleton.Instance.AssetBundleManager.LoadAsset(_appearClipName, typeof(AudioClip)) as AudioClip;
            _dismissClip = ClientSingleton.Instance.AssetBundleManager.LoadAsset(_dismissClipName, typeof(AudioClip)) as AudioClip;
        }
    }

    public virtual bool IsVisible() {
        RadialState currentState = GetState();
        // Appearing already counts as visible, while dismissing does not.
        if(currentState == RadialState.kAppearing ||currentState == RadialState.kAppearedNoSegmentSelected ||currentState == RadialState.kAppearedSegmentSelected ){
            return true;
        } 
        return false;
    }

    /// <summary>
    /// Entered from the appear tween's finish; the state is set before the subclass handler runs.
    /// </summary>
    protected virtual void Appeared() {
        SetState(RadialState.kAppearedNoSegmentSelected);
        if (radialAppearedHandler != null) {
            radialAppearedHandler();
        }
    }

    protected virtual void Dismissed() {
        SetState(RadialState.kDismissed);
        if (radialDismissedHandler != null) {
            radialDismissedHandler();
        }
    }

    public void DismissedAnimationFinished(MonoBehaviour tweenGroup) {
        Dismissed();
        RebuildBoxCollider();
    }

    public void AppearedAnimationFinished(MonoBehaviour tweenGroup) {
        Appeared();
        RebuildBoxCollider();
    }

    public void RebuildBoxCollider() {
        if(_centerIconBoxCollider == null){
            _centerIconBoxCollider = (BoxCollider)GetComponent<BoxCollider>();
        }
        // Size on x and y is the center icon's scale times its parent's, e.g. parent 2 and icon
        // 0.5 give 1; z stays 1.
        Vector3 newSize = new Vector3(_centerIcon.transform.parent.localScale.x*_centerIcon.transform.localScale.x,_centerIcon.transform.parent.localScale.y*_centerIcon.transform.localScale.y,1);

        _centerIconBoxCollider.size = newSize;
    }
    public void AttachTweenGroupComponent() {
        if(_tweenGroup==null){
            _tweenGroup = gameObject.GetComponent<TweenGroup>();
        }
    }

    public virtual void Appear() {
        // Only a fully dismissed menu can appear; calls while appearing, appeared or dismissing
        // are ignored.
        if (_state == RadialState.kDismissed) {
            SetState(RadialState.kAppearing);
            InitAudioClips();
            if (_appearClip != null) {
                ClientSingleton.Instance.AudioManager.PlaySound(_appearClip);
            }
			AttachTweenGroupComponent ();
            _tweenGroup.enabled = true;
            // Both finish handlers are removed first so an unfinished dismiss cannot fire
            // DismissedAnimationFinished after this appear.
            _tweenGroup.onFinished -= this.DismissedAnimationFinished;
            _tweenGroup.onFinished -= this.AppearedAnimationFinished;
            _tweenGroup.onFinished += this.AppearedAnimationFinished;
            _tweenGroup.Play(true);

            // Can't touch the radial menu buttons because they are behind other scenery
            Vector3 localPos = gameObject.transform.localPosition;
            // Dismiss later resets the whole local position to zero, not just z.
            localPos.z = -20;
            gameObject.transform.localPosition = localPos;
        }
    }

    public virtual void Dismiss() {
        // Only a settled, appeared menu dismisses; a call during the appear tween is ignored.
        if (_state == RadialState.kAppearedNoSegmentSelected || _state == RadialState.kAppearedSegmentSelected) {
            // The object is reactivated if hidden so the reverse tweens can play on it.
            if (!gameObject.activeSelf) {
                gameObject.SetActive(true);
            }
            SetState(RadialState.kDismissing);
            InitAudioClips();
            if (_dismissClip != null) {
                ClientSingleton.Instance.AudioManager.PlaySound(_dismissClip);
            }
			AttachTweenGroupComponent ();
            _tweenGroup.enabled = true;
            _tweenGroup.onFinished -= this.AppearedAnimationFinished;
            _tweenGroup.onFinished -= this.DismissedAnimationFinished;
            _tweenGroup.onFinished += this.DismissedAnimationFinished;
            _tweenGroup.Play(false);

            gameObject.transform.localPosition = Vector3.zero;
        }
    }


    protected RadialSegment[] CreateSegments(int count, string[] ids, string[] sprites) {
        RadialSegment[] segmentList = new RadialSegment[count];
        // Existing children are destroyed first, so segments are always built from scratch.
        Utilities.DestroyChildren(_segmentHolder);
        for (int i = 0; i < count; i++) {
            // Prefab names carry total and index: count 3 loads radialSegment_3_0,
            // radialSegment_3_1 and radialSegment_3_2, and ids and sprites need at least count
            // entries.
            GameObject prefab = Utilities.InstantiatePrefab("radialSegment_" + count + "_" + i);
            RadialSegment segment = prefab.GetComponentInChildren<RadialSegment>();
            segment.Setup(ids[i], i, sprites[i], false, _segmentHolder.transform, true, false);
            segmentList[i] = segment;
        }
        return segmentList;
    }

    protected void CorrectZoom(float sceneZoom) {
        if (_scaleWithZoom) {
            // Scale is limit / zoom on x and y, e.g. 3 / 1.5 = 2.
            transform.localScale = new Vector3(_zoomMaxLimt / sceneZoom, _zoomMaxLimt / sceneZoom, 1);
        }
    }

    /// <summary>
    /// Registered by SetupMenu, so starting a dismissal also hides the open popout.
    /// </summary>
    protected virtual void RadialStateChanged(RadialState state) {
        if (state == RadialState.kDismissing) {
            DismissCurrentPopout();
        }
    }

    protected virtual void DismissCurrentPopout() {
        if (_currentPopout != null) {
            // The popout is destroyed once its hide completes, not immediately.
            _currentPopout.RegisterHideCompleteCallback(DestroyPopout, true);
            _currentPopout.Hide();
        }
    }

    protected void DestroyPopout(ShowableWidget popout) {
        bool shouldClearSegment = false;
        // The reference comparison lets a popout other than the current one be destroyed without
        // touching selection or _currentPopout.
        if ((object)popout == _currentPopout) {
            shouldClearSegment = true;
        }

        if (popout != null) {
            Destroy(popout.gameObject);
        }

        if (shouldClearSegment) {
            // Selection is cleared only if a segment is still selected, for instance not after a
            // dismissal already cleared it.
            if (_state == RadialState.kAppearedSegmentSelected) {
                SelectSegment(null);
            }
            _currentPopout = null;
        }
    }

    public  void NotImplementedCallBack(Alert.Action action) {
        SelectSegment(null);
    }

    /// <summary>
    /// These handlers close the popout, clear the selection and show a confirm-only alert; only the
    /// alert text differs.
    /// </summary>
    protected void NotImplemented(RadialSegment segment) {
        DismissCurrentPopout();
        SelectSegment(null);
        Utilities.ShowAlert(Alert.AlertType.confirmOnly, "Feature Unfinished", "Coming Soon!");
    }

    protected void CannotAttackLevelRange(RadialSegment segment){
        DismissCurrentPopout();
        SelectSegment(null);
        Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("map_cannot_attack"), L10NUtils.Localize("map_level_out_of_range"));
    }
    protected void CannotAttackOutOfDistanceRange(RadialSegment segment) {
        DismissCurrentPopout();
        SelectSegment(null);
        Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("map_cannot_attack"), L10NUtils.Localize("map_distance_out_of_range"));
    }
    protected void CannotAttackShielded(RadialSegment segment) {
        DismissCurrentPopout();
        SelectSegment(null);
        Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("map_cannot_attack"), L10NUtils.Localize("map_shieled"));
    }
    // INTERFACE Calls --------------------
    public void SetMenuPressedHandler(OnMenuPressed handler) {
        menuPressedHandler = handler;
    }
    // INTERFACE Calls end-----------------
    protected virtual void OnMouseUpAsButton() {
        // Center clicks go to the single handler set by SetMenuPressedHandler; setting a new one
        // replaces the old.
        if (menuPressedHandler != null) {
            menuPressedHandler();
        }
    }

    protected void PopoutFinished(ShowableWidget widget) {
        DestroyPopout(widget);
    }

    public virtual void SetupMenu(string menuId, string centerIconSpriteName) {
        _menuId = menuId;
        string[] segmentIds = GetSegmentIds();

        // A matching count keeps existing segments and their sprites even if the ids changed.
        if (_segments == null || _segments.Count != segmentIds.Length) {
            RadialSegment[] data = CreateSegments(segmentIds.Length, segmentIds, GetSegmentSprites());
            _segments = new List<RadialSegment>(data);
        }
        foreach (RadialSegment segment in _segments) {
            segment.pressedOn -= SelectSegment; // Enforce invarient count segment listeners.
            segment.pressedOn += SelectSegment;
        }
        // The subclass hook runs after press wiring and before zoom setup.
        SegmentsLoaded(_segments);

        if (_scaleWithZoom) {
            // Uses the first PanZoom found in the scene, applies the scale immediately and again
            // on each zoom change.
            PanZoom panZoom = (PanZoom)FindObjectOfType(typeof(PanZoom));
            _zoomMaxLimt = panZoom._zoomMaxLimt;
            panZoom.OnZoomValueChanged -= this.CorrectZoom;
            panZoom.OnZoomValueChanged += this.CorrectZoom;
            CorrectZoom(panZoom.GetZoom());
        }

        // The default preRemove keeps RadialStateChanged from stacking across repeated SetupMenu
        // calls.
        AddStateListener(RadialStateChanged);

    }

    public void SetRadialAppearedHandler(OnRadialAppeared handler) {
        radialAppearedHandler = handler;
    }

    public void SetRadialDismissedHandler(OnRadialDismissed handler) {
        radialDismissedHandler = handler;
    }

    public void DismissPopout() {
        DismissCurrentPopout();
    }

    public bool IsPopoutActive() {
        if (_currentPopout != null) {
            // A popout that exists but is not shown counts as inactive.
            if (_currentPopout.Shown) {
                return true;
            }
        }
        return false;
    }
}
