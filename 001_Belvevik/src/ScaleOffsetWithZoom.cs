/*
 * Scales this object's local offset by the PanZoom maximum zoom divided by the current zoom. It
 * re-runs on each zoom change event.
 */
using UnityEngine;

public class ScaleOffsetWithZoom : MonoBehaviour
{
	public Vector3 	_offset;
	
	private PanZoom _panZoom;
	private float	_zoomMaxLimit;
	
	void Start()
	{
		_panZoom = GameObject.FindWithTag( "BackgroundTouch" ).GetComponent<PanZoom>();
		_zoomMaxLimit = _panZoom._zoomMaxLimt;

		// Start up correctly
		_panZoom.OnZoomValueChanged -= CorrectZoom;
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
		// With a maximum of 1 and a zoom of 0.5, the offset is doubled.
		float zoom = _zoomMaxLimit / sceneZoom;
		transform.localPosition = _offset * zoom;
	}
}
