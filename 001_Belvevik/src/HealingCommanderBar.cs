/*
 * Shows a commander's healing state as a label and a progress bar. SetData stores the data and
 * updates both at once, and Update refreshes them every frame while the commander is injured. Both
 * helpers return empty text and 0 progress when the data or its commander is null, or when the
 * commander is not healing.
 */
using Belvevik.Kotr.Model;
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

public class HealingCommanderBar : MonoBehaviour
{
    [SerializeField] private UILabel _label;
    [SerializeField] private SimpleProgressBar _progressBar;

    private CommanderData _data;

    private string GetProgressBarText(CommanderData data)
    {
        string result = string.Empty;
        if (data != null && data.Commander != null && data.Commander.IsHealing)
        {
            if (data.IsRostered)
            {
                // Rostered commanders show the remaining heal time, with negative values shown as
                // 0. Others show the total heal time.
                result = L10NUtils.Localize("commander_states_title_healing") + " " + L10NUtils.LocalizeTime(System.Math.Max(0, data.Commander.HealingTimeLeft));
            }
            else
            {
                result = L10NUtils.LocalizeTime(System.Math.Max(0, data.Commander.TotalHealTime));
            }
        }
        return result;
    }

    private float CalculateProgress(CommanderData data)
    {
        float result = 0f;
        if (data != null && data.Commander != null && data.Commander.IsHealing)
        {
            if (data.IsRostered)
            {
                // Example: a HealingCompletion of 0.3 puts the bar at 0.7, so the bar shrinks as
                // healing completes. Unrostered commanders use 1 minus InjuredPercentage instead.
                result = 1f - data.Commander.HealingCompletion;
            }
            else
            {
                result = 1f - data.Commander.InjuredPercentage;
            }
        }
        return result;
    }

    public void SetData(CommanderData data)
    {
        _data = data;
        _label.text = GetProgressBarText(data);
        _progressBar.Progress = CalculateProgress(data);
    }

    private void Update()
    {
        // The refresh is gated on IsInjured, while the helpers check IsHealing. An injured
        // commander that is not healing therefore gets empty text and 0 progress each frame.
        if (_data != null && _data.Commander != null && _data.Commander.IsInjured)
        {
            _label.text = GetProgressBarText(_data);
            _progressBar.Progress = CalculateProgress(_data);
        }
    }
}
