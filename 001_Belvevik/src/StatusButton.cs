using UnityEngine;
using Belvevik.Shared.Utility;

/// <summary>
/// A grid cell with image, overlays, progress bar and three texts; clicks are re-raised with this
/// button's own GameObject rather than the touch child.
/// </summary>
public class StatusButton : MonoBehaviour
{
	public UIEventListener.BoolDelegate onSelected;

	[SerializeField]
	private UISprite _image;
	[SerializeField]
	private UISprite _overlay;
	[SerializeField]
	private UISprite _selectedOverlay;
	[SerializeField]
	private UISprite _outOfActionOverlay;
	[SerializeField]
	private SimpleProgressBar _progressBar;
	[SerializeField]
	private UILabel _topText;
	[SerializeField]
	private UILabel _bottomText;
	[SerializeField]
	private UIEventListener _touchEventListener;
	[SerializeField]
	private UIDragPanelContents _dragPanelContents;
	[SerializeField]
	private BoxCollider _collider;
	[SerializeField]
	private UILabel _middleText;

	public UIEventListener.VoidDelegate onClick;
	public bool Selectable = true;
	private bool _selected;

	private void Awake()
	{
		// Removing first keeps a repeated Awake from subscribing the handler twice.
		_touchEventListener.onClick -= HandleTouchClick;
		_touchEventListener.onClick += HandleTouchClick;
	}
	
	private void OnDestroy()
	{
		_touchEventListener.onClick -= HandleTouchClick;
	}

	private void HandleTouchClick( GameObject go )
	{
		if( onClick != null )
		{
			onClick(this.gameObject);
		}
	}

	public void EnableCollider( bool enable )
	{
		_collider.enabled = enable;
	}

    /// <summary>
    /// When Selectable is false any assignment stores false; onSelected fires on every set, even
    /// when the value is unchanged.
    /// </summary>
    public bool Selected
    {
        get { return _selected; }
        set 
		{
			if( Selectable )
			{
				// This toggles the overlay component, while EnableSelectedOverlaySprite toggles
				// its GameObject; both must be on for it to show.
				_selected = value; _selectedOverlay.enabled = _selected;
			}
			else
			{
				_selected = false; _selectedOverlay.enabled = _selected;
			}

			if( onSelected != null )
			{
				onSelected( this.gameObject, _selected );
			}
		}
    }

	public float Progress{
		get
		{
			return _progressBar.Progress;
		}
		set
		{
			_progressBar.Progress = value;
		}
	}

	/// <summary>
	/// Changes the selected overlay sprite.
	/// </summary>
	/// <param name='texName'>
	/// Tex name.
	/// </param>
	public void ChangeSelectedOverlaySprite(string texName)
	{
		_selectedOverlay.ChangeSprite(texName);
	}

	/// <summary>
	/// Changes the overlay sprite.
	/// </summary>
	/// <param name='texName'>
	/// Tex name.
	/// </param>
	public void ChangeOverlaySprite(string texName)
	{
		// Null or empty name hides the overlay instead of changing the sprite.
		if( string.IsNullOrEmpty(texName) )
		{
			EnableOverlaySprite(false);
		}
		else
		{
			EnableOverlaySprite(true);
			_overlay.ChangeSprite( texName );
		}
	}

	/// <summary>
	/// Enable or disable the overlaySprite
	/// </summary>
	/// <param name='enable'>
	/// If set to <c>true</c> enable.
	/// </param>
	public void EnableOverlaySprite(bool enable)
	{
		// SetActive is only called when the state actually differs.
		if( _overlay.gameObject.activeSelf != enable )
		{
			_overlay.gameObject.SetActive(enable);
		}
	}

	public void EnableSelectedOverlaySprite(bool enable)
	{
		if( _selectedOverlay.gameObject.activeSelf != enable )
		{
			_selectedOverlay.gameObject.SetActive(enable);
		}
	}

	public void EnableOutOfActionSprite(bool enable)
	{
		if( _outOfActionOverlay.gameObject.activeSelf != enable )
		{
			_outOfActionOverlay.gameObject.SetActive(enable);
		}
	}

	public void EnableTroopLabel(bool enable)
	{
		if( _bottomText.gameObject.activeSelf != enable )
		{
			_bottomText.gameObject.SetActive(enable);
		}
	}

	/// <summary>
	/// Sets the color of the progress.
	/// </summary>
	/// <param name='color'>
	/// Color.
	/// </param>
	public void SetProgressColor(Color color)
	{
		Color changedColor = new Color( color.r, color.g, color.b, 0.5f ); //Shader stops half way, setting alpha to full produces no useful effect
		_progressBar.SetSpriteColor(changedColor);
	}

	public void SetImageColor( Color c )
	{
		_image.color = c;
	}

	public void TweenImageColor( Color c, float duration )
	{
		if( _image.color != c )
		{
			// The tween targets this button's GameObject, not the image directly; the comparison
			// uses the image's current colour.
			TweenColor.Begin( this.gameObject, duration, c );
		}
	}

	/// <summary>
	/// Sets the image sprite.
	/// </summary>
	/// <param name='texName'>
	/// Tex name.
	/// </param>
	public void SetImageSprite(string texName)
	{
		// Null or empty name disables the image rather than loading a sprite.
		if( string.IsNullOrEmpty(texName) )
		{
			_image.enabled = false;
		}
		else
		{
			_image.enabled = true;
			_image.ChangeSprite( texName );
		}
	}

	/// <summary>
	/// Sets the top text.
	/// </summary>
	/// <param name='text'>
	/// Text.
	/// </param>
	public void SetTopText(string text)
	{
		_topText.text = text;
	}
	
	/// <summary>
	/// Sets the bottom text.
	/// </summary>
	/// <param name='text'>
	/// Text.
	/// </param>
	public void SetBottomText(string text)
	{
		_bottomText.text = text;
	}

	/// <summary>
	/// Sets the displayed text.
	/// </summary>
	/// <param name='text'>
	/// Text.
	/// </param>
	public void SetMiddleText(string text)
	{
		_middleText.text = text;
	}

	/// <summary>
	/// Enables the middle text.
	/// </summary>
	/// <param name='enable'>
	/// If set to <c>true</c> enable.
	/// </param>
	public void EnableMiddleText(bool enable)
	{
		if( _middleText.gameObject.activeSelf != enable )
		{
			_middleText.gameObject.SetActive(enable);
		}
	}

	public void SetBottomTextColor(Color color)
	{
		if( _bottomText.color != color )
		{
			_bottomText.color = color;
			// MarkAsChanged forces NGUI to rebuild the label after the colour change.
			_bottomText.MarkAsChanged();
		}
	}

	public UIDragPanelContents GetDragPanelContents()
	{
		return _dragPanelContents;
	}
}
