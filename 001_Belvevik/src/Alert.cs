/*
 * Shows a modal message with a title, a body and one or two buttons, and reports which button was
 * pressed. The UI state manager calls InitUI with the body, the title, a button layout and a
 * callback. Setting AlertConfiguration picks which of the three button objects are visible and
 * fills in their localized labels. Start wires each button's click to OnConfirm or OnCancel, which
 * call the stored callback first and then ask the state manager, fetched in Awake, to hide this
 * alert's game object.
 */
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using System;
using UnityEngine;

public class Alert : MonoBehaviour, IUIManaged
{
	/// <summary>
	/// Passed to the dismissal callback: confirmed for either confirm button, canceled for the
	/// cancel button.
	/// </summary>
	public enum Action
	{
		confirmed,
		canceled
	}

	public delegate void AlertDismissedCallBack(Alert.Action action);

	/// <summary>
	/// confirmOnly shows the lone centered button; the other three layouts show the confirm and
	/// cancel pair and differ only in label text.
	/// </summary>
	public enum AlertType
	{
		confirmOnly,
		confirmOrCancel,
		continueOrCancel,
		yesOrNo
	}

	[SerializeField]
	private UILabel _title;

	[SerializeField]
	private UILabel _body;

	[SerializeField]
	private GameObject _confirmButtonCenter;

	[SerializeField]
	private GameObject _confirmButton;

	[SerializeField]
	private GameObject _cancelButton;

	[SerializeField]
	private UILabel _confirmButtonLabel;

	[SerializeField]
	private UILabel _confirmButtonCenterLabel;

	[SerializeField]
	private UILabel _cancelButtonLabel;

	/// <summary>
	/// May be null: OnConfirm and OnCancel then skip the call but still dismiss the alert.
	/// </summary>
	private Alert.AlertDismissedCallBack _callback;

	private Alert.AlertType _alertType;

	private IUIStateManager _stateManager;

	public Alert.AlertDismissedCallBack Callback
	{
		get
		{
			return this._callback;
		}
		set
		{
			this._callback = value;
		}
	}

	public Alert.AlertType AlertConfiguration
	{
		get
		{
			return this._alertType;
		}
		set
		{
			this._alertType = value;
			// Setting the layout toggles visibility at once, so the three serialized button
			// objects must be assigned. The label fields may be null, and a null label is simply
			// not relabeled. An int outside the four values matches no case and leaves buttons and
			// labels as they were.
			switch (this._alertType)
			{
			case Alert.AlertType.confirmOnly:
				this._confirmButtonCenter.SetActive(true);
				this._confirmButton.SetActive(false);
				this._cancelButton.SetActive(false);
				if (this._confirmButtonCenterLabel != null)
				{
					this._confirmButtonCenterLabel.text = L10NUtils.Localize("confirm_button");
				}
				break;
			case Alert.AlertType.confirmOrCancel:
				this._confirmButtonCenter.SetActive(false);
				this._confirmButton.SetActive(true);
				this._cancelButton.SetActive(true);
				if (this._confirmButtonLabel != null)
				{
					this._confirmButtonLabel.text = L10NUtils.Localize("confirm_button");
				}
				if (this._cancelButtonLabel != null)
				{
					this._cancelButtonLabel.text = L10NUtils.Localize("cancel_button");
				}
				break;
			case Alert.AlertType.continueOrCancel:
				this._confirmButtonCenter.SetActive(false);
				this._confirmButton.SetActive(true);
				this._cancelButton.SetActive(true);
				if (this._confirmButtonLabel != null)
				{
					this._confirmButtonLabel.text = L10NUtils.Localize("continue_button");
				}
				if (this._cancelButtonLabel != null)
				{
					this._cancelButtonLabel.text = L10NUtils.Localize("cancel_button");
				}
				break;
			case Alert.AlertType.yesOrNo:
				this._confirmButtonCenter.SetActive(false);
				this._confirmButton.SetActive(true);
				this._cancelButton.SetActive(true);
				if (this._confirmButtonLabel != null)
				{
					this._confirmButtonLabel.text = L10NUtils.Localize("yes_button");
				}
				if (this._cancelButtonLabel != null)
				{
					this._cancelButtonLabel.text = L10NUtils.Localize("no_button");
				}
				break;
			}
		}
	}

	public string TitleText
	{
		get
		{
			return this._title.text;
		}
		set
		{
			this._title.text = value;
		}
	}

	public string BodyText
	{
		get
		{
			return this._body.text;
		}
		set
		{
			this._body.text = value;
		}
	}

	private void Awake()
	{
		// Fetched once here so DismissMe can hide this object later, which means Awake must have
		// run before any button is pressed.
		this._stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;
	}

	private void Start()
	{
		// Removing each handler before adding it keeps a single subscription per button if this
		// wiring runs again, so one click fires the callback once.
		this._confirmButtonCenter.GetComponent<UIEventListener>().onClick -= new UIEventListener.VoidDelegate(this.OnConfirm);
		this._confirmButtonCenter.GetComponent<UIEventListener>().onClick += new UIEventListener.VoidDelegate(this.OnConfirm);
		this._confirmButton.GetComponent<UIEventListener>().onClick -= new UIEventListener.VoidDelegate(this.OnConfirm);
		this._confirmButton.GetComponent<UIEventListener>().onClick += new UIEventListener.VoidDelegate(this.OnConfirm);
		this._cancelButton.GetComponent<UIEventListener>().onClick -= new UIEventListener.VoidDelegate(this.OnCancel);
		this._cancelButton.GetComponent<UIEventListener>().onClick += new UIEventListener.VoidDelegate(this.OnCancel);
	}

	public void InitUI(params object[] args)
	{
		// Expects body, title, an int for AlertType and the callback, in that order. With fewer
		// than four arguments it logs a warning and leaves the alert unchanged. For example,
		// ("Quit?", "Exit", 1, cb) gives the confirm-and-cancel pair.
		if (args.Length < 4)
		{
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.WARN, string.Format("Alert::InitUI(): Not enough args ({0})", args.Length));
			return;
		}
		this.BodyText = (string)args[0];
		this.TitleText = (string)args[1];
		// The layout arrives boxed as an object and is unboxed to int before the enum cast.
		this.AlertConfiguration = (Alert.AlertType)((int)args[2]);
		this.Callback = (Alert.AlertDismissedCallBack)args[3];
	}

	/// <summary>
	/// Both animation hooks are empty, so the alert shows and hides with no animation and
	/// animCallback is never called.
	/// </summary>
	public void HideUI(OnAnimationCompleted animCallback)
	{
	}

	public void ShowUI(OnAnimationCompleted animCallback)
	{
	}

	private void DismissMe()
	{
		this._stateManager.HideUI(base.gameObject);
	}

	private void OnConfirm(GameObject button)
	{
		if (this._callback != null)
		{
			// The callback runs before DismissMe, so it runs while the alert is still shown.
			this._callback(Alert.Action.confirmed);
		}
		this.DismissMe();
	}

	private void OnCancel(GameObject button)
	{
		if (this._callback != null)
		{
			this._callback(Alert.Action.canceled);
		}
		this.DismissMe();
	}
}
