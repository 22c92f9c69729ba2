/*
 * Counter-scales this object against the PanZoom zoom on the BackgroundTouch object. Start
 * subscribes to zoom changes and applies the current zoom at once.
 */
using UnityEngine;

public class ScaleLocalScaleWithZoom : MonoBehaviour
{
    public Vector3 _baseScale = Vector3.one;
    public bool    _scaleZ    = false;    
	
	private PanZoom _panZoom;
	private float	_zoomMaxLimit;
	
	void Start()
	{
		_panZoom = GameObject.FindWithTag( "BackgroundTouch" ).GetComponent<PanZoom>();
		_zoomMaxLimit = 1f;
		
		// Start up correctly
		_panZoom.OnZoomValueChanged -= CorrectZoom;
		// Removing the handler before adding it keeps it from being subscribed twice.
		_panZoom.OnZoomValueChanged += CorrectZoom;

		CorrectZoom(_panZoom.GetZoom());
	}

	void OnDestroy()
	{
		if( _panZoom != null )
			_panZoom.OnZoomValueChanged -= CorrectZoom;
	}
	
	public void CorrectZoom( float sceneZoom )
	{
		// A scene zoom of 0.5 gives a factor of 2, so a base scale of 1 becomes 2 on x and y.
		float zoom = _zoomMaxLimit / sceneZoom;
        Vector3 v = new Vector3( _baseScale.x * zoom, _baseScale.y * zoom, _scaleZ ? _baseScale.z * zoom : _baseScale.z );
		transform.localScale = v;
	}
}
