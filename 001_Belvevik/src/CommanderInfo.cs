/*
 * Shows a commander's level, XP progress toward the next level and a button that opens a
 * next-level popup. SetCommanderData stores the commander that the click handler later passes to
 * that popup, so the popup gets whatever commander was set last.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.Client;
using UnityEngine;

public class CommanderInfo : MonoBehaviour
{

    [SerializeField] private SimpleProgressBar _progressBar;
    [SerializeField] private GameObject _currentLevelHolder;
    [SerializeField] private UILabel _currentLevelLabel;
    [SerializeField] private UILabel _nextLevelLabel;
    [SerializeField] private UIEventListener _nextLevelButton;

    private CommanderData _currentCommander;

    void Awake()
    {
        _nextLevelButton.onClick += HandleNextLevelClick;
    }

    /// <summary>
    /// At max level (no NextLevel) an alert is shown instead. Otherwise a popup opens with a
    /// background collider that closes it on click, and it receives the stored commander.
    /// </summary>
    private void HandleNextLevelClick(GameObject go)
    {
        if (_currentCommander != null && _currentCommander.NextLevel == null)
        {
            Utilities.ShowAlert(
                Alert.AlertType.confirmOnly,
                L10NUtils.Localize("commander_max_level_popup_title"),
                L10NUtils.Localize("commander_max_level_popup_body"));
            return;
        }

        ControllerData data = new ControllerData();
        data.TypeOfUI = UITypes.POPUP;
        data.Animated = true;
        data.HasBgCollider = true;
        data.CloseOnBgClick = true;

        GameObject commanderNextLevel = ClientSingleton.Instance.UIStateManager.InstantiateUI("PopupWindow", data, "CommanderNextLevelPopup", _currentCommander);
        ClientSingleton.Instance.UIStateManager.ShowUI(commanderNextLevel);
    }

    public void SetCommanderData(CommanderData commander)
    {
        _currentCommander = commander;
        // Resets to the positive XP colour on every call, so a previous non-rostered commander's
        // colour does not carry over.
        _progressBar.SetSpriteColor(Utilities.KOTR_CommanderXP); //XP positive

        if (commander.Commander != null)
        {
            if (!commander.IsRostered)
            {
                _progressBar.SetSpriteColor(Utilities.KOTR_ArmySize_Decrease); //Negative
            }

            _currentLevelLabel.text = L10NUtils.LocalizeNumber(commander.Level.Id);
            _nextLevelButton.gameObject.SetActive(true);

            if (commander.NextLevel == null)
            {
                _progressBar.gameObject.SetActive(false);
                _nextLevelLabel.text = string.Format(L10NUtils.Localize("commander_max_reached"));
                _nextLevelButton.enabled = false;
            }
            else
            {
                _nextLevelButton.enabled = true;
                _progressBar.gameObject.SetActive(true);
                // Both stay 0 when the next level requires 0 exp, so the label then reads 0 of 0.
                var exp = 0;
                var toNextLevel = 0;

                if (commander.NextLevel.RequiredExp == 0)
                {
                    _progressBar.Progress = 0f;
                }
                else
                {
                    // Progress counts only within the current level. With Exp 150, a current level
                    // needing 100 and a next level needing 300, exp is 50, toNextLevel is 200 and
                    // the bar shows 0.25.
                    exp = commander.Commander.Exp - commander.Level.RequiredExp;
                    toNextLevel = commander.NextLevel.RequiredExp - commander.Level.RequiredExp;
                    _progressBar.Progress = ((float)exp) / ((float)toNextLevel);
                }

                _nextLevelLabel.gameObject.SetActive(true);
                _nextLevelLabel.text = string.Format(L10NUtils.Localize("commander_next_level"),
                        L10NUtils.LocalizeNumber(exp), L10NUtils.LocalizeNumber(toNextLevel));
            }
        }
        else
        {
            // Without a commander instance the panel shows the spec's initial level, an empty bar
            // and no next-level button. The label reads 0 out of the gap between the next and
            // current levels' required exp.
            _currentLevelLabel.text = L10NUtils.LocalizeNumber(commander.Spec.InitialLevel);
            _progressBar.Progress = 0f;
            _nextLevelButton.gameObject.SetActive(false);
            _nextLevelLabel.text = string.Format(L10NUtils.Localize("commander_next_level"), 0,
                    L10NUtils.LocalizeNumber(commander.NextLevel.RequiredExp - commander.Level.RequiredExp));
        }
    }
}
