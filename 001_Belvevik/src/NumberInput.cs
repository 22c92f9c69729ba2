/*
 * Keeps an integer between a minimum and a maximum and shows it, localized, in a text input with
 * plus, minus, max and optional clear buttons. Every change goes through the CurrentValue setter,
 * which clamps the value, rewrites the text, notifies the registered callback and enables or
 * disables the buttons to match the bounds. Holding plus or minus repeats the step from Update,
 * and the step grows along an animation curve the longer the button stays down. Setup must run
 * first to set the bounds. EnableInteraction can lock the whole control, and OnEnable restores
 * that lock when the object is activated again.
 */
using UnityEngine;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;

public class NumberInput : MonoBehaviour
{
    public delegate void OnNumberValueChange(int val);

    /// <summary>
    /// Maps the scaled hold time to a fraction of _maxIncrement, which gives the auto-repeat step
    /// size.
    /// </summary>
    [SerializeField] private AnimationCurve _curve;
    [SerializeField] private UIImageButton _plusButton;
    [SerializeField] private UIImageButton _minusButton;
    [SerializeField] private UIImageButton _maxButton;
    [SerializeField] private UIImageButton _clearButton;
    [SerializeField] private UILabel _maxButtonLabel;
    [SerializeField] private UIInput _input;
    [SerializeField] private UILabel _totalQty;
    [SerializeField] private TutorialStateHandlerNumberInput _plusTutorialHandler;
    
    [SerializeField] private UISprite _plusIcon;
    [SerializeField] private UISprite _minusIcon;
    
    private OnNumberValueChange onValueChange;
    private int _currentValue;
    private int _minSettable;
    private int _maxSettable;
    private int _maxAvailable;
    private float _plusPressTime;
    /// <summary>
    /// Step added per tick when the curve returns 1.
    /// </summary>
    private float _maxIncrement = 100.0f;
    /// <summary>
    /// Converts seconds held into curve time, so 10 seconds of holding reaches curve time 1.
    /// </summary>
    private float _timeRangeScaler = 0.1f;
    private float _minusPressTime;
    private bool _plusPressed;
    private bool _minusPressed;
    private float _lastUpdateTime;
    /// <summary>
    /// Set while EnableInteraction has locked the control, so OnEnable keeps it locked instead of
    /// unlocking it.
    /// </summary>
    private bool _forcedDisabled;

    public TutorialStateHandlerNumberInput TutorialHandler
    {
        get
        {
            return _plusTutorialHandler;
        }
    }

    /// <summary>
    /// Returns the available total passed to Setup, not the settable maximum.
    /// </summary>
    public int GetMaxValue()
    {
        return _maxAvailable;
    }

    public int CurrentValue
    {
        get
        {
            return _currentValue;
        }
        private set
        {
            if (_currentValue != value)
            {
                int oldVal = _currentValue;
                // Clamps to the range from _minSettable to _maxSettable. With a max of 50 and a
                // current value of 50, setting 60 clamps back to 50 and the block below is
                // skipped, so nothing is redrawn or reported.
                _currentValue = Mathf.Max(Mathf.Min(_maxSettable, value), _minSettable);

                if (_currentValue != oldVal)
                {
                    _input.text = L10NUtils.LocalizeNumber(_currentValue);
                    if (onValueChange != null)
                    {
                        onValueChange(_currentValue);
                    }

                    UpdateButtons();
                }
            }
        }
    }

    public void Setup(int displayValue, int maxAvailable, int maxSettable, int minSettable)
    {
        // The text is written directly because the setter below leaves the text alone when the
        // value is unchanged or clamps back to the current value.
        _input.text = L10NUtils.LocalizeNumber(displayValue);
        _maxSettable = maxSettable;
        _minSettable = minSettable;
        _maxAvailable = maxAvailable;

        if (_totalQty != null)
        {
            _totalQty.text = "/" + L10NUtils.LocalizeNumber(maxAvailable);
        }

        CurrentValue = displayValue;
        // Called again because the setter only refreshes the buttons on an actual change, and the
        // bounds may have changed here.
        UpdateButtons();
    }

    public void AddValueChangedCallback(OnNumberValueChange callback)
    {
        // Removing first means a callback registered twice is still called only once per change.
        onValueChange -= callback;
        onValueChange += callback;
    }

    private void Update()
    {
        // Auto-repeat ticks at most every 0.08 seconds, whatever the frame rate. Example: with
        // plus held for 5 seconds the curve is evaluated at 0.5; if the curve gives 0.2 there,
        // each tick adds 20, and the setter clamps the result.
        if(Time.time - _lastUpdateTime > 0.08f)
        {
            _lastUpdateTime = Time.time;
            if (_plusPressed)
            {
                float val = _curve.Evaluate((Time.time - _plusPressTime) * _timeRangeScaler) * _maxIncrement;
                CurrentValue += Mathf.RoundToInt(val);
            }
            else if (_minusPressed)
            {
                float val = _curve.Evaluate((Time.time - _minusPressTime) * _timeRangeScaler) * _maxIncrement;
                CurrentValue -= Mathf.RoundToInt(val);
            }
        }
    }

    /// <summary>
    /// Parses submitted or deselected text after stripping locale separators. Empty text leaves the
    /// value unchanged, and System.Convert.ToInt32 throws on text that is not an integer or is
    /// outside the int range.
    /// </summary>
    private void NumberEntry(string inputString)
    {
        if (!string.IsNullOrEmpty(inputString))
        {
            inputString = L10NUtils.RemoveNumberSeparaters(inputString);

            if (!string.IsNullOrEmpty(inputString))
            {
                CurrentValue = System.Convert.ToInt32(inputString);
            }
        }
    }
    
    private void Start()
    {
        _input.onSubmit += NumberEntry;
        _input.onDeselect += NumberEntry;
        // Each button needs a UIEventListener; press and hover events drive the auto-repeat flags.
        _plusButton.GetComponent<UIEventListener>().onPress += PlusButtonPress;
        _plusButton.GetComponent<UIEventListener>().onHover += PlusButtonHover;
        _minusButton.GetComponent<UIEventListener>().onPress += MinusButtonPress;
        _minusButton.GetComponent<UIEventListener>().onHover += MinusButtonHover;
        _maxButton.GetComponent<UIEventListener>().onPress += MaxButtonPress;
        
        // The clear button is optional.
        if (_clearButton != null)
        {
            _clearButton.GetComponent<UIEventListener>().onPress += ClearButtonPress;
        }
    }
    
    /// <summary>
    /// Moving the pointer off the button stops auto-repeat even though no release arrives.
    /// </summary>
    private void PlusButtonHover(GameObject go, bool hoverOver)
    {
        if (!hoverOver)
        {
            _plusPressed = false;
        }
    }

    /// <summary>
    /// A press steps by one at once and records the time the curve measures from; a release clears
    /// the flag, so Update stops repeating.
    /// </summary>
    private void PlusButtonPress(GameObject go, bool pressed)
    {
        _plusPressed = pressed;
        if (pressed)
        {
            CurrentValue++;
            _plusPressTime = Time.time;
        }
    }

    private void MinusButtonHover(GameObject go, bool hoverOver)
    {
        if (!hoverOver)
        {
            _minusPressed = false;
        }
    }

    /// <summary>
    /// Mirrors PlusButtonPress, stepping downward.
    /// </summary>
    private void MinusButtonPress(GameObject go, bool pressed)
    {
        _minusPressed = pressed;
        if (pressed)
        {
            CurrentValue--;
            _minusPressTime = Time.time;
        }
    }

    private void ClearButtonPress(GameObject go, bool pressed)
    {
        if (pressed)
        {
            CurrentValue = 0;
        }
    }

    /// <summary>
    /// Fires on both press and release; the second call changes nothing because the setter ignores
    /// an unchanged value.
    /// </summary>
    private void MaxButtonPress(GameObject go, bool pressed)
    {
        CurrentValue = _maxSettable;
    }

    /// <summary>
    /// Plus and max work only while the value is below _maxSettable, and minus and clear only while
    /// it is above _minSettable. Reaching a bound also clears the matching pressed flag, so
    /// auto-repeat stops there.
    /// </summary>
    private void UpdateButtons()
    {
        bool val = (_currentValue < _maxSettable);
        bool clearVal = _currentValue > _minSettable;
        
        _maxButton.isEnabled = val;
        _plusButton.isEnabled = val;
        
        if (!val)
        {
            _plusIcon.color = Utilities.KOTR_Grey_Color;
            _plusPressed = false;
        }
        else
        {
            _plusIcon.color = Color.white;
        }

        _minusButton.isEnabled = clearVal;
        
        if(_clearButton != null)
        {
            _clearButton.isEnabled = clearVal;
            _minusIcon.color = Utilities.KOTR_Grey_Color;
        }
        else
        {
            _minusIcon.color = Color.white;
        }

        
        if (!clearVal)
        {
            _minusPressed = false;
        }
    }

    /// <summary>
    /// Unlocking recomputes the button states from the current value. Locking clears the pressed
    /// flags, disables every button, greys the icons and the max label, and deselects and disables
    /// the input so typing stops too.
    /// </summary>
    public void EnableInteraction(bool active)
    {
        _forcedDisabled = !active;
        if(active)
        {
            UpdateButtons();
            _input.enabled = true;
            if (_totalQty != null)
            {
                _totalQty.enabled = true;
                _totalQty.color = _totalQty.color; //Odd workaround to fix bug with labels not updating mesh.
            }
        }
        else
        {
            _plusPressed = false;
            _minusPressed = false;
            _plusButton.isEnabled = false;
            _minusButton.isEnabled = false;
            _maxButton.isEnabled = false;
            _maxButtonLabel.color = Utilities.DisabledTextColor;
            _plusIcon.color = Utilities.KOTR_Grey_Color;
            _minusIcon.color = Utilities.KOTR_Grey_Color;
            _input.selected = false;
            _input.enabled = false;
            if(_clearButton != null)
            {
                _clearButton.isEnabled = false;
            }
        }
    }

    /// <summary>
    /// Reapplies the last lock state.
    /// </summary>
    private void OnEnable()
    {
        EnableInteraction(!_forcedDisabled);
    }

}
