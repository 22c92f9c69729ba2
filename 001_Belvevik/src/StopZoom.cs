/*
 * Disables zooming on the BackgroundTouch object's PanZoom while hovered, and re-enables it when
 * the hover ends.
 */
using UnityEngine;

public class StopZoom : MonoBehaviour
{
	PanZoom _sceneZoomer;
	
	void Start ()
	{
		GameObject g = GameObject.FindGameObjectWithTag("BackgroundTouch");
		if (g != null)
			_sceneZoomer = g.GetComponent<PanZoom>();
	}
	
	void OnHover(bool isOver)
	{
		if (_sceneZoomer != null)
			_sceneZoomer.AllowZooming = ! isOver;
	}
}
