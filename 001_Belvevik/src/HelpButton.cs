/*
 * Ties a radio button to the "helpLabels" player preference that controls help labels. Awake sets
 * the button's starting state from the stored value and subscribes to button changes and to the
 * UI-shown event. Toggling the button stores 1 or 0 and saves. Showing any UI stores 0.
 */
using Belvevik.StateManager.Client.Events;
using UnityEngine;

public class HelpButton : MonoBehaviour
{
    [SerializeField]
    private RadioButton _button;

    void Awake()
    {
        // An unset key returns -1, so the button starts checked; only a stored 0 starts it
        // unchecked.
        if (PlayerPrefs.GetInt("helpLabels", -1) == 0)
        {
            _button.startsChecked = false;
        }
        else
        {
            _button.startsChecked = true;
        }
        _button.onStateChange += ShowHideHelpLabels;
        UIStateManagerEvents.OnUIShownDelegate += UIChanged;
    }

    void OnDestroy()
    {
        UIStateManagerEvents.OnUIShownDelegate -= UIChanged;
    }

    // once a ui gets shown, hide the help, till it is requested again
    private void UIChanged(string resourceId)
    {
        // Stores 0 only when the value is not already 0, so the next Awake starts the button
        // unchecked.
        if (PlayerPrefs.GetInt("helpLabels", -1) != 0)
        {
            Debug.LogError("UIChanged::setting help labels to be 0");
            PlayerPrefs.SetInt("helpLabels", 0);
        }
    }

    void ShowHideHelpLabels(bool on, RadioButton button)
    {
        // Save writes the preference to storage right away.
        PlayerPrefs.SetInt("helpLabels", on ? 1 : 0);
        PlayerPrefs.Save();
    }
}
