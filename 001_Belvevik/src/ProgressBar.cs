/*
 * Draws a progress bar either by resizing a sprite along one axis or by setting a UIFilledSprite's
 * fill amount, and tints it when near full or sped up. The state cycles through Increasing,
 * Decreasing and Resetting. Increasing grows the bar, with an optional tracker sprite matching it.
 * Decreasing shrinks the bar from the length the tracker had when that state began, leaving the
 * tracker behind as a marker. Resetting tweens the tracker toward the bar, then calls the reset
 * callback and hides the tracker. ProgressUpdate feeds each percent into whichever state is
 * current.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    public Color defaultTint = Color.white;
    public Color speedUpTint = Color.green;
    public Color nearFullTint = new Color(0.85f, 0.45f, 0.1f, 1.0f);

    public bool vertical = false;
    /// <summary>
    /// Threshold for the near-full tint; a percent equal to it also counts as near full.
    /// </summary>
    public float nearFullPercent = 0.95f;

    public enum ProgressState
    {
        eIncreasing = 0,
        eDecreasing,
        eResetting,
        eNUMBER_STATES
    }

    private bool _speedUp = false;
    private bool _usingFilledSprites = false;
    public bool tintWhenNearFull = false;
    private ProgressState _state;

    private OnProgressResetComplete _delegateMethod;

    public UISprite progressSprite;
    public UISprite trackerSprite;
    public UISprite frameSprite;
    
    /// <summary>
    /// Bar length captured from the tracker when decreasing starts; sizes while decreasing are
    /// fractions of it.
    /// </summary>
    private int _progressMaxWidth;
    /// <summary>
    /// Full bar length in pixels along the bar's axis, meaning width or height depending on
    /// vertical.
    /// </summary>
    public int maxWidth = 207;
    private TweenScale _resettingScale;
    private float _percent;

    public bool _scaleWithZoom = false;
    public float ZoomMaxLimit { get; set; }

    private void Start()
    {
        CheckFilledSprite();
        TintProgressBar();
    }

    /// <summary>
    /// With a filled sprite, all sizing below uses fillAmount instead of width or height.
    /// </summary>
    public void CheckFilledSprite()
    {
        if (progressSprite is UIFilledSprite)
        {
            _usingFilledSprites = true;
        }
    }

    public void SetResetCallback(OnProgressResetComplete method)
    {
        _delegateMethod = method;
    }

    /// <summary>
    /// Advances one state and wraps around. eNUMBER_STATES is stored directly, skipping the
    /// setter's side effects, so from eResetting the next call gives eNUMBER_STATES and the one
    /// after gives eIncreasing; a full cycle takes four calls.
    /// </summary>
    public ProgressState SwitchNextState()
    {
        ProgressState next = _state >= ProgressState.eNUMBER_STATES ? ProgressState.eIncreasing : _state + 1;
        if (next == ProgressState.eNUMBER_STATES)
        {
            _state = next;
        }
        else
        {
            State = next;
        }
        return _state;
    }

    public ProgressState State
    {
        get
        {
            return _state;
        }
        set
        {
            // Setting the same state does nothing, so the side effects run once per change.
            if (_state == value)
            {
                return;
            }

            _state = value;
            if (_state == ProgressState.eIncreasing)
            {
                _resettingScale = null;
            }
            else if (_state == ProgressState.eDecreasing)
            {
                if (trackerSprite != null)
                {
                    // Records how far the bar had grown, read from the tracker, which followed the
                    // bar while increasing.
                    _progressMaxWidth = vertical ? trackerSprite.height : trackerSprite.width;
                }

                _resettingScale = null;
            }
            else
            {
                // eResetting starts the tracker tween, and eNUMBER_STATES also lands here.
                LerpTracker();
            }
        }
    }

    /// <summary>
    /// These done checks compare either the fill amount or the length along the bar's axis against
    /// maxWidth or zero.
    /// </summary>
    private bool IsIncreasingDone()
    {
        if (_usingFilledSprites)
        {
            return (progressSprite as UIFilledSprite).fillAmount >= 1.0f;
        }

        return vertical ? progressSprite.height >= maxWidth : progressSprite.width >= maxWidth;
    }

    private bool IsDecreasingDone()
    {
        if (_usingFilledSprites)
        {
            return (progressSprite as UIFilledSprite).fillAmount <= 0.0f;
        }

        return vertical ? progressSprite.height <= 0f : progressSprite.width <= 0f;
    }

    /// <summary>
    /// Without a tracker, resetting counts as done.
    /// </summary>
    private bool IsResettingDone()
    {
        if (trackerSprite != null)
        {
            return vertical ? trackerSprite.height <= progressSprite.height : trackerSprite.width <= progressSprite.width;
        }
        return true;
    }

    public void ProgressUpdate(float percent)
    {
        // The clamped absolute value only drives the tint, while the raw percent drives sizing.
        // Example: -0.3 tints as 0.3, but the increasing path hides the bar because the percent is
        // not above zero.
        _percent = Mathf.Min(1, Mathf.Max(0, Mathf.Abs(percent)));

        switch (_state)
        {
            case ProgressState.eIncreasing:
               ProgressUpdateIncreasing(percent);
               break;
            case ProgressState.eDecreasing:
               ProgressUpdateDecreasing(percent);
               break;
            // eResetting and eNUMBER_STATES size the bar as when increasing.
            default:
               ProgressUpdateIncreasing(percent);
               break;
        }
        TintProgressBar();
    }

    private void UpdateProgressColor(Color newColor)
    {
        float currentAlpha = progressSprite.alpha;//if it's dropping below 1, this will clamp to 1 on color set
        progressSprite.color = newColor;
        progressSprite.alpha = currentAlpha;
    }

    private void TintProgressBar()
    {
        if (tintWhenNearFull)
        {
            // Approximately lets a percent equal to nearFullPercent count as near full despite
            // float error.
            if (Mathf.Approximately(_percent, nearFullPercent) || _percent > nearFullPercent)
            {
                //tint orange;
                UpdateProgressColor(nearFullTint);
                return;
            }
        }

        //tint default
        UpdateProgressColor(defaultTint);
    }

    /// <summary>
    /// A percent of zero or less hides both the bar and the tracker.
    /// </summary>
    private void ProgressUpdateIncreasing(float percent)
    {
        if (percent <= 0.0f)
        {
            progressSprite.gameObject.SetActive(false);

            if (trackerSprite != null)
            {
                trackerSprite.gameObject.SetActive(false);
            }
        }
        else
        {
            progressSprite.gameObject.SetActive(true);

            if (_usingFilledSprites)
            {
                (progressSprite as UIFilledSprite).fillAmount = percent;
            }
            else
            {
                // Only the dimension along the bar changes. With maxWidth 207 and percent 0.5,
                // 103.5 rounds to a width of 104.
                progressSprite.width = Mathf.RoundToInt(vertical ? progressSprite.width : maxWidth * percent);
                progressSprite.height = Mathf.RoundToInt(vertical ? maxWidth * percent : progressSprite.height);
            }

            if (trackerSprite != null)
            {
                trackerSprite.gameObject.SetActive(true);
                trackerSprite.width = progressSprite.width;
                trackerSprite.height = progressSprite.height;
            }
        }

    }

    private void ProgressUpdateDecreasing(float percent)
    {
        // Example: with _progressMaxWidth 200 and percent 0.25, 0.75 remains, so the bar is 150
        // long; a percent of 1 or more hides it. The tracker is left unchanged.
        float remain = 1 - percent;
        if (remain <= 0.0f)
        {
            progressSprite.gameObject.SetActive(false);
        }
        else
        {
            progressSprite.gameObject.SetActive(true);
            
            if (_usingFilledSprites)
            {
                (progressSprite as UIFilledSprite).fillAmount = remain;
            }
            else
            {
                progressSprite.width = Mathf.RoundToInt(vertical ? progressSprite.width : _progressMaxWidth * remain);
                progressSprite.height = Mathf.RoundToInt(vertical ? _progressMaxWidth * remain : progressSprite.height);
            }
            
        }
    }

    public void LerpTracker()
    {
        if (trackerSprite != null)
        {
            // Tweens the tracker's scale to the bar's scale over 0.5 seconds; when finished, the
            // tween calls TrackerLerpComplete by name.
            _resettingScale = TweenScale.Begin(trackerSprite.gameObject, 0.5f, progressSprite.transform.localScale);
            _resettingScale.method = UITweener.Method.EaseInOut;
            _resettingScale.eventReceiver = this.gameObject;
            _resettingScale.callWhenFinished = "TrackerLerpComplete";
        }
    }

    /// <summary>
    /// Runs the callback set by SetResetCallback, then hides the tracker.
    /// </summary>
    public void TrackerLerpComplete()
    {
        if (_delegateMethod != null)
        {
            _delegateMethod();
        }

        if (trackerSprite != null)
        {
            trackerSprite.gameObject.SetActive(false);
        }
    }

    public bool SpeedUp
    {
        get
        {
            return _speedUp;
        }
        set
        {
            _speedUp = value;
            if (frameSprite != null)
            {
                if (_speedUp)
                {
                    frameSprite.color = speedUpTint;
                }
                else
                {
                    frameSprite.color = defaultTint;
                }
            }
        }
    }

    /// <summary>
    /// When enabled, counter-scales against the scene zoom: ZoomMaxLimit 2 at zoom 4 gives a scale
    /// of 0.5.
    /// </summary>
    public void CorrectZoom(float sceneZoom)
    {
        if (_scaleWithZoom)
        {
            transform.localScale = new Vector3(ZoomMaxLimit / sceneZoom, ZoomMaxLimit / sceneZoom, 1f);
        }
    }
}
