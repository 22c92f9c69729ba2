// Stand-in for NGUI's controls (UIButton, UIImageButton, UIToggle, UIInput, UISlider, UIScrollBar,
// UIPopupList): each keeps its state and answers the event messages a touch sends (see UICamera.Notify).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	/// <summary>Whether touches reach the button: its collider's state (a disabled button shows disabledSprite).</summary>
	public bool isEnabled
	{
		get { Collider c = GetComponent<Collider>(); return c == null || c.enabled; }
		set
		{
			Collider c = GetComponent<Collider>();
			if (c == null) c = gameObject.AddComponent<BoxCollider>();
			c.enabled = value;
			UpdateImage();
		}
	}

	void OnEnable() { UpdateImage(); }

	void UpdateImage() { Show(isEnabled ? normalSprite : disabledSprite); }

	/// <summary>Puts the named sprite on the target; a state without a sprite name leaves it as it is.</summary>
	void Show(string sprite)
	{
		if (target != null && !string.IsNullOrEmpty(sprite)) target.spriteName = sprite;
	}

	void OnHover(bool isOver) { SimulateHover(gameObject, isOver); }

	void OnPress(bool pressed) { SimulatePress(gameObject, pressed); }

	/// <summary>Shows the hover look as if go's hover were this button's (for a shared touch area).</summary>
	public void SimulateHover(GameObject go, bool isOver)
	{
		if (isEnabled) Show(isOver ? hoverSprite : normalSprite);
	}

	/// <summary>Shows the pressed look as if go's press were this button's.</summary>
	public void SimulatePress(GameObject go, bool pressed)
	{
		if (isEnabled) Show(pressed ? pressedSprite : normalSprite);
	}
}

public class UIToggle : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public OnStateChange onStateChange;

	[SerializeField] bool mChecked;

	/// <summary>The toggle's state; a change calls onStateChange.</summary>
	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value) return;
			mChecked = value;
			if (onStateChange != null) onStateChange(value);
		}
	}

	void OnClick() { isChecked = !isChecked; }
}

public class UIInput : MonoBehaviour
{
	public delegate void OnSubmit(string inputString);
	public delegate void OnSelected(string inputString);
	public delegate char Validator(string currentText, char nextChar);

	public UILabel label;
	public int maxChars;
	public bool isPassword;
	public bool clearOnSelect;
	public Validator validator;
	public OnSubmit onSubmit;
	public OnSelected onSelect;
	public OnSelected onDeselect;
	public Color activeColor = Color.white;

	[SerializeField] string mText = "";
	[SerializeField] string mDefaultText = "";
	bool mSelected;

	/// <summary>The typed text; the label shows it, or defaultText while it is empty and not selected.</summary>
	public string text { get { return mText; } set { mText = value ?? ""; UpdateLabel(); } }

	public string defaultText { get { return mDefaultText; } set { mDefaultText = value ?? ""; UpdateLabel(); } }

	/// <summary>Input focus: gaining it calls onSelect (after clearing the text when clearOnSelect), losing it onDeselect.</summary>
	public bool selected
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			mSelected = value;
			if (value)
			{
				if (clearOnSelect) mText = "";
				UpdateLabel();
				if (onSelect != null) onSelect(mText);
			}
			else
			{
				UpdateLabel();
				if (onDeselect != null) onDeselect(mText);
			}
		}
	}

	void Start() { UpdateLabel(); }

	void OnSelect(bool isSelected) { selected = isSelected; }

	/// <summary>Typed characters: each passes the validator and maxChars; backspace removes one; a line break submits.</summary>
	void OnInput(string input)
	{
		foreach (char ch in input)
		{
			if (ch == '\n' || ch == '\r')
			{
				if (onSubmit != null) onSubmit(mText);
				continue;
			}
			if (ch == '\b')
			{
				if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1);
				continue;
			}
			char c = validator != null ? validator(mText, ch) : ch;
			if (c == '\0') continue;
			if (maxChars > 0 && mText.Length >= maxChars) continue;
			mText += c;
		}
		UpdateLabel();
	}

	void UpdateLabel()
	{
		if (label == null) return;
		if (string.IsNullOrEmpty(mText) && !mSelected) label.text = mDefaultText;
		else label.text = isPassword ? new string('*', mText.Length) : mText;
	}
}

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	public OnValueChange onValueChange;

	[SerializeField] float mValue = 1f;

	/// <summary>Value from 0 to 1; a change calls onValueChange.</summary>
	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			if (onValueChange != null) onValueChange(v);
		}
	}
}

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);
	public delegate void OnDragFinished();

	public UISprite background;
	public UISprite foreground;
	public OnScrollBarChange onChange;
	public OnDragFinished onDragFinished;

	[SerializeField] float mScroll;
	[SerializeField] float mSize = 1f;

	/// <summary>Position from 0 to 1; a change calls onChange.</summary>
	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mScroll) return;
			mScroll = v;
			if (onChange != null) onChange(this);
		}
	}

	public float barSize
	{
		get { return mSize; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mSize) return;
			mSize = v;
			if (onChange != null) onChange(this);
		}
	}

	/// <summary>Letting go of the bar ends a drag.</summary>
	void OnPress(bool pressed) { if (!pressed && onDragFinished != null) onDragFinished(); }
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public string selection;
}
