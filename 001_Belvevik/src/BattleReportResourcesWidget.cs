/*
 * Passes five resource data records to five serialized target widgets, one per resource, in a
 * single call.
 */
using UnityEngine;

public class BattleReportResourcesWidget : MonoBehaviour
{    
    #region Fields

    [SerializeField]
    private UIGrid _holder;

    [SerializeField]
    private BattleReportResourceTarget _silverTarget;

    [SerializeField]
    private BattleReportResourceTarget _timberTarget;

    [SerializeField]
    private BattleReportResourceTarget _stoneTarget;

    [SerializeField]
    private BattleReportResourceTarget _oreTarget;

    [SerializeField]
    private BattleReportResourceTarget _foodTarget;

    #endregion

    #region Public Methods and Functions 

    /// <summary>
    /// Arguments are matched by position, so callers must pass them in the order silver, timber,
    /// stone, ore, food. Each value goes straight to that target's SetData.
    /// </summary>
    public void SetupResources(
        BattleReportResourceData silverData,
        BattleReportResourceData timberData,
        BattleReportResourceData stoneData,
        BattleReportResourceData oreData,
        BattleReportResourceData foodData)
    {
        _silverTarget.SetData(silverData);
        _timberTarget.SetData(timberData);
        _stoneTarget.SetData(stoneData);
        _oreTarget.SetData(oreData);
        _foodTarget.SetData(foodData);
    }

    #endregion
}
