/*
 * Drives the lower strip of a troop list entry, which shows nothing, a status line, an add or
 * remove button, or assigned and reserve counts. Assigning the state property switches child
 * visibility. For the Button state, the current ButtonState picks which coloured button appears,
 * so CurrentButtonState has to be set before state. Clicks on either button are reported through
 * onClick with this entry's own GameObject.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

/// <summary>
///     This contains all the data of the button on the TroopList 
/// </summary>
public class TroopBottom : MonoBehaviour
{
    #region Variables
    public enum State
    {
        Empty,
        Status,
        Button,
		AssignReserve,
    }

    public enum ButtonState
    {
        No,
        Add,
        Remove,
    }
    /// <summary>
    /// Read only when state is set to Button; changing it later has no visible effect until state
    /// is assigned again.
    /// </summary>
    public ButtonState CurrentButtonState;
    [SerializeField]
    private UIImageButton _buttonGrey;
    [SerializeField]
    private UIImageButton _buttonGreen;
    [SerializeField]
    private UILabel _buttonLabel;
    [SerializeField]
    private UILabel _statusLabel;

	[SerializeField]
	private GameObject _reserveAssignGroup;
	[SerializeField]
	private UILabel _reserveValue;
	[SerializeField]
	private UILabel _assignedValue;

    /// <summary>
    /// The initializer does not run the state setter, so children keep their prefab visibility
    /// until state is first assigned.
    /// </summary>
    private State _state = State.Button;
    #endregion

    #region Unity Events
    private void Awake()
    {
        // Both buttons share one handler, so listeners cannot tell grey from green; they receive
        // this component's GameObject either way.
        UIEventListener.Get(_buttonGrey.gameObject).onClick += HandleClick;
        UIEventListener.Get(_buttonGreen.gameObject).onClick += HandleClick;
    }
    #endregion

    #region Methods
    public UIEventListener.VoidDelegate onClick;

    private void HandleClick(GameObject go)
    {
        if (onClick != null)
        {
            onClick(this.gameObject);
        }
    }

	public void SetAssignReserveText(int assignAmmount, int reserveAmmount)
	{
		_reserveValue.text = string.Format(L10NUtils.Localize("troop_button_lower_assign"), assignAmmount);
		_assignedValue.text = string.Format(L10NUtils.Localize("troop_button_lower_reserve"), reserveAmmount);
	}

    public void SetStatusText(string text)
    {
        // The comparison leaves the label untouched when the text is equal, so repeated calls with
        // the same string do no label work.
        if (text != _statusLabel.text)
        {
            _statusLabel.text = text;
        }
    }

    public void SetButtonText(string text)
    {
        if (text != _buttonLabel.text)
        {
            _buttonLabel.text = text;
        }
    }

    public void SetBottomTextColor(Color color)
    {
        if (_statusLabel.color != color)
        {
            _statusLabel.color = color;
            // MarkAsChanged flags the NGUI label for a rebuild, so the new colour is drawn.
            _statusLabel.MarkAsChanged();
        }
    }
    #endregion

    #region Getters/Setters
    /// <summary>
    /// Wrapper around enum state.
    /// </summary>
    public State state
    {
        get { return _state; }
        set 
        {
            _state = value;
            switch (_state)
            {
                case State.Empty:
                    _buttonLabel.gameObject.SetActive(false);
                    _buttonGrey.gameObject.SetActive(false);
                    _buttonGreen.gameObject.SetActive(false);
                    _statusLabel.gameObject.SetActive(false);
					_reserveAssignGroup.SetActive(false);
                    break;
                case State.Status:
                    _buttonLabel.gameObject.SetActive(false);
                    _buttonGrey.gameObject.SetActive(false);
                    _buttonGreen.gameObject.SetActive(false);
                    _statusLabel.gameObject.SetActive(true);
					_reserveAssignGroup.SetActive(false);
                    break;
                case State.Button:
                    _buttonLabel.gameObject.SetActive(true);
                    // With ButtonState.No neither button is shown, only the label. Remove shows
                    // the grey button and Add shows the green one.
                    _buttonGrey.gameObject.SetActive(CurrentButtonState == ButtonState.Remove);
                    _buttonGreen.gameObject.SetActive(CurrentButtonState == ButtonState.Add);
                    _statusLabel.gameObject.SetActive(false);
					_reserveAssignGroup.SetActive(false);
                    break;
				case State.AssignReserve:
					_buttonLabel.gameObject.SetActive(false);
					_buttonGrey.gameObject.SetActive(false);
					_buttonGreen.gameObject.SetActive(false);
					_statusLabel.gameObject.SetActive(false);
					_reserveAssignGroup.SetActive(true);
					break;
            }
        }
    }
    #endregion

}
