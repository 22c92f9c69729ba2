/*
 * Sizes a UIPanel's clip region, and any BoxCollider on the same object, to match the icon
 * sprite's cached width and height. The icon rectangle is cached in Awake and recomputed whenever
 * the atlas or sprite changes. Start applies the region once, and setting _repositionNow makes
 * Update reapply it on the next frame. Panels with no clipping are left untouched.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class IconPanelWidget : MonoBehaviour {
	public UISprite _icon;
	public bool _repositionNow;

	private UIPanel _panel;
	private Rect _iconRect;

	protected virtual void Awake() {
		_iconRect = CalcIconRect();
		_panel = gameObject.GetComponent<UIPanel>();
	}

	protected virtual void Start() {
		RefreshClipRegion();
	}
	
	protected virtual void Update() {
		if ( _repositionNow ) {
			RefreshClipRegion();
			// Cleared after one refresh, so the flag works as a single-frame request.
			_repositionNow = false;
		}
	}

	private Rect CalcIconRect() {
		return new Rect( _icon.transform.localPosition.x, _icon.transform.localPosition.y, _icon.width, _icon.height );
	}

	private Vector4 CalcClippingRect() {
		float tx = 0.0f;
        float ty = 0.0f;
        float width = _iconRect.width;
        float height = _iconRect.height;
        
		// The offset comes only from pivot and size, not the cached position: a 40x20 icon with
		// pivot Bottom gives a center of (20, -20).
		switch (_icon.pivot) {
		case UIWidget.Pivot.Bottom:
			tx = 0.5f * width;
			ty = -height;
			break;
		case UIWidget.Pivot.BottomLeft:
			tx = 0.0f;
			ty = -height;
			break;
		case UIWidget.Pivot.BottomRight:
			tx = width;
			ty = -height;
			break;
		case UIWidget.Pivot.Center:
			tx = 0;
			ty = 0;
			break;
		case UIWidget.Pivot.Left:
			tx = 0;
			ty = -0.5f * height;
			break;
		case UIWidget.Pivot.Right:
			tx = width;
			ty = -0.5f * height;
			break;
		case UIWidget.Pivot.Top:
			tx = 0.5f * width;
			ty = 0;
			break;
		case UIWidget.Pivot.TopLeft:
			tx = 0;
			ty = 0;
			break;
		case UIWidget.Pivot.TopRight:
			tx = width;
			ty = 0;
			break;
		}
		return new Vector4( tx, ty, width, height );
	}

	public void RefreshClipRegion() {
		if ( _panel.clipping == UIDrawCall.Clipping.None ) {
			return;
		}
        
        // The clip range holds center x, center y, width and height.
        _panel.clipRange = CalcClippingRect();

        BoxCollider collider = gameObject.GetComponent<BoxCollider>();
        if( collider != null ) {
            // The collider keeps its own z and copies the clip rectangle, so it covers the same
            // area as the clip region.
            collider.center = new Vector3(_panel.clipRange.x, _panel.clipRange.y, collider.center.z);
            collider.size = new Vector3(_panel.clipRange.z, _panel.clipRange.w, collider.size.z);
        }
    }

	public void SetIconAtlas( UIAtlas atlas ) {
		_icon.atlas = atlas;
		_iconRect = CalcIconRect();
		RefreshClipRegion();
	}

	public void SetIcon( string spriteName ) {
		_icon.spriteName = spriteName;
		_iconRect = CalcIconRect();
		RefreshClipRegion();
	}
}
