/*
 * Title banner of the login defence report. Init picks the defended or lost colour and localized
 * text from the keep outcome. The show/hide tween group is exposed so that the report screen can
 * play it and react when it finishes.
 */
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class DefenseReportTitle : MonoBehaviour
{
    #region Const

    private static readonly string DEFENDED_LOC_KEY = "login_report_keep_defended";
    private static readonly string LOST_LOC_KEY = "login_report_keep_lost";

    #endregion

    #region Variables

    [SerializeField]
    private UILabel _title;

    [SerializeField]
    private UISprite _glowSprite;

    [SerializeField]
    private UISprite _glowBackSprite;

    [SerializeField]
    private Color _defendedTitleColor;

    [SerializeField]
    private Color _lostTitleColor;

    [SerializeField]
    private Color _startGlowColor;

    [SerializeField]
    private Color _startInnerGlowColor;

    [SerializeField]
    private Color _defendedGlowColor;

    [SerializeField]
    private Color _defendedInnerGlowColor;

    [SerializeField]
    private Color _lostGlowColor;

    [SerializeField]
    private Color _lostInnerGlowColor;

    [SerializeField]
    private TweenGroup _showHideTween;

    [SerializeField]
    private Color _startBgGlowColor;

    [SerializeField]
    private Color _startBgInnerGlowColor;

    [SerializeField]
    private Color _defendedBgGlowColor;

    [SerializeField]
    private Color _defendedBgInnerGlowColor;

    #endregion

    #region Properties

    public TweenGroup ShowHideTweenGroup
    {
        get { return _showHideTween; }
    }

    #endregion

    #region Public

    /// <summary>
    /// A true value selects the defended colour and keep-defended text, and false selects the lost
    /// colour and keep-lost text.
    /// </summary>
    public void Init(bool defended, float tweenDuration = 1f)
    {
        _title.color = defended ? _defendedTitleColor : _lostTitleColor;
        _title.text = L10NUtils.Localize(defended ? DEFENDED_LOC_KEY : LOST_LOC_KEY);
    }

    #endregion
}
