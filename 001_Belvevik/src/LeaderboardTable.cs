using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility;
using UnityEngine;

/// <summary>
/// Frames a vertical DigitScrollList with a background sprite whose style depends on
/// BackgroundType. Init creates the scroll list under this object, then sizes the bounds,
/// background, clipping panel and touch collider to the same rectangle through SetDimensions.
/// </summary>
public class LeaderboardTable : MonoBehaviour
{
	[SerializeField] private UISprite _background;
	[SerializeField] private string _rowResourceId;
	
	private DigitScrollList _scrollList;

	public DigitScrollList Table
	{
		get{return _scrollList;}
	}
	
	public string ResourceId
	{
		get{return _rowResourceId;}
		set{_rowResourceId = value;}
	}

	[SerializeField] private int _width = 565;
	[SerializeField] private int _height = 160;
	[SerializeField] private BackgroundType _bgType = BackgroundType.NORMAL;

	public BackgroundType Background
	{
		get{return _bgType;}
		// The setter immediately swaps the background sprite; any value other than TOP_THREE_FRAME
		// uses the normal sprite.
		set
		{
			_bgType = value;
			if(_bgType == BackgroundType.TOP_THREE_FRAME)
			{
				_background.spriteName = TOP_THREE_FRAME_SPRITENAME;
			}
			else
			{
				_background.spriteName = NORMAL_SPRITENAME;
			}
		}
	}

	private static readonly string TOP_THREE_FRAME_SPRITENAME = "panel_inset_heavyBorder_4px";
	private static readonly string NORMAL_SPRITENAME = "panel_inset_rightAngle_lightBorder_4px";

	public void Init()
	{
		// Uses the serialized resource ID and size but always applies the top-three frame.
		Init(ResourceId, _width, _height, BackgroundType.TOP_THREE_FRAME);
	}
	
	public void Init(string resourceId, int width, int height, BackgroundType type)
	{
		ResourceId = resourceId;
		_width = width;
		_height = height;
		Background = type;
		
		_scrollList = Utilities.InstantiatePrefab("DigitScrollList", gameObject).GetComponent<DigitScrollList>();
		
		// Must follow the instantiation, because SetDimensions reads _scrollList; calling it
		// before Init throws.
		SetDimensions(_width, _height);
		_scrollList.transform.localPosition = new Vector3(0, 0, -10f);
		
		_scrollList.ScrollDirection = DigitScrollList.Direction.Vertical;
		_scrollList.WidgetName = ResourceId;
		_scrollList.Init();
	}
	
	public void SetDimensions(int width, int height)
	{
		var bounds = gameObject.GetComponent<DigitWidgetContainerBounds>();
		bounds.Extents = new Rect(0, 0, width, height);
		// The background extends 3 units beyond each edge; for example, 565 by 160 gives a 571 by
		// 166 sprite.
		_background.transform.localPosition = new Vector3(-3, 3, 0);
		_background.width = width + 6;
		_background.height = height + 6;

		UIPanel panel = _scrollList.GetClippingPanel();
		// The clip range is centred on the table, whose origin is its top-left corner and which
		// extends downward, so the centre is (width/2, -height/2).
		panel.clipRange = new Vector4(width*0.5f, -height*0.5f, width, height);

		BoxCollider col = _scrollList.GetTouchBoxCollider();
		col.size = new Vector3(width, height, 0);
		col.center = new Vector3(width*0.5f, -height*0.5f, -1);
	}
	
	public enum BackgroundType
	{
		TOP_THREE_FRAME,
		NORMAL
	}
}
