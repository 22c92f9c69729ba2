using UnityEngine;

/// <summary>
/// One button of a radial menu. A click fires pressedOn while interaction is enabled; isChecked
/// marks the segment the menu holds as selected.
/// </summary>
public class RadialSegment : MonoBehaviour
{
	public delegate void PressedOn(RadialSegment segment);

	public PressedOn pressedOn;

	public UISprite _icon;
	public UISprite _checkedSprite;

	private bool _isChecked;

	public string Id { get; private set; }
	public int Index { get; private set; }
	public bool InteractionEnabled { get; set; }

	public bool isChecked
	{
		get { return _isChecked; }
		set
		{
			_isChecked = value;
			if (_checkedSprite != null)
			{
				_checkedSprite.gameObject.SetActive(_isChecked);
			}
		}
	}

	public void Setup(string id, int index, string spriteName, bool isChecked, Transform parent, bool interactionEnabled, bool resetPosition)
	{
		Id = id;
		Index = index;
		transform.parent = parent;
		if (resetPosition)
		{
			transform.localPosition = Vector3.zero;
		}
		SetSprite(spriteName);
		this.isChecked = isChecked;
		InteractionEnabled = interactionEnabled;
	}

	public void SetSprite(string spriteName)
	{
		_icon.spriteName = spriteName;
		_icon.gameObject.SetActive(!string.IsNullOrEmpty(spriteName));
	}

	void OnClick()
	{
		if (InteractionEnabled && pressedOn != null)
		{
			pressedOn(this);
		}
	}
}
