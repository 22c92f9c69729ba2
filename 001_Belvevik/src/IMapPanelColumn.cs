/*
 * Contract for a map panel column that requests its data, lets callbacks register for its arrival,
 * returns it, and holds its map panel.
 */
using UnityEngine;

public interface IMapPanelColumn
{
	GameObject GetGameObject();
	void RequestData();
	void RegisterForDataReceived(UIEventListener.VoidDelegate callback);
	void UnregisterForDataReceived(UIEventListener.VoidDelegate callback);
	object GetData();

	MapBackgroundPanel MapPanel
	{
		get;
		set;
	}
}
