/*
 * Base for leaderboard mediators, handling realm ids and listener lifetime. A realm id is an index
 * into the world map's list of open regions. Awake becomes true when RegisterEvents subscribes to
 * leaderboard responses and false in RemoveEvents; TournamentRankingViewMediator checks it in its
 * callbacks to drop responses that arrive after teardown.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.View.Mediators;
using UnityEngine;

public abstract class RankingViewMediator : BaseMediator
{
    protected bool Awake { get; set; }

    public RankingViewMediator()
    {
        Awake = false;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        RemoveEvents();
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();
        LeaderboardsService.AddLeaderboardsReponseHandler(OnLeaderboardsUpdate);
        Awake = true;
    }

    public virtual void RemoveEvents()
    {
        Awake = false;
        LeaderboardsService.RemoveLeaderboardsReponseHandler(OnLeaderboardsUpdate);
    }

    public int GetOurRealmId()
    {
        return WorldMapService.GetOurRegionId();
    }

    /// <summary>
    /// With no open regions only 0 is valid; otherwise the range is 0 to Count - 1, so 3 regions
    /// allow 0, 1 and 2.
    /// </summary>
    public bool IsValidRelamId(int realmId)
    {
        List<MapPoint> openRegions = WorldMapService.GetOpenRegions();
        if (openRegions.Count == 0)
        {
            return realmId == 0;
        }
        return realmId >= 0 && realmId <= openRegions.Count - 1;
    }

    public void GetRelamIdRanges(out int minRealmId, out int maxRealmId)
    {
        List<MapPoint> openRegions = WorldMapService.GetOpenRegions();
        minRealmId = 0;
        // Mathf.Max keeps the maximum at 0 when no regions are open.
        maxRealmId = Mathf.Max(openRegions.Count - 1, 0);
    }

    protected string RealmIdToServerId(int realmId)
    {
        // The second test is needed because realm 0 passes IsValidRelamId on an empty list but has
        // no region to index.
        if (!IsValidRelamId(realmId) || WorldMapService.GetOpenRegions().Count == 0)
        {
            return string.Empty;
        }
        MapPoint mapPoint = WorldMapService.GetOpenRegions()[realmId];
        // A region at (4, 7) gives "4_7".
        return string.Format("{0}_{1}", mapPoint.X, mapPoint.Y);
    }

    public bool CanAttackLevel(int level)
    {
        return BattleService.CanAttack(level);
    }

    public abstract void RefreshData();

    public abstract void RequestLeaderboard(List<LeaderboardType> typeList, int position = 0, int count = 50);

    protected abstract void OnLeaderboardsUpdate(LeaderboardData leaderboard, bool error);
}
