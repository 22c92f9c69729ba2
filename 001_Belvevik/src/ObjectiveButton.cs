/*
 * Shows one objective as a button row: completion icons, a "new" mark, a description, and an
 * optional collect button. An objective counts as complete when its reward id is not null.
 * UpdateWithObjective fills the row from an objective, or from a placeholder text when given null,
 * by calling SetNewAndComplete and then SetDescription. The collect button is optional, and every
 * step that uses it checks for null first.
 */
using Belvevik.Kotr;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

[RequireComponent(typeof(RadioButton))]
public class ObjectiveButton : MonoBehaviour
{
    public GameObject _iconNotComplete;
    public GameObject _iconComplete;
    public GameObject _newMark;
    public GameObject _collectButton;
    public UILabel _descriptionText;
    [SerializeField]
    private UIEventListener _eventListener;

    private string _rewardId;

    public int _noCollectButtonLineWidth = 215;
    public int _withCollectButtonLineWidth = 133;

    /// <summary>
    /// Only registers when a collect button exists; removing before adding keeps the same delegate
    /// from being attached twice.
    /// </summary>
    public void RegisterCollectDelegate(UIEventListener.VoidDelegate onCollect)
    {
        if (_collectButton != null)
        {
            _eventListener.onClick -= onCollect;
            _eventListener.onClick += onCollect;
        }
    }

    public void SetNewAndComplete(bool isNew, string rewardId)
    {
        _newMark.SetActive(isNew);
        _rewardId = rewardId;
        var completed = _rewardId != null;
        if (_collectButton != null)
        {
            // Naming the button after the reward id lets a click delegate, which receives the
            // clicked GameObject, read the reward id from it; incomplete rows get the name
            // "NoCollect".
            _collectButton.name = completed ? _rewardId : "NoCollect";
        }
        _iconComplete.SetActive(completed);
        _iconNotComplete.SetActive(!completed);
        if (_collectButton != null)
        {
            var button = _collectButton.GetComponent<UINetworkImageButton>();
            if (button != null)
            {
                // Tells the network button its pending activity is over before the button is shown
                // or hidden.
                button.OnNetworkActivityComplete();
            }
            _collectButton.SetActive(completed);
        }
        // Color priority: complete is green, otherwise new is white, otherwise grey.
        _descriptionText.color = completed ? NGUITools.ParseColor(Utilities.COLOR_CompleteGreen, 1) : isNew ? Color.white : NGUITools.ParseColor(Utilities.COLOR_Grey, 1);
        _descriptionText.text = _descriptionText.text; //this forces a refresh, showing the new color
    }

    public void SetDescription(string localizedDescription, bool isComplete)
    {
        // Complete rows use the narrower width (133 by default) to leave room for the collect
        // button; other rows get 215.
        _descriptionText.width = isComplete ? _withCollectButtonLineWidth : _noCollectButtonLineWidth;
        _descriptionText.text = localizedDescription;
    }

    public void UpdateWithObjective(Objective objective, bool isNew)
    {
        if (objective != null)
        {
            SetNewAndComplete(isNew, objective.RewardId);
            SetDescription(L10NUtils.Localize(objective.Title), objective.RewardId != null);
        }
        else
        {
            // A null objective resets the row to not new and not complete and shows the
            // "obj_none_desc_short" text.
            SetNewAndComplete(false, null);
            SetDescription(L10NUtils.Localize("obj_none_desc_short"), false);
        }
    }
}
