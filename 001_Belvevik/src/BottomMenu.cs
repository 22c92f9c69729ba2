/*
 * Base behaviour for a radial menu that tweens in and out and tracks a RadialState. Appear and
 * Dismiss play a sound, run the TweenGroup and hook its finish event. The finish handlers settle
 * the state, fire the appeared or dismissed callback and refresh the center icon collider.
 * Selection goes through SelectSegment; every other change goes through SetState, which notifies
 * the registered listener. Subclasses supply segment ids, sprites and SegmentsLoaded, and
 * SetupMenu wires zoom scaling and the popout-closing listener.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI.Widget.API;
using Belvevik.Shared.Utility;
using UnityEngine;

[RequireComponent(typeof(TweenGroup))]
public abstract class BottomMenu : MonoBehaviour, IRadialMenu {
    public UISprite _centerIcon;
    public GameObject _segmentHolder;
    public string _appearClipName;
    public string _dismissClipName;

    public bool _scaleWithZoom = true;

    private TweenGroup _tweenGroup;
    private AudioClip _dismissClip;
    private AudioClip _appearClip;

    /// <summary>
    /// Multicast delegate that SetState invokes after each real state change.
    /// </summary>
    private OnStateChanged _stateListener;
    /// <summary>
    /// One-shot flag: Dismissed skips the dismissed callback once, then resets it.
    /// </summary>
    private bool _silentDismiss;

    protected List<RadialSegment> _segments;
    protected float _zoomMaxLimt;
    protected IShowable _currentPopout;

    protected OnMenuPressed menuPressedHandler;
    protected OnRadialAppeared radialAppearedHandler;
    protected OnRadialDismissed radialDismissedHandler;

    protected PanZoom _panZoom;
    private BoxCollider _centerIconBoxCollider;

    public List<RadialSegment> GetSegments() {
        return _segments;
    }

    protected RadialSegment _selectedSegment;
    public RadialSegment SelectedSegment {
        get { return _selectedSegment; }
    }

    public int SegmentCount() {
        if (_segments != null) {
            return _segments.Count;
        }
        return 0;
    }

    protected string _menuId;
    public string MenuId {
        get { return _menuId; }
    }

    public RadialState _state;

    public void SetSilentDismissal(bool silent) { 
        _silentDismiss = silent;
    }

    public RadialState GetState() {
        return _state;
    }

    public virtual IRadialFooter GetFooter() {
        return null;
    }

    /// <summary>
    /// Re-enables and unchecks the previous segment before checking and locking the new one, so at
    /// most one segment is selected. It writes _state directly and does not notify the state
    /// listener.
    /// </summary>
    public void SelectSegment(RadialSegment segment) {
        if (_selectedSegment != null) {
            _selectedSegment.InteractionEnabled = true;
            _selectedSegment.isChecked = false;

            _selectedSegment = null;
        }

        if (segment != null) {
            _state = RadialState.kAppearedSegmentSelected;
            _selectedSegment = segment;
            _selectedSegment.isChecked = true;
            _selectedSegment.InteractionEnabled = false;
        } else {
            _state = RadialState.kAppearedNoSegmentSelected;
        }
    }

    public void SetState(RadialState state) {
        if (state == RadialState.kAppearedSegmentSelected) {
            // The selected state needs a segment, so it can only be entered through SelectSegment.
            throw new System.NotSupportedException(" Use set SelectedSegment instead");
        }

        // Repeating the current state does nothing and fires no listener.
        if (_state == state) {
            return;
        }

        switch (state) {
            case RadialState.kAppearing: {
                    _segmentHolder.SetActive(true);
                    break;
                }
            case RadialState.kDismissing: {
                    _segmentHolder.SetActive(true);
                    SelectSegment(null);
                    break;
                }
            case RadialState.kAppearedNoSegmentSelected: {
                    _segmentHolder.SetActive(true);
                    SelectSegment(null);
                    break;
                }
            case RadialState.kAppearedSegmentSelected: {
                    //SelectSegment called to enter this state
                    break;
                }
            case RadialState.kDismissed: {
                    _segmentHolder.SetActive(false);
                    break;
                }
        }

        // This assignment comes after the switch because SelectSegment(null) sets _state to the
        // no-selection state. Here it is overwritten with the requested state, e.g. kDismissing.
        _state = state;
        if (_stateListener != null) {
            _stateListener(_state);
        }
    }

    public void AddStateListener(OnStateChanged listener, bool preRemove = true) {
        if (preRemove) {
            // Removing first means a listener added twice is still called only once.
            _stateListener -= listener;
        }
        _stateListener += listener;
    }

    public virtual void EnableInteraction(bool enable, bool showSpinner) {
    }

    private void InitAudioClips() {
        // Both clips load together, gated on the appear clip only. If that clip failed to load,
        // each later call tries both again.
        if (_appearClip == null) {
            _appearClip = ClientSingleton.Instance.AssetBundleManager.LoadAsset(_appearClipName, typeof(AudioClip)) as AudioClip;
            _dismissClip = ClientSingleton.Instance.AssetBundleManager.LoadAsset(_dismissClipName, typeof(AudioClip)) as AudioClip;
        }
    }

    public virtual bool IsVisible() {
        var state = GetState();
        // kAppearing counts as visible; kDismissing does not.
        return state == RadialState.kAppearing
            || state == RadialState.kAppearedNoSegmentSelected
            || state == RadialState.kAppearedSegmentSelected;
    }

    protected virtual void Appeared() {
        SetState(RadialState.kAppearedNoSegmentSelected);
        if (radialAppearedHandler != null) {
            radialAppearedHandler();
        }
    }

    protected virtual void Dismissed() {
        SetState(RadialState.kDismissed);
        // When silent, the state still becomes kDismissed; only the callback is skipped.
        if (radialDismissedHandler != null && !_silentDismiss) {
            radialDismissedHandler();
        }
        _silentDismiss = false;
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
        if (_centerIconBoxCollider == null) {
            _centerIconBoxCollider = GetComponent<BoxCollider>();
        }
        // The collider is enabled only while the center icon's alpha is exactly 1.
        _centerIconBoxCollider.enabled = _centerIcon.alpha == 1f;
    }

    public void AttachTweenGroupComponent() {
        if (_tweenGroup == null) {
            _tweenGroup = gameObject.GetComponent<TweenGroup>();
        }
    }

    public virtual void Appear() {
        // Runs only from the enum's zero value, so calling Appear again while appearing or
        // appeared does nothing.
        if (_state == 0) {
            SetState(RadialState.kAppearing);
            InitAudioClips();
            if (_appearClip != null) {
                ClientSingleton.Instance.AudioManager.PlaySound(_appearClip);
            }
            
            AttachTweenGroupComponent();
            _tweenGroup.enabled = true;
            // Clearing both finish handlers first leaves only AppearedAnimationFinished attached
            // for this tween.
            _tweenGroup.onFinished -= DismissedAnimationFinished;
            _tweenGroup.onFinished -= AppearedAnimationFinished;
            _tweenGroup.onFinished += AppearedAnimationFinished;
            _tweenGroup.Play(true);

            //set z depth to create space for necessary popouts
            Vector3 pos = gameObject.transform.localPosition;
            pos.z = -20;
            gameObject.transform.localPosition = pos;
        }
    }

    public virtual void Dismiss() {
        // Only an appeared menu can be dismissed; calls during kAppearing or kDismissing are
        // ignored.
        if (_state == RadialState.kAppearedNoSegmentSelected
                || _state == RadialState.kAppearedSegmentSelected) {
            SetState(RadialState.kDismissing);
            InitAudioClips();
            if (_dismissClip != null) {
                ClientSingleton.Instance.AudioManager.PlaySound(_dismissClip);
            }
            
            AttachTweenGroupComponent();
            _tweenGroup.enabled = true;
            _tweenGroup.onFinished -= AppearedAnimationFinished;
            _tweenGroup.onFinished -= DismissedAnimationFinished;
            _tweenGroup.onFinished += DismissedAnimationFinished;
            _tweenGroup.Play(false);

            // Resets x, y and z to zero, undoing the z of -20 set in Appear.
            gameObject.transform.localPosition = Vector3.zero;
        }
    }

    protected RadialSegment[] CreateSegments(int count, string[] ids, string[] sprites) {
        var segments = new RadialSegment[count];
        for (int i = 0; i < count; i++) {
            // Prefabs are looked up by count and index, e.g. count 3 loads radialSegment_3_0
            // through radialSegment_3_2. ids and sprites need at least count entries.
            GameObject go = Utilities.InstantiatePrefab("radialSegment_" + count + "_" + i);
            RadialSegment segment = go.GetComponentInChildren<RadialSegment>();
            segment.Setup(ids[i], i, sprites[i], false, _segmentHolder.transform, true, false);
            segments[i] = segment;
        }
        return segments;
    }

    protected void CorrectZoom(float sceneZoom) {
        if (_scaleWithZoom && _panZoom != null) {
            _zoomMaxLimt = 1f;
            // Scale is the inverse of zoom on x and y: a zoom of 2 gives a scale of 0.5, 0.5, 1.
            transform.localScale = new Vector3(_zoomMaxLimt / sceneZoom, _zoomMaxLimt / sceneZoom, 1f);
        }

        // A zoom change closes a menu that is open with no segment selected, whether or not
        // _scaleWithZoom is set.
        if (_state == RadialState.kAppearedNoSegmentSelected) {
            Dismiss();
        }
    }

    protected abstract string[] GetSegmentIds();

    protected abstract string[] GetSegmentSprites();

    protected virtual void RadialStateChanged(RadialState state) {
        if (state == RadialState.kDismissing) {
            DismissCurrentPopout();
        }
    }

    protected void DismissCurrentPopout() {
        if (_currentPopout != null) {
            // DestroyPopout is registered as the hide-complete callback before Hide is called.
            _currentPopout.RegisterHideCompleteCallback(DestroyPopout, true);
            _currentPopout.Hide();
        }
    }

    protected virtual void DestroyPopout(ShowableWidget popout) {
        bool currentPopoutDestroyed = false;

        // Casting to object compares plain references, bypassing UnityEngine.Object's overloaded
        // equality. The match is taken before Destroy runs.
        if ((object)popout == (object)_currentPopout) {
            currentPopoutDestroyed = true;
        }

        if (popout != null) {
            Destroy(popout.gameObject);
        }

        if (currentPopoutDestroyed) {
            // Only destroying the current popout clears the selection and the reference; other
            // popouts are destroyed without touching state.
            if (_state == RadialState.kAppearedSegmentSelected) {
                SelectSegment(null);
            }
            _currentPopout = null;
        }
    }

    public void NotImplementedCallBack(Alert.Action action) {
        SelectSegment(null);
    }

    protected void NotImplemented(RadialSegment segment) {
        DismissCurrentPopout();
        SelectSegment(null);
    }

    public void SetMenuPressedHandler( OnMenuPressed handler ) {
        menuPressedHandler = handler;
    }

    protected virtual void OnPress() {
        if (menuPressedHandler != null) {
            menuPressedHandler();
        }
    }

    protected void PopoutFinished(ShowableWidget widget) {
        DestroyPopout(widget);
    }

    abstract protected void SegmentsLoaded(List<RadialSegment> segments);

    public virtual void SetupMenu(string menuId, string centerIconSpriteName) {
        _menuId = menuId;
        Utilities.ChangeSprite(_centerIcon, centerIconSpriteName);
        SegmentsLoaded(_segments);
        
        if (_scaleWithZoom) {
            // Needs a GameObject tagged BackgroundTouch that carries a PanZoom. The -=/+= pair
            // keeps one zoom subscription if SetupMenu runs again, and the immediate CorrectZoom
            // applies the current zoom.
            _panZoom = GameObject.FindGameObjectWithTag("BackgroundTouch").GetComponent<PanZoom>();
            _panZoom.OnZoomValueChanged -= CorrectZoom;
            _panZoom.OnZoomValueChanged += CorrectZoom;
            CorrectZoom(_panZoom.GetZoom());
        }

        // With the default preRemove, repeated setup still registers RadialStateChanged once; it
        // closes the current popout when dismissing starts.
        AddStateListener(RadialStateChanged);
    }

    public void SetRadialAppearedHandler( OnRadialAppeared handler ) {
        radialAppearedHandler = handler;
    }

    public void SetRadialDismissedHandler( OnRadialDismissed handler ) {
        radialDismissedHandler = handler;
    }

     public void DismissPopout() {
        DismissCurrentPopout();
    }

    public bool IsPopoutActive() {
        // A popout counts as active only while one is assigned and reports Shown.
        if (_currentPopout != null && _currentPopout.Shown) {
            return true;
        }
        return false;
    }
}
