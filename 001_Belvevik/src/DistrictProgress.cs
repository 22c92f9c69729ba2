/*
 * Keeps a progress bar scaled with the settlement camera zoom for one district. The constructor
 * finds the touch capture on the object tagged "BackgroundTouch", subscribes the bar to its zoom
 * changes, copies the zoom limit and applies the current zoom at once.
 */
using UnityEngine;

internal class DistrictProgress
{
	private string _districtId;
	private ProgressBar _progress;
	private SettlementTouchCapture _stc;

	public DistrictProgress(string districtId, ProgressBar progress)
	{
		_districtId = districtId;
		_progress = progress;

		GameObject backgroundTouch = GameObject.FindWithTag("BackgroundTouch");
		_stc = backgroundTouch.GetComponent<SettlementTouchCapture>();
		// Removing before adding keeps the bar from being subscribed twice if another wrapper is
		// built for the same bar.
		_stc.OnZoomValueChanged -= _progress.CorrectZoom;
		_stc.OnZoomValueChanged += _progress.CorrectZoom;
		_progress.ZoomMaxLimit = _stc._zoomMaxLimt;
		_progress.CorrectZoom(_stc.GetZoom());
	}

	public string DistrictId
	{
		get { return _districtId; }
	}

	public ProgressBar Progress
	{
		get { return _progress; }
	}

	// dispose
	public void RemoveDelegates()
	{
		if( _stc != null && _progress != null )
		{
			_stc.OnZoomValueChanged -= _progress.CorrectZoom;
		}
	}
}
