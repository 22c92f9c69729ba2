using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Services;
using UnityEngine;

/// <summary>
/// A kingdom's sigil as a button, in its own clipped panel so it can sit in a scrolling list. By
/// default a tap shows the kingdom on the world map; owners that handle the tap themselves turn
/// DefaultClickBehaviour off and listen on EventListener.
/// </summary>
public class SigilButton : MonoBehaviour
{
	[SerializeField] UIPanel _sigilPanel;
	[SerializeField] UIDragPanelContents _dragContents;
	[SerializeField] SigilSpriteController _sigil;

	KingdomInfo _info;

	public bool DefaultClickBehaviour = true;

	public UIEventListener EventListener
	{
		get { return UIEventListener.Get(gameObject); }
	}

	public UIPanel SigilPanel
	{
		get { return _sigilPanel; }
	}

	public UIDragPanelContents DragContents
	{
		get { return _dragContents; }
	}

	void Awake()
	{
		EventListener.onClick += OnClick;
	}

	public void Init(string userId, KingdomInfo info)
	{
		_info = info;
		_sigil.SetupSigilOwner(userId, info.Name);
	}

	public void Clear()
	{
		_info = null;
	}

	void OnClick(GameObject go)
	{
		if (DefaultClickBehaviour && _info != null)
		{
			ClientSingleton.ShowMapPoint(_info.Position);
		}
	}
}
