using UnityEngine;

/// <summary>
/// Button that is either checked or not; a click flips it. Checking it unchecks the other radio
/// buttons under the same parent. onStateChange hears every change of state.
/// </summary>
public class RadioButton : MonoBehaviour
{
	public delegate void OnStateChange(bool state, RadioButton button);

	public OnStateChange onStateChange;

	/// <summary>
	/// The button's caption, and the sprite it shows while unchecked.
	/// </summary>
	public UILabel label;
	public UISprite offSprite;

	[SerializeField]
	private bool _isChecked;

	public bool isChecked
	{
		get { return _isChecked; }
		set
		{
			if (_isChecked == value)
			{
				return;
			}
			_isChecked = value;
			if (_isChecked && transform.parent != null)
			{
				foreach (RadioButton other in transform.parent.GetComponentsInChildren<RadioButton>(true))
				{
					if (other != this && other.transform.parent == transform.parent)
					{
						other.isChecked = false;
					}
				}
			}
			if (onStateChange != null)
			{
				onStateChange(_isChecked, this);
			}
		}
	}

	/// <summary>
	/// The state the button starts in, set before it is shown.
	/// </summary>
	public bool startsChecked
	{
		set { isChecked = value; }
	}

	void OnClick()
	{
		isChecked = !isChecked;
	}
}
