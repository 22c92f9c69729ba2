using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(BoxCollider)), RequireComponent(typeof(UISprite))]
public class SpriteColliderFitter : MonoBehaviour
{
	[SerializeField]
	private Vector2 _padding = Vector2.zero;
	[SerializeField]
	private bool _poll;

	private UISprite _sprite;
	private BoxCollider _collider;

	private UIWidget.Pivot _lastPivot;
	private int _lastWidth;
	private int _lastHeight;
	private Vector2 _lastPadding;
	private float _lastZ;

	private void Awake()
	{
		_sprite = gameObject.GetComponent<UISprite>();
		
		UpdateLastParams();

        _collider = gameObject.GetComponent<BoxCollider>();
	}

	private void Update()
	{
		// With _poll off, the collider is only refitted when FitToSprite is called directly.
		if (HasChanged() && _poll)
		{
			FitToSprite();
		}
	}

	/// <summary>
	/// The z value stored in _lastZ is never compared, so depth changes do not trigger a refit.
	/// </summary>
	private bool HasChanged()
	{
		return _sprite.pivot != _lastPivot ||
			_lastHeight != _sprite.height ||
			_lastWidth != _sprite.width ||
			_lastPadding != _padding;
	}

	private void UpdateLastParams()
	{
		_lastPivot = _sprite.pivot;
		_lastHeight = _sprite.height;
		_lastWidth = _sprite.width;

		_lastPadding = _padding;
	}

	/// <summary>
	/// Collider size adds half the padding to each side's total, while the centre shifts by minus
	/// half the padding. Example: a 100x40 sprite with padding (20,10) gives size 110x45 and a
	/// Center-pivot centre of (-10,-5).
	/// </summary>
	public void FitToSprite()
	{
		// account for box collider has different origin - from the center
		int width = _sprite.width + (int)(_padding.x / 2); 
		int height = _sprite.height + (int)(_padding.y / 2);
		float halfWidth = width / 2f;
		float halfHeight = height / 2f;

		// padding y axis up is positive
		// padding x axis
		float paddingNormalizedX = - _padding.x / 2;
		float paddingNormalizedY = - _padding.y / 2;

		// don't change the entity's position in z from what it was originally set to
		float z = _collider.center.z;

		_collider.size = new Vector3(width, height, 1f);

		// top left is the top left corner (0,1)   vertex is clockwise from top left, pivots is named after vertex
		//  [0]TopLeft         [1]Top          [2]TopRight
		//  [3]Left            [4]Center       [5]Right
		//  [6]BottomLeft      [7]Bottom       [8]BottomRight
		switch (_sprite.pivot)
		{
			case UIWidget.Pivot.Center:
				_collider.center = new Vector3(paddingNormalizedX, paddingNormalizedY, z);
				break;
			// Non-centre pivots move the centre half a size away from the pivot edge; the y
			// padding sign flips here, so the Center case moves the opposite way in y.
			case UIWidget.Pivot.TopLeft:
                _collider.center = new Vector3(paddingNormalizedX + halfWidth, -paddingNormalizedY-halfHeight, z);
				break;
			case UIWidget.Pivot.Bottom:
                _collider.center = new Vector3(paddingNormalizedX, -paddingNormalizedY+halfHeight, z);
				break;
			case UIWidget.Pivot.BottomLeft:
                _collider.center = new Vector3(paddingNormalizedX+halfWidth, -paddingNormalizedY+halfHeight, z);
				break;
			case UIWidget.Pivot.BottomRight:
                _collider.center = new Vector3(paddingNormalizedX-halfWidth, -paddingNormalizedY+halfHeight, z);
				break;
			case UIWidget.Pivot.Left:
                _collider.center = new Vector3(paddingNormalizedX+halfWidth, -paddingNormalizedY, z);
				break;
			case UIWidget.Pivot.Right:
                _collider.center = new Vector3(paddingNormalizedX-halfWidth, -paddingNormalizedY, z);
				break;
			case UIWidget.Pivot.Top:
                _collider.center = new Vector3(paddingNormalizedX, -paddingNormalizedY-halfHeight, z);
				break;
			case UIWidget.Pivot.TopRight:
                _collider.center = new Vector3(paddingNormalizedX-halfWidth, -paddingNormalizedY-halfHeight, z);
				break;
		}

		UpdateLastParams();
	}
}
