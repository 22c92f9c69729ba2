using UnityEngine;
using Belvevik.Kotr.Api;

/// <summary>
/// Shows a troop slot on its grid button, locked at the level the slot names.
/// </summary>
[RequireComponent(typeof(TroopGridButton))]
public class TroopStateView : MonoBehaviour
{
	public void SetTroopData(IUnitSlot slot, bool interactable)
	{
		GetComponent<TroopGridButton>().SetTroopData(slot, slot.UnlockedAtCommanderLevel, interactable);
	}
}
