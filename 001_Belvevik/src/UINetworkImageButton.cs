using UnityEngine;

/// <summary>
/// Image button for actions that go to the server: a click shows the spinner and takes no more
/// clicks until the screen reports the request done with OnNetworkActivityComplete. Normal and
/// enabled both take clicks; disabled shows the disabled sprite and takes none.
/// </summary>
public class UINetworkImageButton : MonoBehaviour
{
	public enum State
	{
		kNormal,
		kEnabled,
		kDisabled
	}

	public UISprite target;
	public UILabel _label;
	public GameObject _spinner;
	public string normalSprite;
	public string disabledSprite;

	State _state = State.kNormal;
	bool _waitingForNetwork;

	void OnEnable()
	{
		Refresh();
	}

	/// <summary>
	/// Takes the new state unless a request is in flight; then it applies once the request is done.
	/// </summary>
	public void SetState(State state)
	{
		_state = state;
		if (!_waitingForNetwork)
		{
			Refresh();
		}
	}

	/// <summary>
	/// Takes the new state at once, ending any wait for the network.
	/// </summary>
	public void ForceState(State state)
	{
		_waitingForNetwork = false;
		_state = state;
		Refresh();
	}

	public void OnNetworkActivityComplete()
	{
		_waitingForNetwork = false;
		Refresh();
	}

	void OnClick()
	{
		if (_state != State.kDisabled && !_waitingForNetwork)
		{
			_waitingForNetwork = true;
			Refresh();
		}
	}

	void Refresh()
	{
		bool clickable = _state != State.kDisabled && !_waitingForNetwork;
		Collider c = GetComponent<Collider>();
		if (c != null)
		{
			c.enabled = clickable;
		}
		if (target != null)
		{
			string sprite = _state == State.kDisabled ? disabledSprite : normalSprite;
			if (!string.IsNullOrEmpty(sprite))
			{
				target.spriteName = sprite;
			}
		}
		if (_spinner != null)
		{
			_spinner.SetActive(_waitingForNetwork);
		}
	}
}
