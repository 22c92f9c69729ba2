/*
 * A map label that, once given a positive Timeout, waits that many seconds, plays its tween group
 * and then destroys itself.
 */
using UnityEngine;

public class MapLabel : MonoBehaviour
{
	[SerializeField] private UILabel _label = null;
    [SerializeField] private TweenGroup _group = null;
    [SerializeField] private UISpriteAnimation _anim = null;
	[SerializeField] private float _timeout = 5;

	public float Timeout
	{
		get
		{
			return _timeout;
		}

		set
		{
			_timeout = value;
            // The animation object is shown only for a nonzero timeout.
            _anim.gameObject.SetActive(!Mathf.Approximately(_timeout, 0.0f));

	        if (_timeout > 0)
	        {
				Invoke("Hide", _timeout);
	        }
		}
	}

	public string LabelText
	{
		set
		{
			_label.text = value;
		}
	}

	private void Hide()
	{
        // Removing the handler before adding it keeps OnHidden from being attached twice.
        _group.onFinished -= OnHidden;
        _group.onFinished += OnHidden;
        _group.Play(true);
    }

    private void OnHidden(MonoBehaviour tweenGroup)
	{
		Destroy(gameObject);
	}
}
