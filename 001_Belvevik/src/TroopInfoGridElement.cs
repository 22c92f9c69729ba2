/*
 * Shows one troop type with its name, thumbnail, assigned and reserve counts, and a disband button
 * that reports this element through onClick.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;

/// <summary>
///     This is responsible for the specific Emblem in the TroopInfoColumn
/// </summary>
public class TroopInfoGridElement : MonoBehaviour
{

    #region Variables
    [SerializeField]
    private UISprite _troopSprite;
    [SerializeField]
    private GameObject _assignmentHolder;
    [SerializeField]
    private UILabel _assignedLabel;
    [SerializeField]
    private UILabel _reserveLabel;
    [SerializeField]
    private UIImageButton _disbandButton;
    [SerializeField]
    private UILabel _nameLabel;
    #endregion

    #region Unity Events
	public UIEventListener.VoidDelegate onClick;
	public int UnitId { get; private set; }

    private void Awake()
    {
        UIEventListener.Get(_disbandButton.gameObject).onClick += HandleDisbandClick;
    }

    #endregion

	#region Methods
	public void SetData(UnitInfo unitInfo, int assigned)
	{
		// The name is set for locked and unlocked units alike.
		this._nameLabel.text = L10NUtils.Localize("unit_TRINITY_UNIT_short_" + unitInfo.Id);

        if (unitInfo.Unlocked)
        {
            _assignmentHolder.SetActive(true);
            // Disbanding is offered only when the reserve count is above zero.
            _disbandButton.gameObject.SetActive(unitInfo.Count > 0);

            _troopSprite.spriteName = "troop_thumb_110px_" + unitInfo.Id;
            _assignedLabel.text = L10NUtils.LocalizeNumber(assigned);
            _reserveLabel.text = L10NUtils.LocalizeNumber(unitInfo.Count);

			// Updated only for unlocked units; a locked unit leaves the previous id in place.
			this.UnitId = unitInfo.Id;
        }
        else
        {
            // Locked units get a shared lock sprite and no counts or disband button.
            _troopSprite.spriteName = "troop_assign_locked";
			_assignmentHolder.SetActive(false);
            _disbandButton.gameObject.SetActive(false);
        }
	}

    private void HandleDisbandClick(GameObject go)
    {
        if (onClick != null)
        {
            // Sends this element rather than the button, which TroopInfoGrid relies on to read
            // UnitId.
            onClick(this.gameObject);
        }
    }
    #endregion
}
