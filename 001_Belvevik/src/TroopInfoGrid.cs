/*
 * Fills a scrollable list of troop entries from the player's troop info and reports disband taps
 * as unit ids. SetTroopData reuses existing entries by index. When the index reaches the list
 * length it instantiates a new entry and wires that entry's click to DisbandButtonClicked.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;

/// <summary>
///     This is responsible for the list of troop elements and their disband buttons
/// </summary>
public class TroopInfoGrid : MonoBehaviour
{

    #region variables
    [SerializeField]
    private UIPanel _containerPanel;
    [SerializeField]
    private UIPanel _scrollingPanel;
    [SerializeField]
    private Transform _buttonHolder;



    private OnDisbandButtonClicked _onDisbandButtonClicked;

    [SerializeField]
    private List<TroopInfoGridElement> _troopList = new List<TroopInfoGridElement>();
    #endregion

    #region Methods
    public delegate void OnDisbandButtonClicked(int troopID);
    
	private void DisbandButtonClicked(GameObject go)
	{
        if (_onDisbandButtonClicked != null)
        {
            // The entry forwards its own GameObject, so this lookup returns the entry whose UnitId
            // is reported.
            var tigh = go.GetComponent<TroopInfoGridElement>();
            _onDisbandButtonClicked(tigh.UnitId);
        }
	}

    public void SubscribeDisbandButtonClicked(OnDisbandButtonClicked callback)
    {
        // Removing the callback first keeps it from being registered twice when it is subscribed
        // again.
        this._onDisbandButtonClicked -= callback;
        this._onDisbandButtonClicked += callback;
    }

    public void SetTroopData(List<UnitInfo> troops, Dictionary<int,int> assignedTroops)
    {
		bool needsReposition = false;
		// The grid is repositioned only on the first fill; later calls reuse the placed entries.
		// Entries beyond troops.Count are not updated or hidden.
		if(this._troopList.Count == 0)
		{
			needsReposition = true;
		}

        for (int i = 0; i < troops.Count; i++)
        {
            TroopInfoGridElement tigh = null;

            if (i == this._troopList.Count)
            {
                tigh = Utilities.InstantiatePrefab("TroopInfoGridElement", _buttonHolder.gameObject, true).GetComponent<TroopInfoGridElement>();
                this._troopList.Add(tigh);

                tigh.onClick -= DisbandButtonClicked;
                tigh.onClick += DisbandButtonClicked;
            }
            else
            {
                tigh = this._troopList[i];
            }

            UnitInfo playerTroop = troops[i];
            // Units with no entry in assignedTroops show 0 assigned.
            int assigned = 0;
            if (assignedTroops.ContainsKey(playerTroop.Id))
            {
                assigned = assignedTroops[playerTroop.Id];
            }
            
            tigh.SetData(playerTroop, assigned);
        }
		if(needsReposition)
		{
			this._buttonHolder.GetComponent<UIGrid>().repositionNow = true;
		}

    }
    #endregion
}
