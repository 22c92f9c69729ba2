/*
 * Forwards clicks from this object's UIEventListener to the screen manager's fullscreen toggle.
 */
using Belvevik.Kotr.Services;
using UnityEngine;

public class ToggleFullscreen : MonoBehaviour
{	
	private UIEventListener _listener;
	
	// Use this for initialization
	private void Start ()
	{
		_listener = GetComponent<UIEventListener>();
		// Removing before adding keeps the handler from being registered twice.
		_listener.onClick -= ToggleFullscreenWithAspectRatio;
		_listener.onClick += ToggleFullscreenWithAspectRatio;
	}
	
	private void ToggleFullscreenWithAspectRatio (GameObject go)
	{
		ClientSingleton.Instance.ScreenManager.ToggleFullscreenWithAspectRatio();
	}
}
