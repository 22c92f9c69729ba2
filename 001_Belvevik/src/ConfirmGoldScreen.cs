/*
 * Confirmation screen for spending gold that also holds a per-account checkbox setting saved in
 * PlayerPrefs. Init fills the title with the amount and attaches the confirm handler to the
 * required Alert component; removing the handler before adding it keeps a single subscription.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.Client;
using UnityEngine;

[RequireComponent(typeof(UIController))]
[RequireComponent(typeof(Alert))]
public class ConfirmGoldScreen : MonoBehaviour
{
    public static readonly string RESOURCE_ID = "ConfirmGoldScreen";

    [SerializeField]
    private UIToggle _goldCheckbox;

    [SerializeField]
    private UILabel _title;

    public void Init(int goldAmount)
    {
        _title.text = string.Format(L10NUtils.Localize("confirm_gold_screen_title"), goldAmount);
        //Default the toggle to checked
        _goldCheckbox.isChecked = true;
        // Runs after the default is set, so a stored preference overrides the checked default.
        CheckSetting();

        GetComponent<Alert>().Callback -= OnConfirmClick;
        GetComponent<Alert>().Callback += OnConfirmClick;
    }

    string GetGoldConfirmKey()
    {
        // The key is formatted with the account's instance id, so each account keeps its own
        // setting.
        AccountsService _accounts = (AccountsService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
        return string.Format(SettingsPanel.GOLD_CONFIRM_PLAYER_PREF_KEY, _accounts.GetUserAccount().InstanceAccountId);
    }

    void OnConfirmClick(Alert.Action action)
    {
        if (action == Alert.Action.confirmed)
        {
            // Only a confirmed action stores the checkbox, as 1 or 0; any other action leaves the
            // saved value as it was.
            PlayerPrefs.SetInt(GetGoldConfirmKey(), (_goldCheckbox.isChecked ? 1 : 0));
            PlayerPrefs.Save();
        }
    }

    void CheckSetting()
    {
        if (PlayerPrefs.HasKey(GetGoldConfirmKey()))
        {
            _goldCheckbox.isChecked = (PlayerPrefs.GetInt(GetGoldConfirmKey()) == 1) ? true : false;
        }
    }
}
