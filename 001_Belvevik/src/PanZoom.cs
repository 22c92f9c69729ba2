using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Shared;
using Belvevik.Shared.Utility;
using UnityEngine;
using Belvevik.Kotr;



/// <summary>
/// Drives the map view by scaling and moving panZoomGroup from a world position (_worldPos) and a
/// zoom; the pan position is that world position multiplied by the zoom matrix, so pan values scale
/// with zoom while world values do not.
/// </summary>
public class PanZoom : MonoBehaviour
{
	/// <summary>
	/// ZoomSensitivity maps a 0..1 setting onto this range, so 0 gives 0.15 and 1 gives 0.9.
	/// </summary>
	private const float MIN_ZOOM_SENSITIVITY = 0.15f;
	private const float MAX_ZOOM_SENSITIVITY = 0.9f;
	
	public delegate void OnZoomCompleteDelegate();
	public event OnZoomCompleteDelegate		OnZoomComplete;

	public delegate void ZoomValueDelegate( float realZoomLevel );
	public event ZoomValueDelegate			OnZoomValueChanged;
	
	public delegate void ZoomNormalizedDelegate( float normalizedZoomLevel );
	public event ZoomNormalizedDelegate		OnZoomNormalizedChanged;

	public delegate void TargetReachedDelegate();
	public event TargetReachedDelegate		OnTargetReached;

	public delegate void PanDelegate( Vector2 position );
	public event PanDelegate				OnPanChanged;

	public delegate void PanOrZoomChanged( Vector2 panPosition, float zoom );
	public event PanOrZoomChanged			OnLateChange;

	private UiModel _uiModel;

	/// <summary>
	/// Boolean that specifies whether the zoom position is locked to 
	/// the centre of the screen. If false it'll zoom to the mouse position
	/// a'la Google Maps.
	/// </summary>
	public bool		LockZoomToCentre { get; set; }
	
	/// <summary>
	/// The amount the zoom will be different by each scroll wheel notch.
	/// </summary>
	public float		zoomMultiplier = 1.0f;
	/// <summary>
	/// Boolean that will stop the pan position from being clamped within
	/// the world during zoom where it normally will force it not to
	/// prevent any visual errors.
	/// </summary>
	public bool			LimitPositionOnZoom = true;


	/// <summary>
	/// _lerp is clamped to 0..1 each frame, so this goes false once a pan or zoom lerp has run to
	/// its end and stays false until a new target resets it to 0.
	/// </summary>
	public bool IsLerping()
	{
		return !(_lerp == 1.0f);
	}

	/// <summary>
	/// The half width of the scaled pan zoom group.
	/// </summary>
	public float	_halfPanZoomGroupWidth	= 1024.0f;
	/// <summary>
	/// The half height of the scaled pan zoom group.
	/// </summary>
	public float	_halfPanZoomGroupHeight	= 768.0f;
	/// <summary>
	/// The anchor from which the pan positions are measured and will be measured
	/// within the world. The group is anchored top-left, so we push it down and 
	/// right based on the half-width of the world to get it in the middle of 
	/// the screen has a 0,0 based pan position (to centralise the world against the
	/// camera).
	/// </summary>
	public float	_PanZoomGroupAnchorX	= 0.0f;
	/// <summary>
	/// The anchor from which the pan positions are measured and will be measured
	/// within the world. The group is anchored top-left, so we push it down and 
	/// right based on the half-width of the world to get it in the middle of 
	/// the screen has a 0,0 based pan position (to centralise the world against the
	/// camera).
	/// </summary>
	public float	_PanZoomGroupAnchorY	= 0.0f;

	/// <summary>
	/// Minimum zoom multiplier you can use to zoom out from the world
	/// </summary>
	public float	_zoomMinLimt	= 0.5f;
	/// <summary>
	/// Maximum zoom multiplier you can use to zoom in to the world
	/// </summary>
	public float	_zoomMaxLimt	= 1.0f;

	// Added to fix issues around panning on iPad
	public float _ipadPanThreshold = 3.0f;

	/// <summary>
	/// Reference to a transform that will contain all of the 
	/// world. This is what we'll actually be affecting, and 
	/// can be used to look at shake effects and individual screen elements
	/// separately
	/// </summary>
	public Transform panZoomGroup;

	/// <summary>
	/// Specifies whether we're overriding the default rect setting,
	/// allowing it to pan past the boundaries of the map depending on the
	/// boundaries set by the override rect
	/// </summary>
	public bool			_overrideHalfpan	= false;
	/// <summary>
	/// The override rect that can be set to let the user pan beyond the 
	/// normal map boundaries
	/// </summary>
	public Rect		_overrideRect;

	/// <summary>
	/// Time in seconds that we consider a touch to be a tap, which is
	/// needed to determine whether to allow camera panning and is
	/// done so to avoid tap -> pan issues and jerks on Android
	/// </summary>
	protected float	_maxTapTime			= 0.8f;
	/// <summary>
	/// Known time in the script that the last tap happened
	/// </summary>
	protected float	_tapDownTime;
	/// <summary>
	/// Boolean to determine whether the screen is currently being
	/// touched right now
	/// </summary>
	protected bool	_possibleTap;

	/// <summary>
	/// Current zoom level
	/// </summary>
	protected float	_zoom			= 1.0f;
	/// <summary>
	/// Current pan position in screen space
	/// </summary>
	protected Vector2	_panPosition	= Vector2.zero;

	/// <summary>
	/// Multiplier for any gesture scaling to bring it closer to 
	/// what you'd expect in the kpc
	/// </summary>
	private float _gestureScale		= 0.003f;

	/// <summary>
	/// Movement threshold on any target movement before we decide it's good
	/// enough for government work and to shut off any more updates from
	/// getting to that point. We also use it as leeway against specifying
	/// a quit as a way of moving onto the target position or not, which
	/// means it can remove oscillation.
	/// </summary>
	private float	_movementThreshold	= 0.05f;
	/// <summary>
	/// Position that we want to be moving towards in screen space
	/// </summary>
	private Vector2	_targetPanPosition	= Vector2.zero;

	/// <summary>
	/// When we're dragging, the latest delta drag position that we want 
	/// to use for calculating the momentum and belief about our
	/// movement
	/// </summary>
	private Vector2	_lastDragDelta;

	/// <summary>
	/// Animation curve that we can use to determine the momentum drop
	/// off over time
	/// </summary>
	public AnimationCurve	_momentumCurve = new AnimationCurve();

	/// <summary>
	/// Cap on measured drag momentum. For some reason KPC does not allow
	/// for so-fast-exceptions where there is a very long drag till release.
	/// This is an attempt to cap any instant drags that we get that might
	/// have a high momentum
	/// </summary>
	private float	_lastDragCap	= 10.0f;

	/// <summary>
	/// An average measurement of the last few drag momentums which we
	/// use to work out the amount moved in the drag
	/// </summary>
	private Vector2	_dragMomentum	= new Vector2( 0, 0 );
	/// <summary>
	/// Boolean that determines whether or not we're currently dragging
	/// over a single frame
	/// </summary>
	private bool	_dragging		= false;
	/// <summary>
	/// Time in seconds since we did a big drag that would cause nasty momentum
	/// errors on the screen
	/// </summary>
	private float	_timeSinceLastBigDrag;
	/// <summary>
	/// The time since the momentum was started on the map (after a drag ends)
	/// </summary>
	/// <value>
	/// The time since momentum start.
	/// </value>
	private float TimeSinceMomentumStart 
	{
		get { return Time.time - _momentumStartTime; }
	}
	/// <summary>
	/// The time that momentum started on the map, used to calculate how far through the
	/// momentum curve we are
	/// </summary>
	private float	_momentumStartTime;
	/// <summary>
	/// The time in seconds between the last drag and a touch release that we
	/// would consider to be an actual drag and release with possible momentum,
	/// or instead a deceleration of any momentum to stop
	/// </summary>
	private float	_timeCancelMomentum	= 0.05f;

	/// <summary>
	/// A list of all the drag deltas taken over the drag, which we use to work out
	/// the potential drag momentum
	/// </summary>
	private List<Vector2> _dragDeltaList = new List<Vector2>( 50 );

	/// <summary>
	/// Handler of callbacks for when we've clicked on the ui background.
	/// </summary>
	/// <remarks>
	/// This is far superior to the old way of flip-flopping with the 
	/// KPC, which launched the click checks so that they wouldn't appear
	/// while dragging. However due to how we work with the UI (we need
	/// to be on top and we collider block) we instead handle it the other way
	/// around -- our way is also much tidier. We can't alter the source
	/// of the provided KPC scripts sadly.
	/// </remarks>
	private OnClickBackgroundHandler _bgClickMethod;

	public delegate void OnClickBackgroundHandler();

	//Matrix we use to manage world translation and calculate the position
	//of pans (used to reduce calculation)
	private Matrix4x4	_transScale = Matrix4x4.identity;

	//Position in the world that we're currently at
	private Vector3		_worldPos = Vector3.zero;
	//The position that we're lerping to in the world
	private Vector3		_targetWorldPos = Vector3.zero;
	//The position that we're lerping from in the world
	private Vector3		_startWorldPos = Vector3.zero;

	/// <summary>
	/// Target zoom multiplier that we're lerping towards
	/// </summary>
	private float	_targetZoom		= 1.0f;
	/// <summary>
	/// Initial speed multiplier that we lerp with
	/// </summary>
	private float	_lerpMult		= 0.5f;
	/// <summary>
	/// Zoom multiplier that we started lerping from
	/// </summary>
	private float	_startZoom		= 1.0f;
	/// <summary>
	/// Flag telling us whether we're still zooming in from a lerp
	/// </summary>
	private bool	_isZoomLerping	= false;

	/// <summary>
	/// Flag telling us whether we're currently lerping between locations
	/// </summary>
	private bool	_haveNewTargetPosition	= false;
	/// <summary>
	/// Curve that allows us to specify how the lerping is performed
	/// </summary>
	public AnimationCurve	_lerpCurve		= AnimationCurve.EaseInOut( 0.0f, 0.0f, 1.0f, 1.0f );
	/// <summary>
	/// Local lerp variable that synchronises the position - hard stop.
	/// </summary>
	private float	_lerp;

	/// <summary>
	/// Boolean to determine whether or not any updates need to be
	/// sent for the pan and zoom in the late update
	/// </summary>
	private bool	_zoomDirty		= false;
	private bool	_panPositionDirty	= false;

	/// <summary>
	/// Flag for this object to track another object's position constantly
	/// </summary>
	private bool	_isTracking = false;

	/// <summary>
	/// Reference to this object to track another object's position
	/// </summary>
	private GameObject _trackObject = null;

	public bool IsTrackingObject
	{
		get { return _isTracking; }
	}

	private bool _allowPanning = true;
	public bool AllowPanning
	{
		set { this._allowPanning = value; }
		get { return this._allowPanning; }
	}

	private bool _allowManualZooming = true;
	public bool AllowZooming
	{
		set { this._allowManualZooming = value; }
		get { return this._allowManualZooming; }
	}

	protected UIRoot _uiRoot;
	protected Belvevik.Kotr.Services.Tutorial.TutorialManager _tutorialManager;

	/// <summary>
	/// Sensitivity of the zoom when using the scroll wheel or pinch motion
	/// on a touch screen device.
	/// </summary>
	private float _zoomSensitivity = MIN_ZOOM_SENSITIVITY;
	public float ZoomSensitivity
	{
		get { return _zoomSensitivity; }
		set 
		{
			// The value given is a 0..1 fraction, not a sensitivity; 0.5 stores 0.525. The getter
			// returns the mapped value, so reading it and writing it back does not round-trip.
			_zoomSensitivity = Mathf.Lerp( MIN_ZOOM_SENSITIVITY, MAX_ZOOM_SENSITIVITY, value );
		}
	}

	protected UiModel UiModel
	{
		get { return _uiModel; }
	}

	/// <summary>
	/// Dropping every handler stops listeners from keeping a destroyed instance alive or being
	/// called after it; OnZoomComplete is not cleared here.
	/// </summary>
	public virtual void OnDestroy()
	{
		_bgClickMethod = null;
		OnZoomValueChanged = null;
		OnZoomNormalizedChanged = null;
		OnTargetReached = null;
		OnPanChanged = null;
		OnLateChange = null;

		_uiModel = null;
		_tutorialManager = null;
	}

	private void Awake()
	{		
		_uiModel = ClientSingleton.Instance.UiModel;		
		_uiRoot = FindObjectOfType( typeof( UIRoot ) ) as UIRoot;
		_tutorialManager = ClientSingleton.Instance.TutorialManager;
		// This passes the constant 0.15 through the 0..1 mapping, so the default stored before any
		// saved setting is read is about 0.26, not 0.15.
		ZoomSensitivity = MIN_ZOOM_SENSITIVITY;
		string zoomSensPlayerPrefKey = string.Format( SettingsPanel.ZOOM_SENSITIVITY_PLAYER_PREF_KEY, Utilities.GetAccountId() );
		if ( PlayerPrefs.HasKey( zoomSensPlayerPrefKey ) )
		{
			ZoomSensitivity = PlayerPrefs.GetFloat( zoomSensPlayerPrefKey );
		}
	}

	private void OnEnable()
	{
		// OnEnable and OnDisable always pair, so the tutorial manager only holds this instance
		// while it is enabled.
		_tutorialManager.RegisterPanZoom(this);
	}

	private void OnDisable()
	{
		_tutorialManager.UnregisterPanZoom();
	}	
	
	/// <summary>
	/// Gets the screen resize ratio which is used to keep UI elements the same size
	/// </summary>
	/// <returns>
	/// The screen ratio scale.
	/// </returns>
	public float ActiveScale()
	{
		//Cannot access the root in awake
		if ( _uiRoot == null )
		{
			_uiRoot = FindObjectOfType( typeof( UIRoot ) ) as UIRoot;
		}
				
        return _uiRoot.activeScale;
	}

	/// <summary>
	/// Converts the current mouse position into a translated version that
	/// will match the expected screen dimensions, which is useful for when
	/// we're not actually running at 2048 wide
	/// </summary>
	/// <returns>
	/// The scaled mouse position.
	/// </returns>
	protected Vector2 GetScaledMousePosition()
	{
		float	scale = Utilities.GetInputScale ();
		return GetScreenPosition (Input.mousePosition * scale);
	}

	protected Vector2 GetScreenPosition( Vector2 point )
	{
		// Screen positions are mirrored from the far corner, so both axes grow toward the origin
		// corner of Unity's input space.
		return new Vector2( Utilities.GetNonRetinaScreenSize().x - point.x, Utilities.GetNonRetinaScreenSize().y - point.y );
	}

	protected Vector2 GetScaledLastTouchPosition()
	{
		return new Vector2( Utilities.GetNonRetinaScreenSize().x - UICamera.lastTouchPosition.x * Utilities.GetInputScale(), Utilities.GetNonRetinaScreenSize().y - UICamera.lastTouchPosition.y * Utilities.GetInputScale() );
	}

	private Vector2 GetScaledTouchPosition(int index)
	{
		return Input.GetTouch(index).position * Utilities.GetInputScale();
	}

	private Vector2 GetScaledTouchDeltaPosition(int index)
	{
		// Rescales the touch delta to this frame's length; if the touch reports a zero delta time
		// the ratio is NaN or infinite and is treated as 1.
		float timedifference = Time.deltaTime / Input.GetTouch(index).deltaTime;

		if( float.IsNaN(timedifference) || float.IsInfinity(timedifference))
		{
			timedifference = 1.0f;			
		}
		return Input.GetTouch(index).deltaPosition * Utilities.GetInputScale() *  timedifference;
	}

	/// <summary>
	/// Resets/stops any currently occurring momentum by removing the value
	/// and cleaning out the delta list
	/// </summary>
	protected void ResetMomentum()
	{
		this._dragMomentum.x = 0;
		this._dragMomentum.y = 0;
		this._momentumStartTime = 0;

		this._dragDeltaList.Clear();
	}

	public void SetTargetZoom( float zoom )
	{
		// Restarting _lerp also restarts any pan lerp in progress, since both share the same
		// progress value.
		_lerp = 0.0f;
		_startZoom = _zoom;
		this._isZoomLerping = true;
		this._targetZoom = zoom;
	}

	public void SetTargetZoomAsPercentOfMinMax( float zoom )
	{
		// zoom is a 0..1 fraction of the limits; with limits 0.5 and 1.0, 0.5 targets 0.75. Values
		// outside 0..1 are clamped by Mathf.Lerp.
		float t = Mathf.Lerp( _zoomMinLimt, _zoomMaxLimt, zoom );
		
		_lerp           = 0.0f;
		_startZoom      = _zoom;
		this._isZoomLerping = true;
		this._targetZoom    = t;
	}

	private void OnHover( bool isOver )
	{
		this._isOver = isOver;
	}

	private bool _isOver = false;

	/// <summary>
	/// Update this instance. This is a pretty complex buggery, and a clear
	/// one in need of a good rewrite!
	/// </summary>
	private void Update()
	{
		// Rebuilt before momentum is applied so that GetPanPosition and SetPanPosition use the
		// zoom from the end of last frame.
		_transScale.SetTRS( new Vector3( 0.0f, 0.0f, 0.0f ), Quaternion.identity, new Vector3( this._zoom, this._zoom, 1.0f ) );

		//If we're not dragging and we've got momentum...
		if( !this._dragging && this._dragMomentum != Vector2.zero )
		{
			//Move the MAIN screen based on the momentum, and decrement the momentum based on momentum 
			//smoothing.
			this._dragMomentum *= _momentumCurve.Evaluate( TimeSinceMomentumStart ) * Utilities.GetMomentumScale();
			SetPanPosition( GetPanPosition() + this._dragMomentum );
		}
		
		//Check for mouse scroll wheel zoom input, falling back to a two finger pinch
		float scrollValue = 0.0f;

		scrollValue = Input.GetAxis("Mouse ScrollWheel");

		// A pinch is only read when the wheel gives nothing, so the wheel always wins on devices
		// with both.
		if( Mathf.Approximately( scrollValue, 0.0f ) && Input.touchCount == 2 )
		{
			if( Input.GetTouch( 0 ).phase == TouchPhase.Moved && Input.GetTouch( 1 ).phase == TouchPhase.Moved )
			{
				Vector2 currTouchPos = GetScaledTouchPosition( 0 ) - GetScaledTouchPosition( 1 );
				// Finger separation a frame ago, found by stepping each touch back by its delta.
				Vector2 prevTouchPos = GetScaledTouchPosition( 0 ) - GetScaledTouchDeltaPosition( 0 ) - (GetScaledTouchPosition( 1 ) - GetScaledTouchDeltaPosition( 1 ));
				
				// With _gestureScale 0.003, fingers moving 100 units further apart add 0.3 to the
				// zoom before zoomMultiplier.
				scrollValue = ( currTouchPos.magnitude - prevTouchPos.magnitude ) * _gestureScale;
			}
		}

		if( !Mathf.Approximately( scrollValue, 0.0f ) && _allowManualZooming )
		{
			if( this.LockZoomToCentre )
			{
				this.ZoomScreenSpace( GetZoom() + ( scrollValue * this.zoomMultiplier ), new Vector2( 0, 0 ) );
			}
			else
			{
				// The offset from the screen centre keeps the point under the cursor fixed while
				// zooming.
				this.ZoomScreenSpace( GetZoom() + ( scrollValue * this.zoomMultiplier ), GetScaledMousePosition() - new Vector2( Utilities.GetNonRetinaScreenSize().x / 2f, Utilities.GetNonRetinaScreenSize().y / 2f ) );
			}

			// A manual zoom cancels any zoom lerp so the two do not fight on following frames.
			_isZoomLerping = false;
			
			if( this.OnZoomComplete != null )
			{
				this.OnZoomComplete();
			}
		}

		// _lerpMult is progress per second; at 6 a lerp takes about a sixth of a second, at 0.5
		// two seconds.
		_lerp = Mathf.Clamp01( _lerp + ( Time.deltaTime * _lerpMult ) );

		var evaluation = _lerpCurve.Evaluate( _lerp );
		if( _isZoomLerping )
		{
			// ZoomScreenSpace overwrites _targetWorldPos with the clamped current position;
			// restoring it lets a pan lerp keep its target while zooming.
			var target = _targetWorldPos;
			var zoomTarget = Mathf.Lerp( _startZoom, _targetZoom, evaluation );

			ZoomScreenSpace( zoomTarget, Vector2.zero );
			_targetWorldPos = target;

			// Snaps to the exact target once within 0.001, as the curve may not land on it
			// exactly.
			if( Mathf.Abs( zoomTarget - _targetZoom ) < 0.001f )
			{
				_isZoomLerping = false;
				_zoom = _targetZoom;
				_zoomDirty = true;

				if( this.OnZoomComplete != null )
				{
					this.OnZoomComplete();
				}
			}
		}
	
		//Update the scaling matrix to get the latest correct scale
		_transScale.SetTRS( new Vector3( 0.0f, 0.0f, 0.0f ), Quaternion.identity, new Vector3( this._zoom, this._zoom, 1.0f ) );

	  	// While tracking, LateUpdate places the group instead, so this path is skipped to avoid
	  	// the two fighting.
	  	if( !_isTracking )
		{
		  	if( _worldPos != _targetWorldPos )
			{
			  	_worldPos = Vector3.Lerp( _startWorldPos, _targetWorldPos, evaluation );

				// Within the threshold (squared distance 0.05) the position snaps to the target,
				// ending updates and avoiding endless tiny steps.
				if( _movementThreshold >= Vector2.SqrMagnitude( _worldPos - _targetWorldPos ) )
				{
					_worldPos = _targetWorldPos;
				}
					
				if( _worldPos == _targetWorldPos && this.OnTargetReached != null )
				{
					this.OnTargetReached();
					_haveNewTargetPosition = false;
				}
				
				_panPositionDirty = true;

				if( this.OnPanChanged != null )
				{
					this.OnPanChanged( _transScale.MultiplyPoint( _worldPos ) );
				}
			}
			else if ( _haveNewTargetPosition && this.OnTargetReached != null )
			{
				this.OnTargetReached();
				_haveNewTargetPosition = false;
			}
			
			Vector3 t = _transScale.MultiplyPoint( _worldPos );
			
			// Only writes the transform when it moved, sparing needless transform changes.
			if( Mathf.Abs( t.x - this.panZoomGroup.localPosition.x ) > float.Epsilon 
			|| Mathf.Abs( t.y - this.panZoomGroup.localPosition.y ) > float.Epsilon )
			{
				this.panZoomGroup.localPosition = t;
			}
		}
	}	
	
	private void LateUpdate()
	{
		if( _isTracking )
		{
			if( _trackObject != null )
			{
				// The group is moved opposite to the object's local position so that object sits
				// at the view origin.
				Vector3 pos = _trackObject.transform.localPosition;

				_worldPos = -pos;
				_worldPos.z = 0;
				_targetWorldPos = _worldPos;
				
				_panPosition = new Vector3( ( -pos.x * _zoom ), ( -pos.y * _zoom ), this.panZoomGroup.localPosition.z );
				_panPositionDirty = true;

				_targetPanPosition = _panPosition;

				panZoomGroup.localPosition = _transScale.MultiplyPoint( _worldPos );
				// Tracking forces the group to z 800, unlike the other paths, which keep the
				// current z.
				panZoomGroup.localPosition= new Vector3( panZoomGroup.localPosition.x , panZoomGroup.localPosition.y , 800.0f );
				
				if( this.OnPanChanged != null )
				{
					this.OnPanChanged( GetPanPosition() );
				}
			}
			else
			{
				_isTracking = false;
			}
		}

		// Dirty flags are only cleared when a listener exists, so the first subscriber gets any
		// pending change.
		if( _zoomDirty || _panPositionDirty )
		{
			if( this.OnLateChange != null )
			{
				this.OnLateChange( this.GetPanPosition(), this._zoom );
				_zoomDirty = false;
				_panPositionDirty = false;
			}
		}

		LateUpdateCalled();
	}

	protected virtual void LateUpdateCalled()
	{ }

	public void SetZoomAsPercentOfMinMax( float zoom, Vector2 zoomFromPosition )
	{
		float t = Mathf.Lerp( _zoomMinLimt, _zoomMaxLimt, zoom );
		
		ZoomScreenSpace( t, zoomFromPosition );
	}

	public float GetZoomAsPercentOfMinMax()
	{
		return Mathf.InverseLerp( _zoomMinLimt, _zoomMaxLimt, _zoom );
	}	

	public float GetZoomFromPercentage( float zoomPercent )
	{
		return Mathf.Lerp( _zoomMinLimt, _zoomMaxLimt, zoomPercent );
	}

	public float GetZoom()
	{
		return this._zoom;
	}

	public void StopTrackingObject()
	{
		this._isTracking = false;
	}

	public void TrackObject( GameObject thingToTrack )
	{
		this._trackObject = thingToTrack;
		this._isTracking = true;
	}

	public void ZoomScreenSpace( float zoom, Vector2 screenCoords )
	{
		float oldZoom = this._zoom;

		// Exact comparison: a tiny change still runs, but clamping below then decides whether
		// anything really changed.
		if( UiModel.ZoomLocked || zoom == _zoom)
		{
			return;
		}

		//Get the pan zoom group scaling matrix
		Matrix4x4 t = new Matrix4x4();
		t.SetTRS( new Vector3( 0.0f, 0.0f, 0.0f ), Quaternion.identity, new Vector3( this._zoom, this._zoom, 1.0f ) );
		
		//Set current zoom to be between the limits
		this._zoom = Mathf.Clamp( zoom, this._zoomMinLimt, this._zoomMaxLimt );	
		
		if( this._zoom != oldZoom )
		{
			_zoomDirty = true;

			//Update the actual pan and zoom group transform to match the zoom and position
			this.panZoomGroup.localScale = new Vector3( this._zoom, this._zoom, 1.0f );

			// Negated to match the sign of the group offset, which moves opposite to the view.
			screenCoords = new Vector2( -screenCoords.x, -screenCoords.y );
			
			//Get the old position
			Vector3 oldPosition = t.inverse.MultiplyPoint( new Vector3( screenCoords.x, screenCoords.y, this._worldPos.z ) );
			
			Matrix4x4 test = new Matrix4x4();
			test.SetTRS( new Vector3( 0.0f, 0.0f, 0.0f ), Quaternion.identity, new Vector3( this._zoom, this._zoom, 1.0f ) );

			//Get the screen space version of the position before we move it 
			Vector3 newScaled = test.MultiplyPoint( oldPosition );
			
			//Get the position it should be after the zoom and the world offset
			Vector3 newPosition = test.inverse.MultiplyPoint( newScaled - new Vector3( screenCoords.x, screenCoords.y, this._worldPos.z ) );
			
			//Track the new world position offset by the difference in old and new position
			this._worldPos -= newPosition;
			
			//Make sure this value is clamped so we can't zoom into places that don't exist...
			Vector2 screenPannedPosition = GetPanPosition();
			if(LimitPositionOnZoom) 
			{
				LimitPointInsideWorld( ref screenPannedPosition );
			}
			
			//Rescale the position
			this._worldPos = _transScale.inverse.MultiplyPoint( new Vector3( screenPannedPosition.x, screenPannedPosition.y, this.panZoomGroup.localPosition.z ) );

			_targetWorldPos = _worldPos;

			if( this.OnZoomValueChanged != null )
			{
				this.OnZoomValueChanged( this._zoom );
			}			

			if( this.OnZoomNormalizedChanged != null )
			{
				this.OnZoomNormalizedChanged( this.GetZoomAsPercentOfMinMax() );
			}
		}
	}

	protected Vector2 ScreenToWorld( Vector2 screenPos )
	{	
		Vector2 pos = screenPos - new Vector2( Utilities.GetNonRetinaScreenSize().x / 2f, Utilities.GetNonRetinaScreenSize().y / 2f );
		return this.GetPanPosition() + pos;
	}

	/// <summary>
	/// Gets the pan position in UI background
	/// space, and not the actual pan and zoom group, which is in a different
	/// space or local space
	/// </summary>
	/// <returns>
	/// The pan position.
	/// </returns>
	public Vector2 GetPanPosition()
	{
		return _transScale.MultiplyPoint( _worldPos );
	}

	private float GetScaledHalfScreenWidth()
	{
		return Utilities.GetNonRetinaScreenSize().x * 0.5f * GetZoom();
	}

	private float GetScaledHalfScreenHeight()
	{
		return Utilities.GetNonRetinaScreenSize().y * 0.5f * GetZoom();
	}

	/// <summary>
	/// Limits a point inside the world - using the override rect
	/// mechanism if configured to do so or just the standard boundaries
	/// of the world if not
	/// </summary>
	/// <param name='point'>
	/// Point to limit in stuffs.
	/// </param>
	private void LimitPointInsideWorld( ref Vector2 point )
	{
		if( !_overrideHalfpan )
		{
			//Clamp the point inside the world so that we can't show off the edge, based on the world's size and the various transforms it could have.
			point.x = Mathf.Clamp( point.x, _PanZoomGroupAnchorX * GetZoom() + GetScaledHalfScreenWidth(), (_PanZoomGroupAnchorX + _halfPanZoomGroupWidth * 2.0f) * GetZoom() - GetScaledHalfScreenWidth() );
			point.y = Mathf.Clamp( point.y, _PanZoomGroupAnchorY * GetZoom() + GetScaledHalfScreenHeight(), (_PanZoomGroupAnchorY + _halfPanZoomGroupHeight * 2.0f) * GetZoom() - GetScaledHalfScreenHeight() );
		}
		else
		{
			Vector3 t = _transScale.inverse.MultiplyPoint( new Vector3( point.x, point.y, this.panZoomGroup.localPosition.z ) );
			var farAwayX = 0.5f * this._overrideRect.width - Utilities.GetNonRetinaScreenSize().x * 0.5f / this._zoom;
			var farAwayY = 0.5f * this._overrideRect.height - Utilities.GetNonRetinaScreenSize().y * 0.5f / this._zoom;

			// When the rect is narrower than the visible area the range would invert, so the view
			// is centred on the rect instead of clamped.
			if( farAwayX - this._overrideRect.x < -farAwayX - this._overrideRect.x )
				t.x = -this._overrideRect.x;
			else
				t.x = Mathf.Clamp( t.x, -farAwayX - this._overrideRect.x, farAwayX - this._overrideRect.x );
			if( farAwayY - this._overrideRect.y < -farAwayY - this._overrideRect.y )
				t.y = -this._overrideRect.y;
			else
				t.y = Mathf.Clamp( t.y, -farAwayY - this._overrideRect.y, farAwayY - this._overrideRect.y );
			point = _transScale.MultiplyPoint( t );
		}

	}
	
	/// <summary>
	/// Pan to the specified target position.
	/// </summary>
	protected void PanToPosition( Vector2 targetPosition )
	{
		_haveNewTargetPosition = true;

		//We store this in the case where the camera is moving
		_targetPanPosition = targetPosition;

		//Grab the world position which will be our starting position (what we last had)
		_startWorldPos = _worldPos;
		
		_lerp = 0.0f;

		//Limit the target position to be within the boundaries
		LimitPointInsideWorld( ref _targetPanPosition );

		//Get the world version of the position (un-transformed from the matrix scaling and offset)
		this._targetWorldPos = _transScale.inverse.MultiplyPoint( new Vector3( _targetPanPosition.x, _targetPanPosition.y, this.panZoomGroup.localPosition.z ) ); 
		
		//attempt to clamp the mult so it doesn't go off on a mad one if it has to travel a long way
		//or really slow if it's a short distance to the target 
		this._lerpMult = Mathf.Clamp( (this._targetWorldPos - _startWorldPos).magnitude / 800.0f, 6.0f, 30.0f);
	}

	/// <summary>
	/// Pans to a given world position rather than going around the local screen
	/// </summary>
	/// <param name="targetPosition">Target position to pan to</param>
	/// <param name="speed">
	/// Appropriate value should be 1 for local pans and -1 for world maps 
	/// as otherwise it lerps like a knob especially if is of a certain distance
	/// </param>
	public void PanToWorldPosition( Vector2 targetPosition , float speed = 1 )
	{
		
		_haveNewTargetPosition = true;
		//Grab the world position which will be our starting position (what we last had)
		_startWorldPos = _worldPos;
		
		_lerp = 0.0f;

		// This clamps the previous target, not targetPosition, so the new target is used
		// unclamped.
		LimitPointInsideWorld( ref _targetPanPosition );

		//Get the world version of the target position
		if(TransitionManager.CurrentScene.Equals("worldmap"))
		{
			// On the world map the target is given z 800, matching the depth forced while
			// tracking.
			this._targetWorldPos = new Vector3(targetPosition.x, targetPosition.y, 800.0f);			
		}
		else
		{
			this._targetWorldPos = targetPosition;
		}

		//attempt to clamp the mult so it doesn't go off on a mad one if it has to travel a long way
		//or really slow if it's a short distance to the target 
		this._lerpMult = Mathf.Clamp( (this._targetWorldPos - _startWorldPos).magnitude / 800.0f, 6.0f, 30.0f) * speed;
	}

	/// <summary>
	/// Goto the specified target position.
	/// </summary>
	/// <param name='targetPosition'>
	/// Target position.
	/// </param>
	public void GotoWorldPosition( Vector2 targetPosition )
	{
		// Setting all three equal jumps there at once with no lerp and no target event.
		this._worldPos = this._targetWorldPos = this._startWorldPos = targetPosition;
		panZoomGroup.localPosition = _transScale.MultiplyPoint( _worldPos );
	}
	
	public void SetPanPosition( Vector2 position )
	{
		this._panPosition = position;
		this._panPositionDirty = true;

		//Grab the world position which will be our starting position (what we last had)
		this._worldPos = _transScale.inverse.MultiplyPoint( new Vector3( _panPosition.x, _panPosition.y, this.panZoomGroup.localPosition.z ) );
		
		//Limit the target position to be within the boundaries
		LimitPointInsideWorld( ref _panPosition );

		_targetPanPosition = _panPosition;

		this._targetWorldPos = _transScale.inverse.MultiplyPoint( new Vector3( _targetPanPosition.x, _targetPanPosition.y, this.panZoomGroup.localPosition.z ) );

		if( this.OnPanChanged != null )
		{
			this.OnPanChanged( this._panPosition );
		}
	}

	private void OnDrag( Vector2 delta )
	{
		if (this._allowPanning) {
			this._dragging = true;
			float inputScale = Utilities.GetInputScale ();

			// Drags with two or more touches are treated as pinches and do not pan, though
			// _dragging is still set.
			if (Input.touchCount > 1) {
				//When one of the touches moves into 2+ touch positions then don't continue to registering the drag as we potentially just
				//pinched instead of swept.
				return;
			}

			//Get the drag delta multiplied up to a scale that matches the 2048 width
			delta *= inputScale;
			this._lastDragDelta = delta;

			//If we've exceeded the drag cap since last drag then set the time
			if (Mathf.Abs (this._lastDragDelta.x) > this._lastDragCap * inputScale || Mathf.Abs (this._lastDragDelta.y) > this._lastDragCap * inputScale) {
				this._timeSinceLastBigDrag = Time.time;
			}

			//If we've not exceeded the number of drag captures then join
			if (this._dragDeltaList.Count < this._dragDeltaList.Capacity) {
				this._dragDeltaList.Add (delta);	
			} else { //Otherwise pop the front and stick it on the back
				this._dragDeltaList.RemoveAt (0);
				this._dragDeltaList.Add (delta);
		}

			// On phones, small moves under the threshold neither pan nor cancel the tap, so a
			// slightly shaky tap still counts.
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) //Touch devices need a threshold before panning
			{
				if((Mathf.Abs(delta.x) > _ipadPanThreshold) || (Mathf.Abs(delta.y) > _ipadPanThreshold))
				{
					this._possibleTap = false;
					this.SetPanPosition( this.GetPanPosition() + delta );
				}		
			}
			else
			{
				this._possibleTap = false;
				this.SetPanPosition( this.GetPanPosition() + delta );
			}
		}
	}

	protected virtual void OnPress( bool pressed )
	{

		//Started to interact...
		if( pressed )
		{
			//ensure that tapping doesn't happen, now that we don't want to do any screen operations if we were only tapping...
			this._possibleTap = true;

			//Note when we pushed down...
			this._tapDownTime = Time.time;

			//Clean up momentum in case we clicked to stop it
			if( this._dragMomentum != Vector2.zero )
			{
				this.ResetMomentum();
			}
		}
		else if( this._dragging ) //If we're dragging and we're no longer being active -- we've stopped, so sort out the momentum.
		{
			this._dragging = false;
			this._momentumStartTime = Time.time;
			
			// A release more than 0.05 s after the last fast drag is a slow stop, so momentum is
			// cleared.
			if( Time.time - this._timeSinceLastBigDrag > this._timeCancelMomentum )
			{
				this.ResetMomentum();
			}
			else
			{
				//Average the drag momentum of the last few deltas (figure out how far it was moved in the last few frames)
				foreach( Vector2 delta in this._dragDeltaList )
				{
					this._dragMomentum += delta;
				}
				// The mean of the sampled deltas becomes the per-frame momentum; the list is not
				// empty here as a fast drag was just added.
				this._dragMomentum /= this._dragDeltaList.Count;

				//Reset the drag delta list - prep for next iteration...
				this._dragDeltaList.Clear();
			}
		}



		//Check for tap during screen checks - perform the tap handling if we're not dragging...						
		if( !pressed && Input.touchCount < 2 && this._possibleTap && ( Time.time - this._tapDownTime < this._maxTapTime ))
		{
			var p = UICamera.currentCamera.ScreenPointToRay( Input.mousePosition );
			p.origin = new Vector3( p.origin.x, p.origin.y, UICamera.currentCamera.gameObject.transform.localPosition.z  );
			
			RaycastHit hit;

			//The ray can be different per camera, so cache it and store it for the closest cast
			if( Physics.Raycast( p, out hit ) )
			{
				GameObject objectHit = hit.collider.gameObject; 
				
				//Check to see if we've hit this object (the background object),
				//no other object should call this over the same stuff.
				if( objectHit == this.gameObject )
				{
					this.NotifyBackgroundClick();
				}
			}
		}
	}

	public void RegisterOnClickBackgroundHandler( OnClickBackgroundHandler callback )
	{
		if( callback != null )
		{
			// Removing first keeps a handler from being added twice.
			this._bgClickMethod -= callback;
			this._bgClickMethod += callback;
		}
	}

    public void UnregisterOnClickBackgroundHandler( OnClickBackgroundHandler callback )
	{
		if( callback != null )
		{
			this._bgClickMethod -= callback;
		}
	}

	protected void NotifyBackgroundClick()
	{
		if( this._bgClickMethod != null )
		{
			this._bgClickMethod();
		}
	}
	
}
