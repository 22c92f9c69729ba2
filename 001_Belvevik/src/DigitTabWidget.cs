using UnityEngine;

/// <summary>
/// One tab of a DigitScrollTabsWidget: a radio button with a label. Setting Data or Dimensions
/// tells the tab's look component through onUpdateData and onChangeSize.
/// </summary>
[RequireComponent(typeof(RadioButton))]
public class DigitTabWidget : MonoBehaviour
{
	public UIEventListener.VoidDelegate onUpdateData;
	public UIEventListener.VoidDelegate onChangeSize;

	private RadioButton _radioButton;
	private DigitTabData _data;
	private Vector2 _dimensions;

	public RadioButton RadioButton
	{
		get
		{
			if (_radioButton == null)
			{
				_radioButton = GetComponent<RadioButton>();
			}
			return _radioButton;
		}
	}

	public DigitTabData Data
	{
		get { return _data; }
		set
		{
			_data = value;
			RadioButton.label.text = _data.label;
			if (onUpdateData != null)
			{
				onUpdateData(gameObject);
			}
		}
	}

	public Vector2 Dimensions
	{
		get { return _dimensions; }
		set
		{
			_dimensions = value;
			if (onChangeSize != null)
			{
				onChangeSize(gameObject);
			}
		}
	}
}
