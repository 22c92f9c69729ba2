/*
 * Shows a target sprite or an "empty" label for each of five districts: timber, ore, stone, food
 * and keep. The choice depends on whether that district's id is in the given list. It also toggles
 * the divider group.
 */
using System.Collections.Generic;
using Belvevik.Shared.Utility;
using UnityEngine;


public class AttackTargetsWidget : MonoBehaviour
{
    [SerializeField] private UISprite   _timberTarget;
    [SerializeField] private UILabel    _timberEmpty;
    [SerializeField] private UISprite   _oreTarget;
    [SerializeField] private UILabel    _oreEmpty;
    [SerializeField] private UISprite   _stoneTarget;
    [SerializeField] private UILabel    _stoneEmpty;
    [SerializeField] private UISprite   _foodTarget;
    [SerializeField] private UILabel    _foodEmpty;
    [SerializeField] private UISprite   _keepTarget;
    [SerializeField] private UILabel    _keepEmpty;
    [SerializeField] private GameObject _divGroup;

    /// <summary>
    /// Ids are matched by exact string against the Utilities district constants, and ids other than
    /// those five are ignored. An empty list shows all five empty labels.
    /// </summary>
    public void SetTargets(List<string> targets, bool showDividers = true)
    {
        _timberTarget.gameObject.SetActive(targets.Contains(Utilities.DISTRICT_TIMBER_PRODUCTION));
        // The empty label takes the inverse of the sprite's active flag just set, so exactly one
        // of the two is shown.
        _timberEmpty.gameObject.SetActive(!_timberTarget.gameObject.activeSelf);

        _oreTarget.gameObject.SetActive(targets.Contains(Utilities.DISTRICT_ORE_PRODUCTION));
        _oreEmpty.gameObject.SetActive(!_oreTarget.gameObject.activeSelf);

        _stoneTarget.gameObject.SetActive(targets.Contains(Utilities.DISTRICT_STONE_PRODUCTION));
        _stoneEmpty.gameObject.SetActive(!_stoneTarget.gameObject.activeSelf);

        _foodTarget.gameObject.SetActive(targets.Contains(Utilities.DISTRICT_FOOD_PRODUCTION));
        _foodEmpty.gameObject.SetActive(!_foodTarget.gameObject.activeSelf);

        _keepTarget.gameObject.SetActive(targets.Contains(Utilities.DISTRICT_KEEP));
        _keepEmpty.gameObject.SetActive(!_keepTarget.gameObject.activeSelf);

        // Dividers stay visible unless the caller passes false.
        _divGroup.SetActive(showDividers);
    }
}
