/*
 * Offers one extra queue slot of a given type for premium currency. Awake spawns a premium button,
 * the Type setter labels it "+1" followed by the localized singular type name, and button clicks
 * reach the subscribed handler along with the current Type.
 */
using System;
using Belvevik.Shared.Utility;
using UnityEngine;

public class BuildSlotAdd : MonoBehaviour
{
	public delegate void AddButtonClicked(QueueWindow.BuildType type);
	[SerializeField]
	private UIPanel _panel;
	[SerializeField]
	private UIDragPanelContents _dragPanelContents;

	[SerializeField]
	private GameObject _expandedHolder;
	[SerializeField]
	private UILabel _text;

	private AddButtonClicked _addButtonHandler;
	private PremiumButton _premiumButton;

	private QueueWindow.BuildType _type;
	public QueueWindow.BuildType Type
	{
		get { return _type; }
		set 
		{
			_type = value;
			// A type not matched by any case leaves the label text unchanged.
			switch(value)
			{
				case QueueWindow.BuildType.BUILD:
					_text.text = "+1 " + Belvevik.Shared.Utility.Locale.L10NUtils.Localize("queue_build_singular");
					break;
				case QueueWindow.BuildType.RECRUIT:
					_text.text = "+1 " + Belvevik.Shared.Utility.Locale.L10NUtils.Localize("queue_recruit_singular");
					break;
				case QueueWindow.BuildType.RESEARCH:
					_text.text = "+1 " + Belvevik.Shared.Utility.Locale.L10NUtils.Localize("queue_research_singular");
					break;
			}
		}
	}

	public int PremiumValue
	{
		// The value is passed to the spawned button, so it can only be set after Awake.
		set { _premiumButton.PremiumValue = value; }
	}

	private void Awake()
	{
		_premiumButton = Utilities.InstantiatePrefab("PremiumbuttonWidget", _expandedHolder, true).GetComponent<PremiumButton>();
		_premiumButton.transform.localPosition = new Vector3(182f, -30f, 0f);
		_premiumButton.PremiumButtonType = PremiumButton.ButtonType.Premium;
		// Clicks pass through HandleAddClick so the handler receives Type rather than the clicked
		// object.
		_premiumButton.OnClick += HandleAddClick;
	}

	public void SubscribeOnClick(AddButtonClicked callback)
	{
		// Removing first keeps a callback subscribed once, however many times it is passed in.
		_addButtonHandler -= callback;
		_addButtonHandler += callback;
	}

	public void ResetButton()
	{
		_premiumButton.ResetButton();
	}

	public void SetParentPanel(UIPanel panel, UIDraggablePanel dragPanel)
	{
		_panel.cascadeClipping = true;
		_panel.parentClippingPanel = panel;
		_dragPanelContents.draggablePanel = dragPanel;
		_premiumButton.SetClippingPanel(panel);
	}

	private void HandleAddClick(GameObject go)
	{
		// With no subscriber, a click is ignored.
		if (_addButtonHandler != null)
		{
			_addButtonHandler(Type);
		}
	}
}
