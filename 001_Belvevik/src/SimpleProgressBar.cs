using UnityEngine;

/// <summary>
/// Bar that fills from the left: Progress (0 to 1) sets the width of the progress sprite as a share
/// of its full width.
/// </summary>
public class SimpleProgressBar : MonoBehaviour
{
	[SerializeField]
	private UISprite _progressSprite;

	[SerializeField]
	private UISprite _backgroundSprite;

	private float _progress;

	private float _fullWidth = -1f;

	public float Progress
	{
		get { return _progress; }
		set
		{
			_progress = Mathf.Clamp01(value);
			UpdateSprite();
		}
	}

	/// <summary>
	/// The sprite that shows the progress; a new one takes over the current progress.
	/// </summary>
	public UISprite ProgressSprite
	{
		get { return _progressSprite; }
		set
		{
			if (_progressSprite != value && _progressSprite != null)
			{
				_progressSprite.gameObject.SetActive(false);
			}
			_progressSprite = value;
			_progressSprite.gameObject.SetActive(true);
			_fullWidth = -1f;
			UpdateSprite();
		}
	}

	/// <summary>
	/// The progress sprite's full width, the length a progress of 1 fills.
	/// </summary>
	public float MaxSize
	{
		get
		{
			if (_fullWidth < 0f && _progressSprite != null)
			{
				_fullWidth = _progressSprite.transform.localScale.x;
			}
			return _fullWidth;
		}
	}

	public void SetSpriteColor(Color color)
	{
		_progressSprite.color = color;
	}

	public Color GetSpriteColor()
	{
		return _progressSprite.color;
	}

	public void SetBackgroundColor(Color color)
	{
		_backgroundSprite.color = color;
	}

	private void UpdateSprite()
	{
		if (_progressSprite == null)
		{
			return;
		}
		Vector3 scale = _progressSprite.transform.localScale;
		if (_fullWidth < 0f)
		{
			_fullWidth = scale.x;
		}
		_progressSprite.transform.localScale = new Vector3(_fullWidth * _progress, scale.y, scale.z);
	}
}
