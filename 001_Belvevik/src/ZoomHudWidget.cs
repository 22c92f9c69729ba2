/*
 * Three radio buttons set the camera's PanZoom to fixed points of its zoom range: minus to 0.01,
 * plus to 1, and the middle button to 0.205 on the world map scene or 0.5 elsewhere. Zoom changes
 * outside a button's guard window uncheck all three buttons. The PanZoom comes from the state
 * manager's scene components, and its listener is hooked again 0.1 seconds after each enable.
 */
using Belvevik.Shared.UI;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Api;
using Belvevik.StateManager.API;
using UnityEngine;

public class ZoomHudWidget : MonoBehaviour
{
	[SerializeField]
	private RadioButton _minusButton;

	[SerializeField]
	private RadioButton _zoomButton;

	[SerializeField]
	private RadioButton _plusButton;

	private IUIStateManager _stateManager;
	private PanZoom _panZoom;
	/// <summary>
	/// True for 0.1 seconds after a button sets the zoom, so zoom-changed events in that window
	/// leave the pressed button checked.
	/// </summary>
	private bool _zoomChanging;

	void Awake() {
		_stateManager = ClientSingleton.Instance.UIStateManager;

		_minusButton.gameObject.GetComponent<UIEventListener> ().onClick -= OnMinusClick;
		_minusButton.gameObject.GetComponent<UIEventListener> ().onClick += OnMinusClick;

		_zoomButton.gameObject.GetComponent<UIEventListener> ().onClick -= OnZoomClick;
		_zoomButton.gameObject.GetComponent<UIEventListener> ().onClick += OnZoomClick;

		_plusButton.gameObject.GetComponent<UIEventListener> ().onClick -= OnPlusClick;
		_plusButton.gameObject.GetComponent<UIEventListener> ().onClick += OnPlusClick;
	}

	void Start() {
		_panZoom = ( PanZoom )_stateManager.SceneComponents[ "CameraController" ];
		_panZoom.OnZoomValueChanged -= OnZoomChanged;
		_panZoom.OnZoomValueChanged += OnZoomChanged;

		// The default zoom is applied 0.1 seconds after Start through the middle button's handler.
		Invoke("SetStartZoom", 0.1f);
	}

	void OnEnable() {
		Invoke("FixZoomButtons", 0.1f);
	}

	
	private void FixZoomButtons() {
		_panZoom = ( PanZoom )_stateManager.SceneComponents[ "CameraController" ];
		_panZoom.OnZoomValueChanged -= OnZoomChanged;
		_panZoom.OnZoomValueChanged += OnZoomChanged;
	}
	
	void OnDestroy() {
		// clean up
		if(_panZoom != null) { _panZoom.OnZoomValueChanged -= OnZoomChanged; }
	}

	/// <summary>
	/// Any zoom change outside the guard window unchecks whichever button is checked.
	/// </summary>
	private void OnZoomChanged( float value ){
		if(_zoomChanging) { return; }
		if(_minusButton.isChecked) {
			_minusButton.isChecked = false;
		}
		if(_zoomButton.isChecked) {
			_zoomButton.isChecked = false;
		}
		if(_plusButton.isChecked) {
			_plusButton.isChecked = false;
		}
	}

	private void SetStartZoom() {
		OnZoomClick(_zoomButton.gameObject);
	}

	void OnMinusClick(GameObject go) {
		_zoomChanging = true;
		_panZoom.SetZoomAsPercentOfMinMax(0.01f, Vector2.zero);
		Invoke("CancelZoomChangedFlag", 0.1f);
	}

	void OnPlusClick(GameObject go) {
		_zoomChanging = true;
		_panZoom.SetZoomAsPercentOfMinMax(1f, Vector2.zero);
		Invoke("CancelZoomChangedFlag", 0.1f);
	}
	
	void OnZoomClick(GameObject go) {
		_zoomChanging = true;
		if( ClientSingleton.Instance.TransitionManager.GetCurrentSceneName() == "worldmap")	{
		_panZoom.SetZoomAsPercentOfMinMax(0.205f, Vector2.zero);
	} else {
		_panZoom.SetZoomAsPercentOfMinMax(0.5f, Vector2.zero);
	}
	      Invoke("CancelZoomChangedFlag", 0.1f);
	}

	void CancelZoomChangedFlag() {
		_zoomChanging = false;
	}
}
