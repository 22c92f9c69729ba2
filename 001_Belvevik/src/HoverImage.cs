/*
 * Shows one of three sprites (normal, hover or disabled) by toggling their game objects. Disabled
 * always wins, and hover shows only while enabled and the pointer is over the widget.
 */
using Belvevik.Shared.Utility;
using UnityEngine;

public class HoverImage : MonoBehaviour {
    public UISprite _normalImage;
    public UISprite _hoverImage;
    public UISprite _disabledImage;

    public bool _disabled;

    public bool Disabled {
        get {
            return _disabled;
        }
        set {
            _disabled = value;
            // Changing the flag drops any hover state, even if the pointer is still over the
            // widget.
            _hoverImage.gameObject.SetActive( false );
            _disabledImage.gameObject.SetActive( _disabled );
            _normalImage.gameObject.SetActive( !_disabled );
        }
    }

    private void Start() {
        _hoverImage.gameObject.SetActive( false );
        _disabledImage.gameObject.SetActive( _disabled );
        _normalImage.gameObject.SetActive( !_disabled );
    }

    private void OnHover(bool isOver) {
        _hoverImage.gameObject.SetActive( !_disabled && isOver );
        _disabledImage.gameObject.SetActive( _disabled );
        _normalImage.gameObject.SetActive( !isOver && !_disabled );
    }
}
