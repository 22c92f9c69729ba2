/*
 * Slides a resources panel down and back up with a single TweenGroup. Any down button plays it
 * forward, or backward if the panel is already down, and the up button plays it backward. When a
 * tween finishes, the up button is shown and enabled only if the panel is currently down.
 */
using UnityEngine;

public class ResourcesHolder : MonoBehaviour
{
    [SerializeField]
    private UIEventListener[] _downButtons;

    [SerializeField]
    private UIEventListener _upButton;

    [SerializeField]
    private TweenGroup _tweenGroup;
    
    private bool _isDown = false;


    // Use this for initialization
    void Awake()
    {
        _upButton.onClick += HandleUpClick;
        foreach (UIEventListener button in _downButtons)
        {
            button.onClick += HandleDownClick;
        }
        // The panel starts up, so there is nothing for the up button to do yet.
        _upButton.gameObject.SetActive(false);
        _tweenGroup.onFinished += HandleTweenFinished;
    }

    //need to do this because when they scroll or drag the parent, they can also overdrag onto the arrows
    private void HandleUpClick(GameObject go)
    {
        _tweenGroup.Play(false);
        // The up button is disabled at once; HandleTweenFinished hides its GameObject once the
        // reverse tween ends.
        _upButton.enabled = false;
        _isDown = false;
    }

    private void HandleDownClick(GameObject go)
    {
        Debug.Log("HandleDownClick::" + _isDown);
        if (!_isDown)
        {
            _tweenGroup.Play(true);
            _isDown = true;
        }
        else
        {
            // A second down press while the panel is down behaves like pressing up.
            HandleUpClick(null);
        }
    }

    private void HandleTweenFinished(MonoBehaviour tweenGroup)
    {
        // _isDown is set when the click happens, so this reflects the last requested direction
        // even if tweens overlapped.
        _upButton.gameObject.SetActive(_isDown);
        _upButton.enabled = _isDown;
    }
}
