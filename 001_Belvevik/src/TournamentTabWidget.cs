/*
 * Styles a tournament tab by the running mode stored in its tab data. Awake hooks the sibling
 * DigitTabWidget's data and size events. New data is read as a TournamentTabData from args[0] and
 * passed to UpdateState, while size changes resize the grey and dark backgrounds to the tab's
 * rounded dimensions. UpdateState picks which of three sprites is visible and serves as the radio
 * button's off sprite, and sets the label colour.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Api;

[RequireComponent(typeof(DigitTabWidget))]
public class TournamentTabWidget : MonoBehaviour {

    /// <summary>
    /// The ranking view passes this id as the tab resource for its scroll tabs.
    /// </summary>
    public static readonly string RES_ID = "TournamentTabWidget";

    [SerializeField]
    private UISprite _darkSprite;
    [SerializeField]
    private UISprite _greySprite;
    [SerializeField]
    private UISprite _offSprite;

    private DigitTabWidget _tabWidget;

    /// <summary>
    /// InitState runs here so the tab shows the off style until data arrives.
    /// </summary>
    private void Awake() {
        _tabWidget = GetComponent<DigitTabWidget>();
        _tabWidget.onUpdateData -= OnTabDataChange;
        _tabWidget.onUpdateData += OnTabDataChange;
        _tabWidget.onChangeSize -= OnTabSizeChange;
        _tabWidget.onChangeSize += OnTabSizeChange;

        InitState();
    }

	private void OnTabDataChange(GameObject go) {
        // Tabs with no args keep their current style.
        if (_tabWidget.Data.args != null && _tabWidget.Data.args.Length > 0) {
            TournamentTabData trtd = (TournamentTabData) _tabWidget.Data.args[0];
            UpdateState(trtd);
        }
    }

    private void OnTabSizeChange(GameObject go) {
        Vector2 dimensions = _tabWidget.Dimensions;
        _greySprite.width = (int) Utilities.Round(dimensions.x);
        _greySprite.height = (int) Utilities.Round(dimensions.y);
        _darkSprite.width = (int) Utilities.Round(dimensions.x);
        _darkSprite.height = (int) Utilities.Round(dimensions.y);
    }

    public void UpdateState(TournamentTabData data) {
        // ANNOUNCING and FINISHED share the grey background and differ only in label colour.
        // RUNNING uses the dark background with white text, and any other mode falls back to the
        // off style.
        switch (data.runningMode) {
            case TournamentRunningMode.ANNOUNCING:
                _greySprite.gameObject.SetActive(true);
                _darkSprite.gameObject.SetActive(false);
                _offSprite.gameObject.SetActive(false);
                _tabWidget.RadioButton.offSprite = _greySprite;
                _tabWidget.RadioButton.label.color = Utilities.KOTR_Yellow_Color;
                break;
            case TournamentRunningMode.FINISHED:
                _greySprite.gameObject.SetActive(true);
                _darkSprite.gameObject.SetActive(false);
                _offSprite.gameObject.SetActive(false);
                _tabWidget.RadioButton.offSprite = _greySprite;
                _tabWidget.RadioButton.label.color = Utilities.KOTR_WhiteHalfOpacity_Color;
                break;
            case TournamentRunningMode.RUNNING:
                _greySprite.gameObject.SetActive(false);
                _darkSprite.gameObject.SetActive(true);
                _offSprite.gameObject.SetActive(false);
                _tabWidget.RadioButton.offSprite = _darkSprite;
                _tabWidget.RadioButton.label.color = Color.white;
                break;
            default:
                InitState();
                break;
        }
    }

    /// <summary>
    /// Off style: only the off sprite is visible and the label is white.
    /// </summary>
    private void InitState() {
        _greySprite.gameObject.SetActive(false);
        _darkSprite.gameObject.SetActive(false);
        _offSprite.gameObject.SetActive(true);
        _tabWidget.RadioButton.offSprite = _offSprite;
        _tabWidget.RadioButton.label.color = Color.white;
    }

}
