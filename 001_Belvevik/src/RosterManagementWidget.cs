/*
 * Shows the add, remove and view buttons that fit a commander's roster state, and passes each
 * click on to the matching public delegate, which the owner sets. Awake wires the buttons to
 * private handlers. SetCommanderData picks which buttons show. NotifyNetworkActivityComplete ends
 * the network wait on the two server buttons.
 */
using UnityEngine;
using Belvevik.Kotr.Model;

/// <summary>
/// Roster buttons on a commander card: add when not rostered (only while a roster slot is free),
/// remove and view when rostered.
/// </summary>
public class RosterManagementWidget : MonoBehaviour
{
	[SerializeField]
	private UINetworkImageButton _addButton;
	[SerializeField]
	private UINetworkImageButton _removeButton;
	[SerializeField]
	private UIImageButton _viewButton;

	public UIEventListener.VoidDelegate AddClickDelegate;
	public UIEventListener.VoidDelegate RemoveClickDelegate;
	public UIEventListener.VoidDelegate ViewClickDelegate;

	void Awake()
	{
		// Removing before adding means the handler is attached once, even if it was already
		// attached.
		UIEventListener.Get(_addButton.gameObject).onClick -= OnAddClick;
		UIEventListener.Get(_addButton.gameObject).onClick += OnAddClick;
		UIEventListener.Get(_removeButton.gameObject).onClick -= OnRemoveClick;
		UIEventListener.Get(_removeButton.gameObject).onClick += OnRemoveClick;
		UIEventListener.Get(_viewButton.gameObject).onClick -= OnViewClick;
		UIEventListener.Get(_viewButton.gameObject).onClick += OnViewClick;
	}

	public void SetCommanderData(CommanderData commanderData, int numFreeSlots)
	{
		// An unrostered commander with zero free slots shows no button at all.
		_addButton.gameObject.SetActive(!commanderData.IsRostered && numFreeSlots > 0);
		_removeButton.gameObject.SetActive(commanderData.IsRostered);
		_viewButton.gameObject.SetActive(commanderData.IsRostered);
	}

	public void NotifyNetworkActivityComplete()
	{
		// Both network buttons are released, whichever one was clicked.
		_addButton.OnNetworkActivityComplete();
		_removeButton.OnNetworkActivityComplete();
	}

	private void OnAddClick(GameObject go)
	{
		// A click with no delegate set is dropped.
		if (AddClickDelegate != null)
		{
			AddClickDelegate(go);
		}
	}

	private void OnRemoveClick(GameObject go)
	{
		if (RemoveClickDelegate != null)
		{
			RemoveClickDelegate(go);
		}
	}

	private void OnViewClick(GameObject go)
	{
		if (ViewClickDelegate != null)
		{
			ViewClickDelegate(go);
		}
	}
}
