/*
 * Lays out one or two data columns side by side inside a map panel background, with a padding
 * divider between them, and animates the background width and container position to fit. Init, or
 * ShowUI using the args stored by InitUI, resets the panel, builds the ordered _widgets list by
 * alignment, registers data-received callbacks, and calls Resize. Resize starts the width and
 * position tweens and sets _isResizing. While that flag is set, data-ready callbacks only record
 * readiness; OnResizeFinished then shows columns that have data and spinners for those that do
 * not. AddExtraInfoWidget and RemoveExtraInfoWidget rebuild the list between two and three entries
 * and resize again.
 */
using System;
using System.Collections.Generic;

using Belvevik.Kotr.Services;

using UnityEngine;

using Belvevik.Shared.Utility;

/// <summary>
/// Keeps track of map panels that contains widgets that get added to it.
/// </summary>
public class MapBackgroundPanel : MonoBehaviour, Belvevik.StateManager.API.IUIManaged
{
    public enum ExtraInfoAlignment
    {
        APPEAR_ON_LEFT,
        APPEAR_ON_RIGHT
    }

    public enum BackgroundType
    {
        NORMAL,
        NORMAL_WITH_ARROW,
        WARNING,
        WARNING_WITH_ARROW
    }

    #region Private
    [SerializeField]
    private UISprite _bg;
    [SerializeField]
    private UISprite _icon;
    [SerializeField]
    private TweenWidth _resizeBgTween;
    [SerializeField]
    private TweenGroup _showHidePanelTween;
    [SerializeField]
    private PrefabInstantiator _belvevikContainerHolder;
    [SerializeField]
    private UISprite _mainSpinner;
    [SerializeField]
    private UISprite _extraInfoSpinner;
    [SerializeField]
    private UISprite _divider;
    [SerializeField]
    private UIGrid _spinnerGrid;
    [SerializeField]
    private UISprite _panelArrow;

    /// <summary>
    /// Side the extra column goes on. Awake and Reset set it back to APPEAR_ON_RIGHT, and
    /// AddExtraInfoWidget reads it to place a new column.
    /// </summary>
    private ExtraInfoAlignment _infoAlignment;
    private DigitWidgetContainer _container;
    /// <summary>
    /// Position tween added to the container holder in Awake. Resize retargets it each time so the
    /// container slides to minus half the new width.
    /// </summary>
    private TweenPosition _containerPosTween;

    private const string BG_TYPE_NORMAL = "panel_bg_standard";
    private const string BG_TYPE_WARNING = "panel_bg_warning";
    /// <summary>
    /// Background widths: one column, or two columns plus the divider. Resize picks between them by
    /// whether _widgets holds three entries.
    /// </summary>
    private const int ONE_COL_WIDTH = 300;
    private const int TWO_COL_WIDTH = 566;

    /// <summary>
    /// Padding size passed to AddPadding, forming the 3 by 140 gap between the two columns.
    /// </summary>
    private const int DIV_WIDTH = 3;
    private const int DIV_HEIGHT = 140;
    private const float TWEEN_DURATION = 0.5f;


    /// <summary>
    /// Ordered game objects handed to the container: either one column, or column, padding, column.
    /// A count of three is used throughout as the test for having an extra column.
    /// </summary>
    private List<GameObject> _widgets = new List<GameObject>(2);

    /// <summary>
    /// True from Resize until the background tween finishes. It keeps the ready callbacks from
    /// fading a column in mid-resize.
    /// </summary>
    private bool _isResizing;

    private WidgetData _mainWidget;
    private WidgetData _extraInfoWidget;
    /// <summary>
    /// Padding object between the columns, kept so RemoveExtraInfoWidget can take it out of the
    /// list and destroy it.
    /// </summary>
    private GameObject _padding;

    #endregion

    #region IUIManaged

    public string Id { get; set; }

    /// <summary>
    /// Arguments stored by InitUI and consumed by ShowUI. ShowUI clears the column references after
    /// use, so HideUI only destroys columns that were never shown.
    /// </summary>
    private InitArgs _args = new InitArgs();

    public struct InitArgs
    {
        public IMapPanelColumn mainWidget;
        public IMapPanelColumn extraInfoWidget;
        public ExtraInfoAlignment infoAlignment;
        public BackgroundType bg;
        public string icon;
    }

    #endregion
    private void Awake()
    {
        // The container comes from the holder's prefab, and its AnimateReposition is turned off,
        // leaving movement to the tween set up below.
        _container = _belvevikContainerHolder.InstantiatePrefab<DigitWidgetContainer>();
        _container.AnimateReposition = false;

        _containerPosTween = _belvevikContainerHolder.gameObject.AddComponent<TweenPosition>();
        _containerPosTween.method = UITweener.Method.EaseInOut;
        _containerPosTween.style = UITweener.Style.Once;

        // From and to both start at the current position, so the disabled tween has no effect
        // until Resize gives it a target.
        _containerPosTween.from = _belvevikContainerHolder.transform.localPosition;
        _containerPosTween.to = _belvevikContainerHolder.transform.localPosition;
        _containerPosTween.duration = TWEEN_DURATION;
        _containerPosTween.steeperCurves = false;
        _containerPosTween.enabled = false;

        _infoAlignment = ExtraInfoAlignment.APPEAR_ON_RIGHT;

        // The divider stays hidden until OnResizeFinished finds two columns.
        _divider.gameObject.SetActive(false);

    }

    #region Private Methods

    /// <summary>
    /// Returns the panel to empty. It hides both spinners, unregisters and destroys both column
    /// objects, restores right alignment, clears the padding reference and hides the icon.
    /// </summary>
    private void Reset()
    {
        _extraInfoSpinner.gameObject.SetActive(false);
        _mainSpinner.gameObject.SetActive(false);
        _spinnerGrid.Reposition();
        if (_mainWidget != null)
        {
            // Unregistering before destroying means the column can no longer call back into this
            // panel.
            _mainWidget.column.UnregisterForDataReceived(SetMainWidgetReady);
            GameObject.Destroy(_mainWidget.column.GetGameObject());
            _mainWidget = null;
        }

        if (_extraInfoWidget != null)
        {
            _extraInfoWidget.column.UnregisterForDataReceived(SetExtraInfoWidgetReady);
            GameObject.Destroy(_extraInfoWidget.column.GetGameObject());
            _extraInfoWidget = null;
        }

        _infoAlignment = ExtraInfoAlignment.APPEAR_ON_RIGHT;
        _padding = null;
        _divider.gameObject.SetActive(false);

        SetIcon(string.Empty);
    }

    private void Resize()
    {
        _isResizing = true;
        // Widgets go to the container in list order, so left to right follows the alignment chosen
        // in Init.
        _container.AddWidgetsInOrder(_widgets, true);

        // Columns whose data has not arrived are hidden, which turns on their spinner in their
        // place.
        if (_mainWidget != null && !_mainWidget.hasRequiredData) { _mainWidget.Hide(); }
        if (_extraInfoWidget != null && !_extraInfoWidget.hasRequiredData) { _extraInfoWidget.Hide(); }

        // Example: main, padding, extra gives three entries and 566. Main alone gives one entry
        // and 300.
        int width = (_widgets.Count == 3) ? TWO_COL_WIDTH : ONE_COL_WIDTH;

        _resizeBgTween.from = _bg.width;
        _resizeBgTween.to = width;
        // Removing before adding keeps repeated resizes from attaching OnResizeFinished more than
        // once.
        _resizeBgTween.onFinished -= OnResizeFinished;
        _resizeBgTween.onFinished += OnResizeFinished;
        _resizeBgTween.enabled = true;
        _resizeBgTween.duration = TWEEN_DURATION;
        _resizeBgTween.Play();
        _resizeBgTween.Reset();

        _containerPosTween.from = _belvevikContainerHolder.transform.localPosition;
        // Slides the container left by half the width: 566 gives x = -283, and 300 gives -150. The
        // y and z values are kept.
        _containerPosTween.to = new Vector3(Mathf.Round(-width * 0.5f),
                                            _belvevikContainerHolder.transform.localPosition.y,
                                            _belvevikContainerHolder.transform.localPosition.z);
        _containerPosTween.Play();
        _containerPosTween.Reset();

        _spinnerGrid.Reposition();
        // With two columns, the spinner grid moves left by half of _bg.width as read at this
        // moment. Otherwise it sits at zero.
        _spinnerGrid.transform.localPosition = (_widgets.Count == 3) ? new Vector3(-Mathf.Round(_bg.width / 2f), 0f, 0f) : Vector3.zero;
    }

    /// <summary>
    /// Width tween callback. It clears _isResizing, shows the divider only with two columns,
    /// matches the box collider to the final background size, then shows the columns that are
    /// ready.
    /// </summary>
    private void OnResizeFinished(UITweener tween)
    {
        _isResizing = false;
        _divider.gameObject.SetActive(_widgets.Count == 3);
        _bg.gameObject.GetComponent<BoxCollider>().size = new Vector3(_bg.width, _bg.height, 1f);

        if (_extraInfoWidget != null)
        {
            // An extra column still without data keeps its spinner showing.
            if (_extraInfoWidget.hasRequiredData) { _extraInfoWidget.Show(); }
            else { _extraInfoWidget.networkSpinner.gameObject.SetActive(true); }
        }

        if (_mainWidget != null && _mainWidget.hasRequiredData) { _mainWidget.Show(); }

        // The main spinner is turned off once the resize ends, then the container lays out again
        // at the new size.
        _mainSpinner.gameObject.SetActive(false);
        RepositionContents();
    }

    #endregion

    #region Public Methods

    public Transform GetContainerTransform()
    {
        return _container.transform;
    }

    /// <summary>
    /// The shorter overloads default to a normal background and no icon.
    /// </summary>
    public void Init(IMapPanelColumn mainWidget, IMapPanelColumn extraInfoWidget, ExtraInfoAlignment infoAlignment)
    {
        Init(mainWidget, extraInfoWidget, infoAlignment, BackgroundType.NORMAL, string.Empty);
    }

    public void Init(IMapPanelColumn mainWidget, IMapPanelColumn extraInfoWidget, ExtraInfoAlignment infoAlignment, BackgroundType bgType)
    {
        Init(mainWidget, extraInfoWidget, infoAlignment, bgType, string.Empty);
    }

    /// <summary>
    /// Initializes the map background panel with
    /// help from the IMapPanelColumns that describes
    /// what info this map background panel will show.
    /// </summary>
    public void Init(IMapPanelColumn mainWidget, IMapPanelColumn extraInfoWidget, ExtraInfoAlignment infoAlignment, BackgroundType bgType, string icon)
    {
        SetIcon(icon);
        // Both normal types use the standard sprite, and both warning types use the warning
        // sprite. The arrow shows only for the two _WITH_ARROW types.
        _bg.spriteName = (bgType == BackgroundType.NORMAL || bgType == BackgroundType.NORMAL_WITH_ARROW) ? BG_TYPE_NORMAL : BG_TYPE_WARNING;
        _panelArrow.gameObject.SetActive(bgType == BackgroundType.NORMAL_WITH_ARROW || bgType == BackgroundType.WARNING_WITH_ARROW);
        
        // Arrow colour is white for the normal arrow and the red utility colour for the warning
        // arrow.
        if(bgType == BackgroundType.NORMAL_WITH_ARROW)
        {
            _panelArrow.color = Color.white;
        }
        else if(bgType == BackgroundType.WARNING_WITH_ARROW)
        {
            _panelArrow.color = Utilities.KOTR_Red_Color;
        }

        // Old columns are unregistered and destroyed before the new ones are set up.
        Reset();

        _infoAlignment = infoAlignment;
        _container.ClearWidgets(true);
        _widgets.Clear();

        // mainWidget must not be null, since its MapPanel and game object are used without a
        // check.
        mainWidget.MapPanel = this;
        _mainWidget = new WidgetData(mainWidget, _mainSpinner);

        // Right alignment gives main, padding, extra, and left alignment gives extra, padding,
        // main. Without an extra column the list holds only main.
        if (_infoAlignment == ExtraInfoAlignment.APPEAR_ON_RIGHT)
        {
            _widgets.Add(mainWidget.GetGameObject());
            _mainWidget.column.RegisterForDataReceived(SetMainWidgetReady);

            if (extraInfoWidget != null)
            {
                extraInfoWidget.MapPanel = this;
                _padding = AddPadding(_widgets, DIV_WIDTH, DIV_HEIGHT);

                _extraInfoWidget = new WidgetData(extraInfoWidget, _extraInfoSpinner);
                _widgets.Add(extraInfoWidget.GetGameObject());
                _extraInfoWidget.column.RegisterForDataReceived(SetExtraInfoWidgetReady);
            }
        }
        else
        {
            if (extraInfoWidget != null)
            {
                extraInfoWidget.MapPanel = this;

                _extraInfoWidget = new WidgetData(extraInfoWidget, _extraInfoSpinner);
                _widgets.Add(extraInfoWidget.GetGameObject());
                _extraInfoWidget.column.RegisterForDataReceived(SetExtraInfoWidgetReady);
                _padding = AddPadding(_widgets, DIV_WIDTH, DIV_HEIGHT);
            }
            _widgets.Add(mainWidget.GetGameObject());
            _mainWidget.column.RegisterForDataReceived(SetMainWidgetReady);
        }

        Resize();
    }

    /// <summary>
    /// Creates a padding widget from the named prefab, sizes it, appends it to the given list, and
    /// returns its game object for later removal.
    /// </summary>
    private GameObject AddPadding(List<GameObject> widgets, int width, int height)
    {
        PaddingWidget padding = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
        padding.PaddingWidthHeight = new Vector2(width, height);
        widgets.Add(padding.gameObject);

        return padding.gameObject;
    }

    /// <summary>
    /// Turns a one-column panel into two. It refuses when three entries already exist, then
    /// rebuilds the list from scratch with the new column placed by the stored alignment, and
    /// resizes.
    /// </summary>
    public void AddExtraInfoWidget(IMapPanelColumn extraInfoWidget, bool setReady = false)
    {
        if (_widgets.Count == 3)
        {
            Debug.LogError("Cannot add more than 2 widgets to a MapBackgroundPanel");
            return;
        }
        _container.ClearWidgets();
        _widgets.Clear();

        extraInfoWidget.MapPanel = this;
        _extraInfoWidget = new WidgetData(extraInfoWidget, _extraInfoSpinner);
        _extraInfoWidget.column.RegisterForDataReceived(SetExtraInfoWidgetReady);

        if (_infoAlignment == ExtraInfoAlignment.APPEAR_ON_LEFT)
        {
            _widgets.Add(extraInfoWidget.GetGameObject());
            _padding = AddPadding(_widgets, DIV_WIDTH, DIV_HEIGHT);
            _widgets.Add(_mainWidget.column.GetGameObject());
        }
        else
        {
            _widgets.Add(_mainWidget.column.GetGameObject());
            _padding = AddPadding(_widgets, DIV_WIDTH, DIV_HEIGHT);
            _widgets.Add(_extraInfoWidget.column.GetGameObject());
        }

        Resize();
        // With setReady, the extra column is marked ready at once; it stays hidden while the
        // resize runs. Both spinners are turned on. The ready callback ignores its argument, so
        // null is passed.
        if (setReady)
        {
            SetExtraInfoWidgetReady(null);
            _mainSpinner.gameObject.SetActive(true);
            _extraInfoSpinner.gameObject.SetActive(true);
            _spinnerGrid.Reposition();
        }
    }

    /// <summary>
    /// Goes back to one column, and only when three entries exist. The extra column is unregistered
    /// and removed from the list, the padding is removed and destroyed, and the panel resizes to
    /// one column.
    /// </summary>
    public void RemoveExtraInfoWidget()
    {
        if (_widgets.Count != 3)
        {
            Debug.LogError("Cannot remove info widget as one has not been added to this MapBackgroundPanel");
            return;
        }
        _container.ClearWidgets();

        _extraInfoWidget.column.UnregisterForDataReceived(SetExtraInfoWidgetReady);
        _widgets.Remove(_extraInfoWidget.column.GetGameObject());
        _widgets.Remove(_padding);

        GameObject.Destroy(_padding);

        _extraInfoWidget = null;
        Resize();
    }

    /// <summary>
    /// A null or empty name hides the icon. Otherwise the icon is shown and its sprite changed.
    /// </summary>
    public void SetIcon(string icon)
    {
        _icon.gameObject.SetActive(!string.IsNullOrEmpty(icon));
        if (_icon.gameObject.activeSelf)
        {
            Utilities.ChangeSprite(_icon, icon);
        }
    }


    /// <summary>
    /// Data-received callback. It records readiness and fades the column in, unless a resize is
    /// running, in which case OnResizeFinished shows it.
    /// </summary>
    private void SetMainWidgetReady(GameObject go)
    {
        _mainWidget.hasRequiredData = true;
        if (!_isResizing) { _mainWidget.Show(); }

    }
    private void SetExtraInfoWidgetReady(GameObject go)
    {
        _extraInfoWidget.hasRequiredData = true;
        if (!_isResizing) { _extraInfoWidget.Show(); }
    }

    public bool HasExtraInfoWidget()
    {
        return _extraInfoWidget != null && _extraInfoWidget.column != null;
    }

    /// <summary>
    /// Returns null when no main column is set, for example after Reset.
    /// </summary>
    public GameObject GetMainWidget()
    {
        if (_mainWidget != null && _mainWidget.column != null)
        {
            return _mainWidget.column.GetGameObject();
        }
        return null;
    }

    /// <summary>
    /// Per-column state: the column, the spinner shown while it waits, its readiness, and the
    /// UIPanel and TweenAlpha on the column's object used for the fade in.
    /// </summary>
    private class WidgetData
    {
        public WidgetData(IMapPanelColumn column, UISprite networkSpinner)
        {
            this.column = column;
            this.networkSpinner = networkSpinner;

            hasRequiredData = false;

            // Existing UIPanel and TweenAlpha components on the column are reused; missing ones
            // are added.
            panel = this.column.GetGameObject().GetComponent<UIPanel>();
            if (panel == null) { panel = this.column.GetGameObject().AddComponent<UIPanel>(); }
            panel.cascadeAlpha = true;


            ta = this.column.GetGameObject().GetComponent<TweenAlpha>();
            if (ta == null) { ta = this.column.GetGameObject().AddComponent<TweenAlpha>(); }

            ta.method = UITweener.Method.EaseInOut;
            ta.duration = TWEEN_DURATION;
            ta.style = UITweener.Style.Once;
            ta.steeperCurves = false;
            // Fades from 0 to 1 over TWEEN_DURATION. It stays disabled until Show plays it.
            ta.from = 0f;
            ta.to = 1f;
            ta.enabled = false;
        }

        public IMapPanelColumn column;
        public UIPanel panel;
        public TweenAlpha ta;
        public UISprite networkSpinner;
        public bool hasRequiredData;

        public void Show()
        {
            // An already active column is not faded again, so repeated ready calls do nothing.
            if (panel.gameObject.activeSelf)
            {
                return;
            }
            panel.gameObject.SetActive(true);
            networkSpinner.gameObject.SetActive(false);
            ta.enabled = true;
            ta.Play();
            ta.Reset();
        }

        public void Hide()
        {
            panel.gameObject.SetActive(false);
            networkSpinner.gameObject.SetActive(true);
        }
    }
    #endregion

    #region IUIManaged

    /// <summary>
    /// Stores the first argument, which must be an InitArgs or the cast throws, and starts the
    /// background at one-column width. Init runs later, in ShowUI.
    /// </summary>
    public void InitUI(object[] args)
    {
        _args = (InitArgs)args[0];
        _bg.width = ONE_COL_WIDTH;
    }

    public void ShowUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
    {
        // The state manager's callback is rebuilt as a TweenGroup delegate from its target and
        // method, so it runs when the show tweens complete.
        _showHidePanelTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHidePanelTween.Play();

        // Columns come from the stored args. Those references are then cleared so HideUI will not
        // destroy columns the panel now manages.
        Init(_args.mainWidget, _args.extraInfoWidget, _args.infoAlignment, _args.bg, _args.icon);
        _args.mainWidget = null;
        _args.extraInfoWidget = null;

        // Each column is asked for data after it is registered, so its reply reaches
        // SetMainWidgetReady or SetExtraInfoWidgetReady.
        if (_mainWidget != null)
        {
            _mainWidget.column.RequestData();
        }
        if (_extraInfoWidget != null)
        {
            _extraInfoWidget.column.RequestData();
        }
    }

    public void RepositionContents()
    {
        _container.ForceReposition();
    }

    public void HideUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
    {
        _showHidePanelTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        // Plays the tween group backwards to hide the panel.
        _showHidePanelTween.Play(false);

        Reset();

        // Columns still held in args were never passed to Init, so they are destroyed here.
        if (_args.mainWidget != null)
        {
            GameObject.Destroy(_args.mainWidget.GetGameObject());
            _args.mainWidget = null;
        }
        if (_args.extraInfoWidget != null)
        {
            GameObject.Destroy(_args.extraInfoWidget.GetGameObject());
            _args.extraInfoWidget = null;
        }
    }

    /// <summary>
    /// Replays the show tween without rebuilding columns.
    /// </summary>
    public void Show()
    {
        _showHidePanelTween.Play();
    }
    #endregion
}
