/*
 * Every frame, deactivates its own GameObject once SettlementService reports a level at or above
 * _level.
 */
using Belvevik.Shared.UI;
using UnityEngine;

public class DeactivateForPlayerLevelMoreThanParam : MediatedUi
{
    [SerializeField] private int _level = 3;

    void Update()
    {
        if (SettlementService.GetLevel() >= _level)
        {
            gameObject.SetActive(false);
        }
    }
}
