using System.Collections.Generic;
using Belvevik.Shared.Utility;
using UnityEngine;

/// <summary>
/// Builds a grid of rows of slots from prefabs and keeps the created slots in index order.
/// </summary>
public class SlotHolder : MonoBehaviour, ISlotHolder
{
	public UIGrid _rowHolder;
	public string _slotRowPrefab;
	public string _slotPrefab;

	//All of the instantiated slots
	private List<ISlot> _slotList;
	private string _holderId;

	public List<ISlot> GetSlots()
	{
		return _slotList;
	}

	public string GetHolderId()
	{
		return _holderId;
	}

	public void SetHolderId(string holderId)
	{
		this._holderId = holderId;
	}

	//Create the number row
	//For each row create the number of slots, up to the max number per row
	public List<ISlot> ShowSlots(int numSlots, int maxSlotsPerRow)
	{
		// Rounds up so a partial last row is kept: 7 slots at 3 per row gives 3 rows.
		int numRows = Mathf.CeilToInt(numSlots / (maxSlotsPerRow*1.0f));

		// Using manual method here as some types of gameobjects may not have children slots (like timeEvents).
		// This causes 'foreach' to throw an exception.  There may be a better way to do this..
		Utilities.DestroyChildren(_rowHolder.gameObject);

		// Replaces the earlier list; references to old slots point at objects destroyed just
		// above.
		_slotList = new List<ISlot>(numSlots);
		int cnt = 0;
		for (int i = 0; i < numRows; i++)
		{
			// Full rows except maybe the last: 7 slots at 3 per row give 3, 3, 1.
			int numInRow = Mathf.Min(maxSlotsPerRow, numSlots - i * maxSlotsPerRow);
			GameObject row = Utilities.InstantiatePrefab(_slotRowPrefab);
			// Zero-padded to two digits so names sort in order up to 99 rows: row 3 becomes
			// "03_row".
			row.name = (i < 9 ? "0" + i : "" + i) + "_row";
			row.transform.parent = _rowHolder.transform;
			row.transform.localPosition = Vector3.zero;
			row.transform.localScale = Vector3.one;
			UIGrid grid = row.GetComponent<UIGrid>();

			for (int j = 0; j < numInRow; j++)
			{
				GameObject prefabObj = Utilities.InstantiatePrefab(_slotPrefab);
                ISlot slot = (ISlot)prefabObj.GetComponent(typeof(ISlot));
				// Indices run 0..numSlots-1 across all rows in reading order.
				slot.SetIndex(cnt);
				_slotList.Add(slot);
				prefabObj.name = row.name + "_" + (j < 9 ? "0" + j : "" + j) + "_card";
				prefabObj.transform.parent = row.transform;
				prefabObj.transform.localScale = Vector3.one;
				prefabObj.transform.localPosition = Vector3.zero;
				cnt++;
			}

			grid.Reposition();
		}

		//THIS is required so that all game object components in each slot has a chance to Awake()
		//before we ask the slot to be enabled.
		//We avoids having counters counting the number of components being initialized.
        if (_rowHolder.enabled)
            _rowHolder.Reposition();
		return _slotList;
	}
}
