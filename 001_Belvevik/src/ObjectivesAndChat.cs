/*
 * Drives a chat panel through three layouts, a minimized chat bubble, a normal expanded panel and
 * a full-screen panel, by playing tween groups forward or in reverse and updating state in their
 * onFinished handlers. _expandstate and _fullScreenMode are the shared state that the transition
 * methods check before starting anything, so requests their guards reject are simply ignored.
 * Collapsing, entering full screen and leaving full screen save the target layout to PlayerPrefs
 * under objectives_state. InitWindowFromPlayerPrefs reads that layout back once the tutorial is
 * complete. Full-screen tween values are recomputed from the screen height at Start and on every
 * screen size change.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Kotr.Events;
using Belvevik.StateManager.API;
using Belvevik.Shared.Utility;

/// <summary>
/// Unity adds a TweenGroup to the object when this component is added without one.
/// </summary>
[RequireComponent(typeof(TweenGroup))]
public class ObjectivesAndChat : MonoBehaviour, IUIManaged
{
    /// <summary>
    /// UpdateChatFullTweens subtracts this from the screen height first, and every full-screen
    /// height is derived from the remainder.
    /// </summary>
    private const int SCREEN_HEIGHT_UNAVAILABLE = 15;
    /// <summary>
    /// Added only to the background height; content positions and colliders use
    /// Y_OFFSET_FOR_CONTENTS instead.
    /// </summary>
    private const int SHADOW_PADDING_TOP = 51;
    /// <summary>
    /// Subtracted after the content offset to get the chat log height, e.g. 763 - 162 = 601 for a
    /// 768-high screen.
    /// </summary>
    private const int CHAT_SPACE_UNAVAILABLE_IN_WINDOW = 162;
    private const int CHAT_AREA_WIDTH = 318;
    private const int BACKGROUND_WIDTH = 412;
    private const int PADDING_FOR_BOX_COL_SIZE = 40;
    /// <summary>
    /// Added to half the background collider height to place the collider's center.
    /// </summary>
    private const int PADDING_FOR_BOX_COL_CENTER = 21;    
    private const int Y_OFFSET_FOR_CONTENTS = 10;

    /// <summary>
    /// Supplies the text input and the message calls used when the panel appears or a saved layout
    /// is restored.
    /// </summary>
    [SerializeField]
    private ChatScreen _chatScreen;
    /// <summary>
    /// Shown while the panel is open; MinimizeFinished hides it and shows _chatBubble in its place.
    /// </summary>
    [SerializeField]
    private GameObject _chatScreenUI;
    [SerializeField]
    private GameObject _chatBubble;
    /// <summary>
    /// Collapse and expand are the normal-layout controls, made visible by ExpandFinished and
    /// ContractedFullScreenFinished and hidden as soon as a transition away starts.
    /// </summary>
    [SerializeField]
    private GameObject _collapseChatButton;
    [SerializeField]
    private GameObject _expandChatButton;
    /// <summary>
    /// Full-screen controls, made visible only by ExpandedFullScreenFinished.
    /// </summary>
    [SerializeField]
    private GameObject _downChatFromTopButton;
    [SerializeField]
    private GameObject _doubleDownChatButton;

    [SerializeField]
    private UIDraggablePanel _dragPanel;
    /// <summary>
    /// Played forward to open from the bubble and in reverse to minimize from the normal layout.
    /// </summary>
    [SerializeField]
    private TweenGroup _appearTweenGroup;
    /// <summary>
    /// Played forward to enter full screen and in reverse to return to the normal layout.
    /// </summary>
    [SerializeField]
    private TweenGroup _fullScreenTweenGroup;
    /// <summary>
    /// Played forward to go from full screen straight to minimized.
    /// </summary>
    [SerializeField]
    private TweenGroup _fullScreenCloseTweenGroup;

    ////////////////////////////////////////////////////////
    //                    EXPAND                          //
    ////////////////////////////////////////////////////////

    [SerializeField]
	private TweenHeight _backgroundHeightToFullscreenTween;
    /// <summary>
    /// Each ToFullscreen tween's end value and its matching FullscreenClose tween's start value are
    /// rewritten together by UpdateChatFullTweens, so closing starts where opening ended.
    /// </summary>
    [SerializeField]
    private TweenHeight _backgroundHeightFullscreenCloseTween;

    [SerializeField]
    private TweenPosition _chatHolderPositionToFullscreenTween;
    [SerializeField]
    private TweenPosition _chatHolderPositionFullscreenCloseTween;

	[SerializeField]
	private TweenHeight _chatLogBackgroundHeightToFullscreenTween;
	[SerializeField]
	private TweenHeight _chatLogBackgroundHeightFullscreenCloseTween;

	[SerializeField]
	private TweenDraggablePanel _chatLogPanelToFullscreenTween;
	[SerializeField]
	private TweenDraggablePanel _chatLogPanelFullscreenCloseTween;

	[SerializeField]
	private TweenBoxColliderCenter _chatLogTouchAreaCenterToFullscreenTween;

	[SerializeField]
	private TweenBoxColliderSize _chatLogTouchAreaSizeToFullscreenTween;

	[SerializeField]
	private TweenBoxColliderCenter _chatLogTouchAreaCenterFullscreenCloseTween;

	[SerializeField]
	private TweenBoxColliderSize _chatLogTouchAreaSizeFullscreenCloseTween;

    [SerializeField]
    private TweenBoxColliderCenter _backgroundColliderCenterToFullscreenTween;

    [SerializeField]
    private TweenBoxColliderSize _backgroundColliderSizeToFullscreenTween;

    [SerializeField]
    private TweenBoxColliderCenter _backgroundColliderCenterFullscreenCloseTween;

    [SerializeField]
    private TweenBoxColliderSize _backgroundColliderSizeFullscreenCloseTween;

    /// <summary>
    /// Invoked once by ExpandFinished and MinimizeFinished respectively, then cleared; they run
    /// only when such a tween finish actually occurs.
    /// </summary>
    private OnAnimationCompleted _appearCallback;
    private OnAnimationCompleted _hideCallback;

    private TutorialManager _tutorialManager;

    /// <summary>
    /// Starts as Minimized, the enum's first value, so the first Appear or ExpandUI is allowed to
    /// run.
    /// </summary>
    private State _expandstate;

    /// <summary>
    /// True only from ExpandedFullScreenFinished until a transition out of full screen starts; the
    /// full-screen exit handlers require it and ExpandChatButtonPressed requires it false.
    /// </summary>
    private bool _fullScreenMode = false;

    public void InitUI(params object[] args)
    {

    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        if (callback != null)
        {
            // Callbacks accumulate until the next appear finishes, which runs them once and
            // clears them.
            _appearCallback += callback;
        }
        Appear(null);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        if (callback != null)
        {
            // Run and cleared by MinimizeFinished once a collapse tween ends.
            _hideCallback += callback;
        }
        CollapseFully();
    }

    private void Awake()
    {
        // OnDestroy removes this handler, so the static delegate does not keep calling into a
        // destroyed component.
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += HandleScreenSizeChange;
    }

    private void Start()
    {
        UIEventListener chatExpand = _collapseChatButton.GetComponent<UIEventListener>();

        // Removing before adding keeps each handler attached at most once; the same pattern guards
        // every tween onFinished list below.
        chatExpand.onClick -= CollapseButtonPressed;
        chatExpand.onClick += CollapseButtonPressed;

        chatExpand = _expandChatButton.GetComponent<UIEventListener>();

        chatExpand.onClick -= ExpandChatButtonPressed;
        chatExpand.onClick += ExpandChatButtonPressed;

        chatExpand = _downChatFromTopButton.GetComponent<UIEventListener>();
        chatExpand.onClick -= DownChatFromTopButtonPressed;
        chatExpand.onClick += DownChatFromTopButtonPressed;

        chatExpand = _doubleDownChatButton.GetComponent<UIEventListener>();
        chatExpand.onClick -= DoubleDownChatButtonPressed;
        chatExpand.onClick += DoubleDownChatButtonPressed;

        chatExpand = _chatBubble.GetComponent<UIEventListener>();
        chatExpand.onClick -= Appear;
        chatExpand.onClick += Appear;

        _chatScreen._input.onSelect -= TextEntrySelected;
        _chatScreen._input.onSelect += TextEntrySelected;

        // Sets the full-screen tween values from the current non-retina screen height before any
        // full-screen transition can play.
        UpdateChatFullTweens((int)Utilities.GetNonRetinaScreenSize().y);

        _tutorialManager = ClientSingleton.Instance.TutorialManager;
        // Until the tutorial finishes, the panel is deactivated and only OnTutorialComplete brings
        // it back.
        if (_tutorialManager.TutorialComplete)
        {
            InitWindowFromPlayerPrefs();
        }
        else
        {
            _tutorialManager.tutorialCompleteDelegate -= OnTutorialComplete;
            _tutorialManager.tutorialCompleteDelegate += OnTutorialComplete;
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (_tutorialManager != null)
        {
            _tutorialManager.tutorialCompleteDelegate -= OnTutorialComplete;
        }
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= HandleScreenSizeChange;
    }

    private void OnTutorialComplete()
    {
        gameObject.SetActive(true);
        // Overwrites any saved layout, so the first view after the tutorial takes the Minimized
        // path.
        PlayerPrefs.SetInt("objectives_state", (int)StoredState.Minimized);
        InitWindowFromPlayerPrefs();
    }

    public void InitWindowFromPlayerPrefs()
    {
        // A missing key falls back to ChatNormal.
        StoredState state = (StoredState)PlayerPrefs.GetInt("objectives_state", (int)StoredState.ChatNormal);
        switch (state)
        {
            case StoredState.ChatNormal:
                _chatScreenUI.SetActive(true);
                _chatBubble.SetActive(false);
                _chatScreen.ViewedMessages();
                ExpandUI();
                break;
            // Opens the normal layout first; TriggerExpandChat then starts the full-screen tween
            // when that opening finishes.
            case StoredState.ChatFull:
                _chatScreenUI.SetActive(true);
                _chatBubble.SetActive(false);
                _chatScreen.ViewedMessages();
                ExpandUIToFullScreen();
                break;
            // With _expandstate still Minimized, CollapseFully reaches Collapse, which changes
            // nothing, so the panel keeps its current scene layout.
            case StoredState.Minimized:
                CollapseFully();
                break;
        }
    }

    private void TextEntrySelected(string someText)
    {
        // Clears the input only while it shows its default text, so typed text survives
        // reselecting the field.
        if (_chatScreen._input.label.text == _chatScreen._input.defaultText)
        {
            _chatScreen._input.text = string.Empty;
            _chatScreen._input.activeColor = Color.white;
        }
        // Ignored by ExpandChatButtonPressed's guard if full screen is already entered or
        // entering.
        GoFullScreen();
    }

    private void CollapseFully()
    {
        // The full-screen flag selects the direct full-screen-to-minimized tween; otherwise
        // Collapse decides from _expandstate.
        if (_fullScreenMode)
        {
            DoubleDownChatButtonPressed(null);
        }
        else
        {
            Collapse();
        }
    }

    private void GoFullScreen()
    {
        ExpandChatButtonPressed(null);
    }

    /// <summary>
    /// Acts only in the two settled open states, and does nothing while minimized or
    /// mid-transition; force reaches CollapseUI only from Expanded.
    /// </summary>
    public void Collapse(bool force = false)
    {
        if (_expandstate == State.Expanded)
        {
            CollapseUI(force);
        }
        else if (_expandstate == State.ExpandedToFullScreen)
        {
            // In ExpandedToFullScreen, _fullScreenMode is true, so CollapseFully takes the
            // double-down path.
            CollapseFully();
        }
    }

    public void Appear(GameObject go)
    {
        // Only starts from Minimized, so bubble clicks and ShowUI calls made while open or
        // mid-transition start nothing; their queued callbacks wait for the next ExpandFinished.
        if (_expandstate == State.Minimized)
        {
            if (!_chatScreenUI.activeSelf)
            {
                _chatScreenUI.SetActive(true);
            }

            ExpandUI();
            _chatScreen.UpdateTextOnAppear();
        }
    }

    private void ExpandFinished(MonoBehaviour tweengroup)
    {
        _expandstate = State.Expanded;
        _chatScreen.RefreshLayout();
        _collapseChatButton.SetActive(true);
        _expandChatButton.SetActive(true);
        _dragPanel.ResetPosition();
        _dragPanel.transform.localPosition = Vector3.zero;

        if (_appearCallback != null)
        {
            // The field is cleared before invoking, so a callback that calls ShowUI again queues
            // into a fresh list instead of being wiped.
            OnAnimationCompleted appearCallback = _appearCallback;
            _appearCallback = null;
            appearCallback(this);
        }
    }

    /// <summary>
    /// Ends both the reverse appear tween and the full-screen close tween, so either collapse path
    /// settles here.
    /// </summary>
    private void MinimizeFinished(MonoBehaviour tweengroup)
    {
        _expandstate = State.Minimized;
        _collapseChatButton.SetActive(false);
        _expandChatButton.SetActive(false);
        _downChatFromTopButton.SetActive(false);
        _doubleDownChatButton.SetActive(false);
        _chatScreenUI.SetActive(false);
        _chatBubble.SetActive(true);
        _dragPanel.transform.localPosition = Vector3.zero;

        if (_hideCallback != null)
        {
            OnAnimationCompleted hideCallback = _hideCallback;
            _hideCallback = null;
            hideCallback(this);
        }
        _fullScreenMode = false;
    }

    /// <summary>
    /// Ends the reverse full-screen tween and restores the normal-layout controls.
    /// </summary>
    private void ContractedFullScreenFinished(MonoBehaviour tweengroup)
    {
        _fullScreenMode = false;
        _expandstate = State.Expanded;
        _expandChatButton.SetActive(true);
        _collapseChatButton.SetActive(true);
        _dragPanel.ResetPosition();
        _dragPanel.transform.localPosition = Vector3.zero;
    }

    private void ExpandedFullScreenFinished(MonoBehaviour tweengroup)
    {
        _fullScreenMode = true;
        _expandstate = State.ExpandedToFullScreen;
        _chatScreen.RefreshLayout();
        _downChatFromTopButton.SetActive(true);
        _doubleDownChatButton.SetActive(true);
        _dragPanel.ResetPosition();
        _dragPanel.transform.localPosition = Vector3.zero;
    }

    private void ExpandUI()
    {
        // Minimizing is not excluded, so an expand can reverse a collapse already in progress.
        if ((_expandstate != State.Expanding) && (_expandstate != State.Expanded))
        {
            _expandstate = State.Expanding;
            // Detaching the other handlers first means the end of this forward play runs only
            // ExpandFinished.
            _appearTweenGroup.onFinished -= MinimizeFinished;
            _appearTweenGroup.onFinished -= TriggerExpandChat;
            _appearTweenGroup.onFinished -= ExpandFinished;
            _appearTweenGroup.onFinished += ExpandFinished;
            _appearTweenGroup.Play(true);
        }
    }

    private void ExpandUIToFullScreen()
    {
        if ((_expandstate != State.Expanding) && (_expandstate != State.Expanded))
        {
            _expandstate = State.Expanding;
            _appearTweenGroup.onFinished -= MinimizeFinished;
            _appearTweenGroup.onFinished -= TriggerExpandChat;
            // Finishing the forward appear tween chains into ExpandChatButtonPressed while
            // _expandstate is still Expanding.
            _appearTweenGroup.onFinished += TriggerExpandChat;
            _appearTweenGroup.Play(true);
        }
    }

    private void TriggerExpandChat(MonoBehaviour mb)
    {
        ExpandChatButtonPressed(null);
    }

    private void CollapseUI(bool force = false)
    {
        // force bypasses the guard, replaying the minimize even when already Minimizing or
        // Minimized.
        if ((force) || (_expandstate != State.Minimizing && _expandstate != State.Minimized))
        {
            _expandstate = State.Minimizing;
            _appearTweenGroup.onFinished -= TriggerExpandChat;
            _appearTweenGroup.onFinished -= ExpandFinished;
            _appearTweenGroup.onFinished -= MinimizeFinished;
            _appearTweenGroup.onFinished += MinimizeFinished;
            _expandChatButton.SetActive(false);
            _collapseChatButton.SetActive(false);
            _appearTweenGroup.Play(false);
            // Saved when the collapse starts, not when it finishes.
            PlayerPrefs.SetInt("objectives_state", (int)StoredState.Minimized);
        }
    }

    private void CollapseButtonPressed(GameObject button)
    {
        CollapseUI();
    }

    private void DoubleDownChatButtonPressed(GameObject button)
    {
        // Clearing _fullScreenMode immediately makes repeated presses fail this guard until full
        // screen is entered again.
        if (_fullScreenMode && (_expandstate != State.Expanding) && (_expandstate != State.Expanded))
        {
            _fullScreenMode = false;
            _expandstate = State.Minimizing;
            _fullScreenCloseTweenGroup.onFinished -= ExpandedFullScreenFinished;
            _fullScreenCloseTweenGroup.onFinished -= MinimizeFinished;
            _fullScreenCloseTweenGroup.onFinished += MinimizeFinished;
            _downChatFromTopButton.SetActive(false);
            _doubleDownChatButton.SetActive(false);
            // The close group runs forward and ends in MinimizeFinished, skipping the normal
            // layout.
            _fullScreenCloseTweenGroup.Play(true);
            PlayerPrefs.SetInt("objectives_state", (int)StoredState.Minimized);
        }
    }

    private void DownChatFromTopButtonPressed(GameObject button)
    {
        if (_fullScreenMode && (_expandstate != State.Expanding) && (_expandstate != State.Expanded))
        {
            _fullScreenMode = false;
            _expandstate = State.ContractingFromFullScreen;
            _fullScreenTweenGroup.onFinished -= ExpandedFullScreenFinished;
            _fullScreenTweenGroup.onFinished -= ContractedFullScreenFinished;
            _fullScreenTweenGroup.onFinished += ContractedFullScreenFinished;
            _downChatFromTopButton.SetActive(false);
            _doubleDownChatButton.SetActive(false);
            // Reversing the entry group returns to the normal layout, and
            // ContractedFullScreenFinished restores its buttons.
            _fullScreenTweenGroup.Play(false);
            PlayerPrefs.SetInt("objectives_state", (int)StoredState.ChatNormal);
        }
    }

    private void ExpandChatButtonPressed(GameObject button)
    {
        // Reached from the expand button, from text focus and from TriggerExpandChat.
        if (!_fullScreenMode && (_expandstate != State.ExpandingToFullScreen) && (_expandstate != State.ExpandedToFullScreen))
        {
            _expandstate = State.ExpandingToFullScreen;
            _fullScreenTweenGroup.onFinished -= ContractedFullScreenFinished;
            _fullScreenTweenGroup.onFinished -= ExpandedFullScreenFinished;
            _fullScreenTweenGroup.onFinished += ExpandedFullScreenFinished;
            _collapseChatButton.SetActive(false);
            _expandChatButton.SetActive(false);
            _fullScreenTweenGroup.Play(true);
            PlayerPrefs.SetInt("objectives_state", (int)StoredState.ChatFull);
        }
    }

    private void HandleScreenSizeChange(ScreenInfo oldScreenInfo, ScreenInfo newScreenInfo)
    {
        UpdateChatFullTweens((int)Utilities.GetNonRetinaScreenSize().y);
    }

    /// <summary>
    /// Example for a height of 768: 753 after the unavailable strip, background height 753 + 51 =
    /// 804, content height 753 + 10 = 763, and chat log height 763 - 162 = 601.
    /// </summary>
    private void UpdateChatFullTweens(int newHeight)
    {
        // first we find the valid to window drop height that we need
        int newExpanedHeight = newHeight - SCREEN_HEIGHT_UNAVAILABLE;

        _backgroundHeightToFullscreenTween.to = newExpanedHeight + SHADOW_PADDING_TOP;
        _backgroundHeightFullscreenCloseTween.from = newExpanedHeight + SHADOW_PADDING_TOP;

        newExpanedHeight += Y_OFFSET_FOR_CONTENTS;

        _chatHolderPositionToFullscreenTween.to = new Vector3(0, newExpanedHeight);
        _chatHolderPositionFullscreenCloseTween.from = new Vector3(0, newExpanedHeight);
        // Integer division: for 763, the center is (206, 381 + 21 = 402).
        _backgroundColliderCenterToFullscreenTween.to = new Vector3(BACKGROUND_WIDTH / 2, (newExpanedHeight / 2) + PADDING_FOR_BOX_COL_CENTER, _backgroundColliderCenterToFullscreenTween.to.z);
        _backgroundColliderSizeToFullscreenTween.to = new Vector3(BACKGROUND_WIDTH, newExpanedHeight, _backgroundColliderSizeToFullscreenTween.to.z);
        _backgroundColliderCenterFullscreenCloseTween.from = new Vector3(BACKGROUND_WIDTH / 2, (newExpanedHeight / 2) + PADDING_FOR_BOX_COL_CENTER, _backgroundColliderCenterFullscreenCloseTween.from.z);
        _backgroundColliderSizeFullscreenCloseTween.from = new Vector3(BACKGROUND_WIDTH, newExpanedHeight, _backgroundColliderSizeFullscreenCloseTween.from.z);

        newExpanedHeight = newExpanedHeight - CHAT_SPACE_UNAVAILABLE_IN_WINDOW;

        _chatLogBackgroundHeightToFullscreenTween.to = newExpanedHeight;
        _chatLogBackgroundHeightFullscreenCloseTween.from = newExpanedHeight;
        _chatLogPanelToFullscreenTween.toSize = new Vector3(_chatLogPanelToFullscreenTween.toSize.x, newExpanedHeight, _chatLogPanelToFullscreenTween.toSize.z);
        // Divides by 2f, giving -300.5 for 601, while the touch-area centers below use integer
        // division and get -300.
        _chatLogPanelToFullscreenTween.toCenter = new Vector3(_chatLogPanelToFullscreenTween.toCenter.x, -newExpanedHeight / 2f, _chatLogPanelToFullscreenTween.toCenter.z);
        _chatLogPanelFullscreenCloseTween.fromSize = new Vector3(_chatLogPanelFullscreenCloseTween.fromSize.x, newExpanedHeight, _chatLogPanelFullscreenCloseTween.fromSize.z);
        _chatLogPanelFullscreenCloseTween.fromCenter = new Vector3(_chatLogPanelFullscreenCloseTween.fromCenter.x, -newExpanedHeight / 2f, _chatLogPanelFullscreenCloseTween.fromCenter.z);
        // The x is 318 / 2 = 159, half the chat area width.
        _chatLogTouchAreaCenterToFullscreenTween.to = new Vector3(CHAT_AREA_WIDTH / 2, -newExpanedHeight / 2, _chatLogTouchAreaCenterToFullscreenTween.to.z);
        _chatLogTouchAreaCenterFullscreenCloseTween.from = new Vector3(0, -newExpanedHeight / 2, _chatLogTouchAreaCenterFullscreenCloseTween.from.z);
        _chatLogTouchAreaSizeToFullscreenTween.to = new Vector3(CHAT_AREA_WIDTH, newExpanedHeight, _chatLogTouchAreaSizeToFullscreenTween.to.z);
        _chatLogTouchAreaSizeFullscreenCloseTween.from = new Vector3(CHAT_AREA_WIDTH, newExpanedHeight, _chatHolderPositionFullscreenCloseTween.to.z);
    }

    /// <summary>
    /// Values ending in "ing" are transitions in progress; the guards treat them as busy and reject
    /// most new requests.
    /// </summary>
    private enum State
    {
        Minimized,
        Minimizing,
        Expanding,
        Expanded,
        ExpandingToFullScreen,
        ExpandedToFullScreen,
        ContractingFromFullScreen
    }

    /// <summary>
    /// Stored in PlayerPrefs as its integer value (ChatNormal 0, ChatFull 1, Minimized 2), so
    /// reordering the members changes what saved values mean.
    /// </summary>
    private enum StoredState
    {
        ChatNormal,
        ChatFull,
        Minimized
    }
}
