/*
 * Generic popup frame that hosts a content prefab implementing IPopupWidget. InitUI replaces any
 * previous content with the prefab named in args[0], resets the frame layout, hands the full args
 * array to the widget's SetData, then asks the widget for background height, close button
 * visibility and an optional texture to adjust the frame. The close button hides the whole window
 * through the UI state manager, and show and hide play one tween group forward or backward.
 */
using System;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class PopupWindow : MonoBehaviour, IUIManaged
{
	[SerializeField] private UISprite _bg;
    [SerializeField] private UITexture _image;
    [SerializeField] private UISprite _glow;
    [SerializeField] private Color _glowNormalColor;
    [SerializeField] private Color _glowLockedColor;
    [SerializeField] private UIEventListener _listener;
    [SerializeField] private Shader _grayScale;
    [SerializeField] private Shader _normal;
    [SerializeField] private TweenGroup _showHideTween;
	
	private IUIStateManager _stateManager;
	private AssetBundleManager _assetManager;
	
	private GameObject _widget;

    void Awake()
    {
		_stateManager = ClientSingleton.Instance.UIStateManager;
		_assetManager = ClientSingleton.Instance.AssetBundleManager;
		_listener.onClick += this.OnCloseClick;
    }

	public void OnCloseClick(GameObject go)
	{
		_stateManager.HideUI(this.gameObject);
	}

    public void ShowBackdrop ()
    {
        if (_glow != null)
        {
            _glow.enabled = true;
        }
    }

	#region IUIManaged Implementation
	
	public void InitUI(params object[] args)
	{
		// Setting up again replaces the hosted widget, so the old content is destroyed before the
		// new prefab is added as a child.
		if (_widget != null)
		{
			DestroyImmediate(_widget);
		}
		
		_widget = Utilities.InstantiatePrefab((string) args[0], this.gameObject, true);
		
		// Set the default positions
		_widget.transform.localPosition = new Vector3(0, 0, -10);
		_image.transform.localPosition = new Vector3(-256, 55, -7);
		_image.width = 190;
		_image.height = 320;
		if (_bg != null)
		{
			_bg.transform.localPosition = new Vector3(0, 236, 5);
			_bg.width = 968;
			_bg.height = 470;
		}
		
		// The prefab must carry an IPopupWidget component; widgets get the same args array, with
		// args[0] being the prefab name, which is why they read their data from args[1] on.
		IPopupWidget widget = _widget.GetComponent(typeof(IPopupWidget)) as IPopupWidget;
		widget.SetData(args);
		
		// Change the default positions as needed.
		if (!Mathf.Approximately(widget.GetBgHeight(), 0))
		{
			if (_bg != null)
			{
				_bg.height = Mathf.RoundToInt(widget.GetBgHeight());
			}
			Vector3 imagePos = _image.transform.localPosition;
			_image.transform.localPosition = new Vector3(imagePos.x, widget.GetBgHeight() * 0.5f, imagePos.z);
		}

        // Each widget decides whether the frame's close button is shown.
        _listener.gameObject.SetActive(widget.ShowCloseButton());

		// Set the image, backdrop, color, etc.
		if (!string.IsNullOrEmpty(widget.GetTexturePath()))
		{
            // The path "backdrop" only turns the glow on and hides the image; nothing is loaded.
            if (widget.GetTexturePath().Equals("backdrop"))
            {
                ShowBackdrop();
                _image.enabled = false;
                return;
            }

			_image.enabled = true;

            ShowBackdrop();
			
			// The texture is loaded as Texture2D from the asset bundle manager, and its size sets
			// the image size below.
			Texture texture = _assetManager.LoadAsset(widget.GetTexturePath(), typeof(Texture2D)) as Texture2D;
			// Grey-scale widgets get the grey shader and the locked glow colour, others the normal
			// shader and colour.
			_image.shader = widget.IsImageGrayScale() ? _grayScale : _normal;
			_image.mainTexture = texture;
			_image.color = Color.white;
            if (_glow != null)
            {
                _glow.RadialInnerColor = widget.IsImageGrayScale() ? _glowLockedColor : _glowNormalColor;
            }

			// With a custom height the image is placed again from the texture size, e.g. a texture
			// 200 high gives y = 200 * 0.5 - 45 = 55.
			if (!Mathf.Approximately(widget.GetBgHeight(), 0))
			{
				Vector3 imagePos = _image.transform.localPosition;
				_image.transform.localPosition = new Vector3(imagePos.x, texture.height * 0.5f - 45, imagePos.z);
			}
			_image.width = texture.width;
			_image.height = texture.height;
		}
        else
        {
            // Without a texture path both image and glow are hidden.
            _image.enabled = false;
            if (_glow != null)
            {
                _glow.enabled = false;
            }
        }
	}
    
    public void ShowUI(OnAnimationCompleted callback)
    {
		_showHideTween.onFinished = (TweenGroup.AllTweensCompleted) Delegate.CreateDelegate(
			typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideTween.Play();
    }
    
    public void HideUI(OnAnimationCompleted callback)
    {
		_showHideTween.onFinished = (TweenGroup.AllTweensCompleted) Delegate.CreateDelegate(
			typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideTween.Play(false);
    }
	
	#endregion
}
