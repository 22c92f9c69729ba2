/*
 * Shifts a UIGrid so that one line of its active children is centred on startCenter, at Start and
 * after each reposition.
 */
using UnityEngine;

[RequireComponent(typeof(UIGrid))]
public class CenterGrid : MonoBehaviour {
	private UIGrid _myGrid;

	public float startCenter;

	void Start () {
		_myGrid = gameObject.GetComponent<UIGrid>();
		_myGrid.onReposition -= Repositioned;
		_myGrid.onReposition += Repositioned;
		Repositioned(_myGrid.gameObject);
	}
	
	void Repositioned(GameObject grid)
	{
		if(	_myGrid.arrangement == UIGrid.Arrangement.Horizontal )
		{
			// With 3 active children, maxPerLine 5 and cellWidth 100, size is 300 and x becomes
			// startCenter - 150.
			float size = (System.Math.Min(_myGrid.ActiveDirectChildrenCount(), _myGrid.maxPerLine)) * _myGrid.cellWidth;
			grid.transform.localPosition = new Vector3(startCenter - size * 0.5f, grid.transform.localPosition.y, grid.transform.localPosition.z);
		}
		else
		{
			float size = (System.Math.Min(_myGrid.ActiveDirectChildrenCount(), _myGrid.maxPerLine)) * _myGrid.cellHeight;
			// Vertical grids use cellHeight but still move only x.
			grid.transform.localPosition = new Vector3(startCenter - size * 0.5f, grid.transform.localPosition.y, grid.transform.localPosition.z);
		}
	}
}
