using UnityEngine;
using Belvevik.Shared.Utility;

/// <summary>
/// This component can be attached to any object in the scene sporting a collider. Clicking on it with the mouse (PC)
/// or touching it (mobile), will be registered by this component and can relay those events via a delegate
/// </summary>
[RequireComponent(typeof(Collider))]
public class TapDetector : MonoBehaviour
{

	/// <summary>
	/// The tapped callback. It receives the object that was tapped.
	/// </summary>
	public delegate void TapDelegate(GameObject tappedObject);
	public event TapDelegate OnTapped;
	
	// How quickly we can tap in between presses.
	public float _maxTapTime = 0.3f;
	public float _maxTapTimeMobile = 0.5f;
	
	// When registering a tap, determine if this is a valid tap, how much to move on x/y axis to not be a tap but a drag
	public float _maxMoveDistanceMouse = 1.0f;
	public float _maxMoveDistanceMobile = 9f;
	
	// Restrict the initial tap to a rectangle.  This is primarily used on the mail screen to only detect taps on rows in the list.
	public bool _restrictTapArea = false;
	public UIPanel _restrictAreaPanel = null;
	
	// Whether or not we've pressed down on it previously.  This is used as a secondary storage mechanism to detect drag/taps.
	private bool _tapDown = false;
	
	// The last point in local space that we were noted when the user pressed down.
	private Vector3 _lastHitPoint;
	
	// The time in seconds when the user tapped down.  This is compared to the time when the cursor/finger is released.
	private float _tapDownTime;
	
	// This is a matrix required for translating the mouse input from world space to local space on a component...
	private Matrix4x4 _lastTransformMatrix;
	
	/// <summary>
	/// This is the standard NGUI method for receiving a tap event.  It can get called either for mouse up/mouse down
	/// or for touch down/touch release.
	/// </summary>
	public void OnPress(bool pressed)
	{
		if(pressed)
		{
			_tapDownTime = Time.time;
			_lastTransformMatrix = this.transform.worldToLocalMatrix; //store the transform matrix mainly to set our hit relative to our collider.
			// Stored in the object's local space so release distance is measured relative to the
			// collider, not the world.
			_lastHitPoint = _lastTransformMatrix.MultiplyPoint(UICamera.lastHit.point);
			
			// Track whether or not we want to evaluate whether the user tapped down within the constrains of a panel.
			if(_restrictTapArea && _restrictAreaPanel != null)
			{
				// Compute the world space rectangle of the panel, taking its pivot point into account.
				Vector4 resputedArea = NGUIMath.CreateRectFromCenterWidthHeight(Vector4.zero, _restrictAreaPanel.clipRange);
				Matrix4x4 panelMatrix = _restrictAreaPanel.transform.localToWorldMatrix;
				Vector3 bottomLeftVerticesWorldSpace = panelMatrix.MultiplyPoint3x4(new Vector3(resputedArea.x, resputedArea.y, 0));
				Vector3 topRightVerticesWorldSpace = panelMatrix.MultiplyPoint3x4(new Vector3(resputedArea.z, resputedArea.w, 0));

				// Determine if the user tapped on the object within the panel bounds.
				Vector3 worldHitPoint = UICamera.lastHit.point;
				bool withinXBounds = (worldHitPoint.x >= bottomLeftVerticesWorldSpace.x && worldHitPoint.x <= topRightVerticesWorldSpace.x);
				// The y check is reversed against x: the top-right corner's y must be the lower
				// value, which matches only when the panel's world y axis points down.
				bool withinYBounds = (worldHitPoint.y >= topRightVerticesWorldSpace.y && worldHitPoint.y <= bottomLeftVerticesWorldSpace.y);
				if(!withinXBounds || !withinYBounds)
				{
					// A press outside the panel leaves _tapDown false, so the release is ignored.
					return;
				}
			}			
			_tapDown = true;
		}
		else if(_tapDown) //we've released the tap
		{
			float timeTapped = Time.time - _tapDownTime;
			// Mobile allows a longer press, 0.5 s against 0.3 s for a mouse.
			if(timeTapped < (Utilities.InMobileRuntime() ? _maxTapTimeMobile : _maxTapTime))
			{
				// Uses the matrix stored at press time, so moving the object during the press does
				// not count as movement.
				Vector3 currPointHit = _lastTransformMatrix.MultiplyPoint(UICamera.lastHit.point);
				// Only x and y are compared; depth difference never counts as a drag.
				float dragDistance = Vector2.Distance(new Vector2(_lastHitPoint.x, _lastHitPoint.y), new Vector2(currPointHit.x, currPointHit.y));
				bool isTap = false;
				if(Utilities.InMobileRuntime())
				{
					isTap = (dragDistance <= _maxMoveDistanceMobile);
				}
				else
				{
					isTap = (dragDistance <= _maxMoveDistanceMouse);
				}
				
				if(isTap && OnTapped != null)
				{
					OnTapped(gameObject);
				}
			}
			// Reset on every release so one press can fire at most once.
			_tapDown = false;
		}
	}
}
