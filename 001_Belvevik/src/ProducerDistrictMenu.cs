/*
 * Drives a producer district's radial menu: a collect button, a crate and background art picked by
 * fill level, zoom-dependent extra details, and the harvest effect. SetProducedAndCap stores the
 * amounts that Update turns into texture choices each frame, and it attaches the collect click
 * listener once something is ready to collect. A click removes the listener and calls the stored
 * handler. ShowHarvestEffect sets _isHarvesting, which blocks repeat effects and re-attaching the
 * listener. ShowResourceGain clears that flag and attaches the listener again.
 */
using UnityEngine;
using System.Collections;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using System.Collections.Generic;
using System;

public class ProducerDistrictMenu : DistrictMenu, IDistrictMenu, IProducerDistrictMenu
{
    private const float SILVER_X_OFFSET = 0f;
    private const float SILVER_Y_OFFSET = 210f;
    private const float SHOWING_ZOOM_LEVEL = 0.45f;

    private OnPressCollectButton _pressCollectButton;

    public UIImageButton _collectButton;
    public UILabel _resourceLabel;
    public UILabel _silverLabel;
    public GameObject _normalEffect;
    public UILabel _perHourRate;
    public GameObject _perHourShadow;
    public UILabel _producedTotal;
    public GameObject _producedTotalShadow;
    public UISprite _progressBar;
    public UITexture _crateTexture;
    public UITexture _bgTexture;
    public List<Texture> _crateList;
    public List<Texture> _bgList;
    public GameObject _spinnerWheel;

    [SerializeField]
    private BaseTutorialStateHandler _tutorialHandler;

    bool _showingExtras;
    PanZoom _panZoom;
    int _perHourRateValue;
    bool _isHarvesting;

    private IUIStateManager _stateManager;

    private double _resourceCurrent;
    /// <summary>
    /// Starting at 1 keeps Update's first division at 0 / 1, which picks the first crate texture
    /// before any cap arrives.
    /// </summary>
    private double _resourceCap = 1;

    /// <summary>
    /// Cap value that selects the last background texture; caps at or above it use the last entry.
    /// </summary>
    public double maxCap = 10000;

    public void SetCollectButtonHandler(OnPressCollectButton handler)
    {
        _pressCollectButton = handler;
    }

    void Update()
    {
        if (_crateList != null && _crateList.Count > 0)
        {
            var fillPercentage = _resourceCurrent / _resourceCap;
            // Index is fill times count, truncated and clamped to the last entry; with 4 textures,
            // 2500 of 10000 gives 0.25 × 4 = 1, and a full crate gives 4, clamped to 3.
            var textureElement = _crateList[(int)Math.Min(fillPercentage * _crateList.Count, _crateList.Count - 1)];

            _crateTexture.transform.localScale = new Vector3(textureElement.width, textureElement.height, 1);
            _crateTexture.mainTexture = textureElement;
        }

        if (_bgList != null && _bgList.Count > 0)
        {
            // Background tracks the cap itself, not the stored amount; with 3 textures, a cap of
            // 5000 against 10000 gives 1.5, truncated to index 1.
            var fillPercentage = _resourceCap / maxCap;
            var textureElement = _bgList[(int)Math.Min(fillPercentage * _bgList.Count, _bgList.Count - 1)];

            _bgTexture.transform.localScale = new Vector3(textureElement.width, textureElement.height, 1);
            _bgTexture.mainTexture = textureElement;
        }
    }

    public void SetIconData(Color iconBGColor, string iconName, string districtId)
    {
        _progressBar.color = iconBGColor;
        // Normal and disabled states share the plain icon, while pressed and hover use the icon
        // name with "_hover" added.
        _collectButton.normalSprite = iconName;
        _collectButton.disabledSprite = iconName;
        _collectButton.pressedSprite = iconName + "_hover";
        _collectButton.hoverSprite = iconName + "_hover";
        _collectButton.target.spriteName = iconName;

        _tutorialHandler.AdditionalInfo = districtId;
        _tutorialHandler.Value = null;
        // The district id and a null value are set before the ready flag, so the tutorial handler
        // has its data when it registers.
        _tutorialHandler.ReadyToRegister = true;
    }

    void Awake()
    {
        var panZoom = (PanZoom)ClientSingleton.Instance.UIStateManager.SceneComponents["CameraController"];
        // Removing before adding avoids a double subscription to the camera controller's
        // normalized zoom.
        panZoom.OnZoomNormalizedChanged -= ZoomChanged;
        panZoom.OnZoomNormalizedChanged += ZoomChanged;
        _panZoom = panZoom;

        _resourceLabel.text = string.Empty;
        _silverLabel.text = string.Empty;

        // When each gain label's tween group finishes, its text is cleared so the next gain starts
        // empty.
        _resourceLabel.transform.parent.GetComponent<TweenGroup>().onFinished += ResourceFinished;
        _silverLabel.transform.parent.GetComponent<TweenGroup>().onFinished += BonusFinished;
    }

    void OnDestroy()
    {
        if (_panZoom != null)
        {
            _panZoom.OnZoomNormalizedChanged -= ZoomChanged;
        }
    }

    void ZoomChanged( float normalizedZoomLevel )
    {
        var show = normalizedZoomLevel > SHOWING_ZOOM_LEVEL;
        ShowExtraDetails(show);
    }

    public void Collect()
    {
        // Lets other code trigger the same path as a button click.
        OnCollectClick(null);
    }

    void OnCollectClick(GameObject button)
    {
        // unregisters the method, which will re-register if the mark needs to be collected
        if (_pressCollectButton != null)
        {
            UIEventListener.Get(_collectButton.gameObject).onClick -= OnCollectClick;
            _pressCollectButton();
        }
    }

    private void ResourceFinished(MonoBehaviour tweenGroup)
    {
        _resourceLabel.text = string.Empty;
    }

    private void BonusFinished(MonoBehaviour tweenGroup)
    {
        _silverLabel.text = string.Empty;
    }

    public void ShowExtraDetails(bool show)
    {
        if (_showingExtras != show)
        {
            _showingExtras = show;
            // The per-hour row appears only while extras are shown and the stored rate is above
            // zero; that check runs only when show flips.
            _perHourShadow.SetActive(_showingExtras && _perHourRateValue > 0);
            _perHourRate.gameObject.SetActive(_showingExtras && _perHourRateValue > 0);
            _producedTotalShadow.SetActive(_showingExtras);
            _producedTotal.gameObject.SetActive(_showingExtras);
        }
    }

    public void SetProducedAndCap(double produced, int cap)
    {
        _resourceCurrent = produced;
        _resourceCap = cap;

        // The produced amount is cut to an int for display, so 12.9 appears as 12.
        _producedTotal.text = string.Format(L10NUtils.Localize("production_cap"), L10NUtils.LocalizeNumber((int)produced), L10NUtils.LocalizeNumber(cap));

        // fix the case where the player changed the settlement before the harvest has finished.
        if (produced > 0 && !_isHarvesting)
        {
            UIEventListener.Get(_collectButton.gameObject).onClick -= OnCollectClick; // prevents adding the delegate many times
            UIEventListener.Get(_collectButton.gameObject).onClick += OnCollectClick;
        }
    }

    public void SetPerHourRate(int perHourRate)
    {
        _perHourRateValue = perHourRate;
        // A rate of zero or less clears the text instead of showing a rate.
        if (_perHourRateValue <= 0)
        {
            _perHourRate.text = string.Empty;
        }
        else
        {
            _perHourRate.text = string.Format(L10NUtils.Localize("something_ph_color"), Utilities.COLOR_White, L10NUtils.LocalizeNumber(perHourRate));
        }
    }

    public void ShowHarvestEffect()
    {
        if (_isHarvesting)
            return;

        // Picks one of two harvest sounds with about even odds.
        var sound = UnityEngine.Random.value > 0.50f ? ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/Harvest_Box_UI_1", typeof(AudioClip)) as AudioClip
                                                     : ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/Harvest_Box_UI_2", typeof(AudioClip)) as AudioClip;
        ClientSingleton.Instance.AudioManager.PlaySound(sound, 1.0f, 1.0f, true);

        GameObject effect = (GameObject)GameObject.Instantiate(_normalEffect);
        // The effect is parented to this menu's parent at a fixed local offset, so it outlives
        // this menu object.
        effect.transform.parent = transform.parent;
        effect.transform.localPosition = new Vector3(15f, 45f, 50f);
        _isHarvesting = true;

        _spinnerWheel.SetActive(true);
        // The spinner is hidden after three seconds unless ShowResourceGain has already hidden it.
        StartCoroutine(HideSpinnerDelay());
    }

	IEnumerator HideSpinnerDelay()
	{
		yield return new WaitForSeconds(3);
		// Skips the call if the spinner is already off.
		if (_spinnerWheel.activeSelf)
		{
			_spinnerWheel.SetActive(false);
		}
	}
    public void ShowResourceGain(string resourceType, int resource)
    {
        _resourceLabel.text = L10NUtils.Localize(resourceType) + " +" + resource;
        _silverLabel.gameObject.SetActive(false);
        // A gain of zero or less keeps the resource label hidden, though its tween still plays.
        _resourceLabel.gameObject.SetActive(resource > 0);
        _resourceLabel.transform.parent.GetComponent<TweenGroup>().Play(true);

        _silverLabel.alpha = 0f;

        // reseting this button to be able to show details again
        UIEventListener.Get(_collectButton.gameObject).onClick -= OnCollectClick; // prevent adding the delegate many times
        UIEventListener.Get(_collectButton.gameObject).onClick += OnCollectClick;
        // Clearing the flag is what allows the next ShowHarvestEffect to run.
        _isHarvesting = false;
        _spinnerWheel.SetActive(false);
    }

    public void SetProgress(float newProgress)
    {
        // NGUI fill amount runs from 0 (empty) to 1 (full).
        _progressBar.fillAmount = newProgress;
    }
}
