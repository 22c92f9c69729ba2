/*
 * Shows a premium-currency price on a button, picks its sprites from the button type, the price
 * and the locked flag, and handles the click. A new price appears at once when _noValue is set or
 * the spinner is showing. Otherwise SetText starts a blink, which Update plays as a fade-out, a
 * text swap and a fade-in. A click opens the buy-gold screen when the player lacks currency and
 * may ask for confirmation; otherwise it switches to the spinner and calls OnClick. The spinner
 * and the disabled collider stay until ResetButton is called.
 */
using UnityEngine;
using Belvevik.Kotr.Context;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Service;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;

public class PremiumButton : MonoBehaviour
{
    public enum ButtonType
    {
        Premium = 0,
        Speedup = 1,
        NoIcon = 2
    }

    public delegate void OnPremiumButtonClick(GameObject gameObject);
    /// <summary>
    /// Must be set for clicks to do anything, since OnButtonClick ignores clicks while it is null.
    /// </summary>
    public OnPremiumButtonClick OnClick;

    protected enum State
    {
        ShowButton = 0,
        Spinner = 1
    }

    /// <summary>
    /// In the Spinner state the button collider is disabled and the button panel fades out.
    /// </summary>
    protected State _state;

    [SerializeField] protected UILabel _ammountLabel;
    [SerializeField] protected UIImageButton _button;
    [SerializeField] protected UIEventListener _eventListener;
    [SerializeField] protected UIPanel _buttonPanel;
    [SerializeField] protected UIPanel _spinnerPanel;
    /// <summary>
    /// Price the label shows, or the price it is fading toward during a blink.
    /// </summary>
    [SerializeField] protected int _newPremValue;
    /// <summary>
    /// Previous price, compared with _premValue to detect a move to or from zero.
    /// </summary>
    [SerializeField] protected int _oldPremValue = -1;
    [SerializeField] protected int _premValue = 0;
    protected ButtonType _premiumButtonType;
    /// <summary>
    /// When true, the next SetText applies the text at once instead of blinking; OnEnable and
    /// ResetButton set it.
    /// </summary>
    protected bool _noValue = true;
    protected bool _isLocked = false;
    protected IUIStateManager _stateManager;
    protected bool _blink = false;
    protected bool _blinkHide = false;
    /// <summary>
    /// When set, Update keeps the button faded out while the price is zero or less.
    /// </summary>
    protected bool _hideWhenFree = false;

    /// <summary>
    /// Setting the type (or IsLocked below) redraws the text and sprites using the current price.
    /// </summary>
    public ButtonType PremiumButtonType
    {
        get
        {
            return _premiumButtonType;
        }
        set
        {
            _premiumButtonType = value;
            SetText(PremiumValue);
            UpdateSprite();
        }
    }

    public bool IsLocked
    {
        get
        {
            return _isLocked;
        }
        set
        {
            _isLocked = value;
            SetText(PremiumValue);
            UpdateSprite();
        }
    }

    private void OnEnable()
    {
        _noValue = true;
    }

    /// <summary>
    /// Same as ActivateSpinner: blocks clicks and shows the spinner until ResetButton.
    /// </summary>
    public void ForceSpinner()
    {
        _button.collider.enabled = false;
        _state = State.Spinner;
        _spinnerPanel.gameObject.SetActive(true);
    }

    public int PremiumValue
    {
        get
        {
            return _premValue;
        }
        set
        {
            // Ignored while the GameObject is inactive, so the price is not stored then; OnEnable
            // then marks the next price to show without a blink.
            if (this.gameObject.activeSelf)
            {
                if (_premValue != value)
                {
                    _oldPremValue = _premValue;
                }

                _premValue = value;

                SetText(_premValue);
            }
        }
    }

    public void ResetButton()
    {
        _state = State.ShowButton;
        _spinnerPanel.gameObject.SetActive(false);
        _button.collider.enabled = true;
        _blink = false;
        _blinkHide = false;
        _noValue = true;
    }

    /// <summary>
    /// Starts fully transparent so Update fades the button in; remove-then-add keeps a single click
    /// subscription, and ResetButton puts the button in the ShowButton state.
    /// </summary>
    private void Awake()
    {
        _buttonPanel.alpha = 0f;

        _eventListener.onClick -= OnButtonClick;
        _eventListener.onClick += OnButtonClick;

        UpdateSprite();
        ResetButton();

        this._stateManager = ClientSingleton.Instance.UIStateManager;
    }

    /// <summary>
    /// Applies the text at once in the spinner state or after a reset; otherwise it starts a blink
    /// only when the price differs from the last one shown. Example: _newPremValue is 10 and
    /// PremiumValue becomes 20, so _premValue is 20 when SetText runs, the blink starts, and
    /// _newPremValue becomes 20 for Update to display.
    /// </summary>
    protected void SetText(int value)
    {
        if (_state.Equals(State.ShowButton) == false || _noValue)
        {
            _noValue = false;

            _newPremValue = value;
            _oldPremValue = value;

            _blink = false;

            // A price of zero or less shows the free label, which takes precedence over the empty
            // locked label.
            if (value <= 0)
            {
                _ammountLabel.text = L10NUtils.Localize("queue_speedup_free_label");
            }
            else if (_isLocked)
            {
                _ammountLabel.text = string.Empty;
            }
            else
            {
                _ammountLabel.text = L10NUtils.LocalizeNumber(value);
            }

            UpdateSprite();
        }
        else if (_newPremValue != _premValue)
        {
            _blink = true;
            _blinkHide = true;
            _newPremValue = value;
        }

        // Refreshes the sprites when the price moves to or from zero and no blink is pending,
        // because the free state uses other sprites and label offsets; a pending blink refreshes
        // them when its text swaps.
        if (_oldPremValue == 0 || _premValue == 0)
        {
            if (_oldPremValue != _premValue && !_blink)
            {
                UpdateSprite();
            }
        }
    }

    /// <summary>
    /// Alpha rates per second: fade-in at 2 normally, fade-out at 5 while hidden for being free,
    /// blink fade-out and fade-in at 5, and spinner fade-out at 4. Mathf.Clamp01 keeps alpha within
    /// 0 to 1, and UpdateLater runs after each frame's fade for subclasses.
    /// </summary>
    private void Update()
    {
        switch (_state)
        {
            case State.ShowButton:
                if (!_blink)
                {
                    if (_hideWhenFree && _premValue <= 0)
                    {
                        _buttonPanel.alpha = Mathf.Clamp01(_buttonPanel.alpha - Time.deltaTime * 5f);
                    }
                    else
                    {
                        _buttonPanel.alpha = Mathf.Clamp01(_buttonPanel.alpha + Time.deltaTime * 2f);
                    }
                }
                else if (_blinkHide)
                {
                    _buttonPanel.alpha = Mathf.Clamp01(_buttonPanel.alpha - Time.deltaTime * 5f);
                    // Near zero alpha the label swaps to the pending price while invisible, and
                    // the last branch then fades it back in.
                    if (_buttonPanel.alpha <= 0.01f)
                    {
                        _blinkHide = false;
                        if (_newPremValue <= 0)
                        {
                            _ammountLabel.text = L10NUtils.Localize("queue_speedup_free_label");
                        }
                        else if (_isLocked)
                        {
                            _ammountLabel.text = string.Empty;
                        }
                        else
                        {
                            _ammountLabel.text = L10NUtils.LocalizeNumber(_newPremValue);
                        }
                        UpdateSprite();
                    }
                }
                else if (_hideWhenFree && _newPremValue <= 0)
                {
                }
                else
                {
                    _buttonPanel.alpha = Mathf.Clamp01(_buttonPanel.alpha + Time.deltaTime * 5f);
                    // The blink ends once alpha is back near full.
                    if (_buttonPanel.alpha >= 0.99f)
                    {
                        _blinkHide = false;
                        _blink = false;
                    }
                }
                break;
            case State.Spinner:
                _buttonPanel.alpha = Mathf.Clamp01(_buttonPanel.alpha - Time.deltaTime * 4f);
                break;
        }
        UpdateLater();
    }

    protected virtual void UpdateLater()
    {

    }
    
    /// <summary>
    /// The label's x offset depends on the type and on whether the price is free. A locked button
    /// gets the disabled sprite and an empty label, and the chosen normal sprite is then applied to
    /// the target sprite.
    /// </summary>
    protected virtual void UpdateSprite()
    {
        switch (PremiumButtonType)
        {
            //Premium Commons (gold) - Buy
            case ButtonType.Premium:
                if (PremiumValue <= 0)
                {
                    _ammountLabel.transform.localPosition = new Vector3(45, 9, -0.5f);

                    _button.normalSprite = "button_gold_purchase_normal";
                    _button.hoverSprite = "button_gold_purchase_hover";
                    _button.pressedSprite = "button_gold_purchase_pressed";
                }
                else
                {
                    _ammountLabel.transform.localPosition = new Vector3(55, 9, -0.5f);

                    _button.normalSprite = "button_gold_purchase_normal";
                    _button.hoverSprite = "button_gold_purchase_hover";
                    _button.pressedSprite = "button_gold_purchase_pressed";
                }
                break;

            //Premium Speedups - Speedup
            case ButtonType.Speedup:
                if (PremiumValue <= 0)
                {
                    _ammountLabel.transform.localPosition = new Vector3(67, 9, -0.5f);

                    _button.normalSprite = "button_free_speedup_normal";
                    _button.hoverSprite = "button_free_speedup_hover";
                    _button.pressedSprite = "button_free_speedup_pressed";
                }
                else
                {
                    _ammountLabel.transform.localPosition = new Vector3(79, 9, -0.5f);

                    _button.normalSprite = "button_gold_speedup_normal";
                    _button.hoverSprite = "button_gold_speedup_hover";
                    _button.pressedSprite = "button_gold_speedup_pressed";
                }
                break;

            //Premium Upgrades or Research (gold) - Buy
            case ButtonType.NoIcon:
                if (PremiumValue <= 0)
                {
                    _ammountLabel.transform.localPosition = new Vector3(45, 9, -0.5f);

                    _button.normalSprite = "button_gold_buy_normal";
                    _button.hoverSprite = "button_gold_buy_hover";
                    _button.pressedSprite = "button_gold_buy_pressed";
                }
                else
                {
                    _ammountLabel.transform.localPosition = new Vector3(55, 9, -0.5f);

                    _button.normalSprite = "button_gold_buy_normal";
                    _button.hoverSprite = "button_gold_buy_hover";
                    _button.pressedSprite = "button_gold_buy_pressed";
                }
                break;
        }

        if (IsLocked)
        {
            _ammountLabel.text = string.Empty;

            _button.normalSprite = "button_gold_disabled";
            _button.hoverSprite = "button_gold_disabled";
            _button.pressedSprite = "button_gold_disabled";
        }

        _button.target.spriteName = _button.normalSprite;
    }

    /// <summary>
    /// Locked buttons and buttons without OnClick ignore clicks. With too little premium currency,
    /// BuyGoldScreen is shown unless it is already on the UI stack. An affordable positive price
    /// asks for confirmation when the setting says so, and prices of zero or less go straight to
    /// DoClick.
    /// </summary>
    protected virtual void OnButtonClick(GameObject go)
    {
        if (OnClick != null && !_isLocked)
        {
            if (KotrContext.Instance.Model.Resources.PremiumCurrency < PremiumValue)
            {
                GameObject buyGoldObj = this._stateManager.GetFromStack("BuyGoldScreen");
                if (buyGoldObj == null)
                {
                    buyGoldObj = this._stateManager.InstantiateUI("BuyGoldScreen");
                    this._stateManager.ShowUI(buyGoldObj);
                }
            }
            else if (PremiumValue > 0)
            {
                if (ShouldConfirm())
                {
                    // OnConfirmClick runs DoClick only on a confirmed action.
                    GameObject confirmObj = this._stateManager.
                    InstantiateUI(ConfirmGoldScreen.RESOURCE_ID, string.Empty, string.Empty, Alert.AlertType.confirmOrCancel, new Alert.AlertDismissedCallBack(
                        this.OnConfirmClick));

                    if (confirmObj != null)
                    {
                        confirmObj.GetComponent<ConfirmGoldScreen>().Init(PremiumValue);

                        this._stateManager.ShowUI(confirmObj);
                    }
                }
                else
                {
                    DoClick();
                }
            }
            else
            {
                DoClick();
            }
        }
    }

    /// <summary>
    /// The settings format string is filled with the account id, so the confirmation preference is
    /// stored per account.
    /// </summary>
    protected string GetGoldConfirmKey()
    {
        AccountsService service = (AccountsService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
        return string.Format(SettingsPanel.GOLD_CONFIRM_PLAYER_PREF_KEY, service.GetUserAccount().InstanceAccountId);
    }

    /// <summary>
    /// Confirmation defaults to on when no preference is stored; any stored value other than 1
    /// turns it off.
    /// </summary>
    protected bool ShouldConfirm()
    {
        int val = 1;

        if (PlayerPrefs.HasKey(GetGoldConfirmKey()))
        {
            val = PlayerPrefs.GetInt(GetGoldConfirmKey());
        }

        return (val == 1);
    }

    protected void OnConfirmClick(Alert.Action action)
    {
        if (action == Alert.Action.confirmed)
        {
            DoClick();
        }
    }

    public void ActivateSpinner()
    {
        _button.collider.enabled = false;
        _state = State.Spinner;
        _spinnerPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// The spinner goes first, so clicks are blocked before OnClick runs.
    /// </summary>
    protected void DoClick()
    {
        ActivateSpinner();
        OnClick(gameObject);
    }

    /// <summary>
    /// The button and spinner panels are both clipped by the given panel.
    /// </summary>
    public void SetClippingPanel(UIPanel panel)
    {
        _buttonPanel.cascadeClipping = true;
        _buttonPanel.parentClippingPanel = panel;

        _spinnerPanel.cascadeClipping = true;
        _spinnerPanel.parentClippingPanel = panel;
    }
}
