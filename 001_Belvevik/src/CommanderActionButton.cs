/*
 * Represents one commander action as a button. Setup stores the action and shows the matching icon
 * sprite on the background. For GoldAction it hides the background and shows the gold button
 * instead. Awake applies the stored action, and GetAction reads it back.
 */
using Belvevik.Shared.Utility;
using UnityEngine;

public class CommanderActionButton : MonoBehaviour
{
    public enum CommanderActions
    {
        ShowInCommandersScreen,
        ShowDefencesScreen,
        RemoveFromDefenses,
        ViewOnMap,
        Recall,
        GoldAction,
        Swap
    }

    [SerializeField] private UISprite _background;
    [SerializeField] private UINetworkImageButton _goldButton;
    /// <summary>
    /// Public so that the owner can attach click handlers and then use GetAction to tell which
    /// action was clicked.
    /// </summary>
    public UIEventListener Listener;


    private CommanderActions _action;

    public CommanderActions GetAction()
    {
        return _action;
    }

    private void Awake()
    {
        // Before any Setup call the stored action is the enum default, ShowInCommandersScreen, so
        // that icon is shown.
        Setup(_action);
    }

    public void Setup(CommanderActions action)
    {
        _action = action;

        // The gold button is hidden first so that only GoldAction turns it back on.
        _goldButton.gameObject.SetActive(false);

        switch (_action)
        {
            case CommanderActions.ShowInCommandersScreen:
                Utilities.ChangeSprite(_background, "icon_footer_commander");
                break;
            case CommanderActions.RemoveFromDefenses:
                Utilities.ChangeSprite(_background, "icon_defense_remove");
                break;
            case CommanderActions.ShowDefencesScreen:
                Utilities.ChangeSprite(_background, "icon_footer_defense");
                break;
            case CommanderActions.ViewOnMap:
                Utilities.ChangeSprite(_background, "icon_footer_map");
                break;
            case CommanderActions.Recall:
                Utilities.ChangeSprite(_background, "icon_footer_recall");
                break;
            case CommanderActions.Swap:
                Utilities.ChangeSprite(_background, "icon_footer_swap");
                break;
            case CommanderActions.GoldAction:
                // This is the only case that changes the background's visibility; the other cases
                // change just its sprite.
                _background.gameObject.SetActive(false);
                _goldButton.gameObject.SetActive(true);
                break;
        }
    }
}
