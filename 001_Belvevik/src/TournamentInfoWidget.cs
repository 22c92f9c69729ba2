/*
 * Shows the header panel for one tournament segment: a localized running-mode label, a per-frame
 * countdown, level banding text, the description and a badge sprite. Init must run first, because
 * Update does nothing while no tournament is stored. Each frame, Update re-runs Init whenever the
 * tournament's running mode differs from the cached one. It also raises onNoTimeRemaining while
 * the tournament is not finished and its time remaining is zero or less. The event listeners of
 * the two long-description radio buttons are exposed so an owner can subscribe, and
 * ResetInfoButton unchecks both.
 */
using UnityEngine;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Api;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class TournamentInfoWidget : MonoBehaviour {

    /// <summary>
    /// Format key filled with the running mode's lowercase enum name, so each mode needs its own
    /// localization entry.
    /// </summary>
    private static readonly string TIME_FMT_KEY = "leaderboards_screen_tournament_mode_{0}";
    private static readonly string BANDING_LOC_KEY = "leaderboards_screen_banding_label";
    private static readonly string BANDING_UPPER_LOC_KEY = "leaderboards_screen_banding_above_label";
    private static readonly string NO_BANDING_LOC_KEY = "leaderboards_screen_nobanding_label";
    private static readonly string SINGLE_LOC_KEY = "leaderboards_screen_single_label";
    /// <summary>
    /// Sprite name filled with the tournament's lowercase leaderboard name, so the atlas needs one
    /// badge per leaderboard.
    /// </summary>
    private static readonly string BADGE_PREFIX = "tournament_badge_{0}";
    private static readonly string INFO_NORMAL = "icon-info";
    private static readonly string INFO_HOVER = "icon-info-hover";
    private static readonly string CLOSE_NORMAL = "icon_close";
    private static readonly string CLOSE_HOVER = "icon_close_hover";

    [SerializeField]
    private UILabel _levelBandingInfo;
    [SerializeField]
    private UILabel _leftLabel;
    [SerializeField]
    private UILabel _timeRemaining;
    [SerializeField]
    private UISprite _icon;
    [SerializeField]
    private UILabel _description;
    [SerializeField]
    private RadioButton _longDescriptionRadio;
    [SerializeField]
    private RadioButton _longDescriptionCloseRadio;

    /// <summary>
    /// Raised from Update with this widget's GameObject, on every frame where the expiry condition
    /// holds, not just the first.
    /// </summary>
    public UIEventListener.VoidDelegate onNoTimeRemaining;

    /// <summary>
    /// Null until Init runs; Update checks it to stay idle before then.
    /// </summary>
    private Tournament _tournament;
    private int _segmentIndex;
    /// <summary>
    /// Running mode seen at the last Init or Update, compared each frame to detect mode changes.
    /// </summary>
    private TournamentRunningMode _mode;
    private UIEventListener _longDescriptionButton;
    private UIEventListener _longDescriptionCloseButton;

    /// <summary>
    /// Looks the listeners up once so both getters return cached components; both radio objects
    /// must carry a UIEventListener.
    /// </summary>
    private void Awake() {
        _longDescriptionButton = _longDescriptionRadio.GetComponent<UIEventListener>();
        _longDescriptionCloseButton = _longDescriptionCloseRadio.GetComponent<UIEventListener>();
    }

    public UIEventListener GetLongDescriptionButton() {
        return _longDescriptionButton;
    }

    public UIEventListener GetLongDescriptionCloseButton() {
        return _longDescriptionCloseButton;
    }

    public void ResetInfoButton() {
        // State transition between background and foreground will
        // not preserve the states of the radio buttons.
        _longDescriptionRadio.isChecked = false;
        _longDescriptionCloseRadio.isChecked = false;
    }

    /// <summary>
    /// Stores the tournament and segment, then rebuilds every label; Update also calls it on a mode
    /// change so the labels follow the new mode.
    /// </summary>
    public void Init(Tournament tournament, int segmentIndex) { 
        _tournament = tournament;
        _mode = _tournament.TimeInfo.RunningMode;
        _segmentIndex = segmentIndex;

        _leftLabel.text = L10NUtils.Localize(string.Format(TIME_FMT_KEY, _mode.ToString().ToLower()));
        // The countdown label is hidden once the tournament is finished and shown in every other
        // mode.
        _timeRemaining.gameObject.SetActive(_mode != TournamentRunningMode.FINISHED);
        UpdateTimeRemaining();

        // segmentIndex must be a valid index into the tournament's segment list.
        SetLevelBandingLabel(tournament.Segments.Segments[segmentIndex]);
        _description.text = Utilities.ProcessPlatformString(_tournament.Description);
        _icon.spriteName = string.Format(BADGE_PREFIX, _tournament.LeaderboardName.ToLower());
    }

    /// <summary>
    /// Chooses the text by segment type. An open-ended band (start but no end) uses the 'above' key
    /// with one number, and any other band uses both start and end. GLOBAL needs no numbers, and
    /// every other type shows only the start value. For example, a band starting at 10 with no end
    /// fills the 'above' format with the localized 10.
    /// </summary>
    private void SetLevelBandingLabel(TournamentSegment segment) { 
        if (segment.Type == TournamentSegmentType.BANDING) {
            if (segment.StartValue.HasValue &&
                segment.EndValue.HasValue == false) {
                _levelBandingInfo.text = string.Format(L10NUtils.Localize(BANDING_UPPER_LOC_KEY), L10NUtils.LocalizeNumber(segment.StartValue.Value));
            }
            else {
                _levelBandingInfo.text = string.Format(L10NUtils.Localize(BANDING_LOC_KEY),
                    L10NUtils.LocalizeNumber(segment.StartValue.Value), L10NUtils.LocalizeNumber(segment.EndValue.Value));
            }
        }
        else if (segment.Type == TournamentSegmentType.GLOBAL) {
            _levelBandingInfo.text = L10NUtils.Localize(NO_BANDING_LOC_KEY);
        }
        else {
            _levelBandingInfo.text = string.Format(L10NUtils.Localize(SINGLE_LOC_KEY),
                L10NUtils.LocalizeNumber(segment.StartValue.Value));
        }  
    }

    private void UpdateTimeRemaining() {
        _timeRemaining.text = L10NUtils.LocalizeTime(_tournament.TimeInfo.TimeRemaining);
    }

    /// <summary>
    /// Polls each frame: refresh the countdown, rebuild on a mode change, then check for expiry.
    /// </summary>
    private void Update() {
        if (_tournament != null) {
            UpdateTimeRemaining();

            // Read fresh each frame so a change to the tournament's time info is noticed here.
            TournamentRunningMode mode = _tournament.TimeInfo.RunningMode;
            if (mode != _mode) {
                Init(_tournament, _segmentIndex);
            }

            if (onNoTimeRemaining != null) {
                if (mode != TournamentRunningMode.FINISHED
                    && _tournament.TimeInfo.TimeRemaining <= 0) {
                    onNoTimeRemaining(gameObject);
                }
            }
            // Keeps the cached mode equal to the one just read for the next frame's comparison.
            _mode = mode;
        }
    }
}
