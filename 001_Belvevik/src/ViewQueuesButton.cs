using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;

/// <summary>
/// Shown when a queue is full: tells why and opens the queue window when clicked; CanCollect
/// switches it to the collect look when a queue item is finished.
/// </summary>
public class ViewQueuesButton : MonoBehaviour
{
	[SerializeField]
	private UILabel _label;
	[SerializeField]
	private UIImageButton _button;
	[SerializeField]
	private UISprite _collectIcon;

	private bool _canCollect;

	public string LocalizedLabelText
	{
		get { return _label.text; }
		set { _label.text = value; }
	}

	public bool CanCollect
	{
		get { return _canCollect; }
		set
		{
			_canCollect = value;
			_collectIcon.gameObject.SetActive(_canCollect);
		}
	}

	void Awake()
	{
		UIEventListener.Get(_button.gameObject).onClick -= OnClick;
		UIEventListener.Get(_button.gameObject).onClick += OnClick;
	}

	private void OnClick(GameObject go)
	{
		IUIStateManager stateManager = ClientSingleton.Instance.UIStateManager;
		if (!stateManager.IsShowing("QueueWindow"))
		{
			GameObject queueWindow = stateManager.InstantiateUI("QueueWindow");
			stateManager.ShowUI(queueWindow);
		}
	}
}
