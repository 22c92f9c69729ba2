/*
 * Declares callbacks that deliver player or shrine data, together with kingdom and alliance info,
 * keyed by user id.
 */
#region

using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;

#endregion

namespace Belvevik.Kotr.Api {
    public delegate void PlayerAggregateCallback(string userId, Belvevik.Kotr.Model.KingdomInfo.KingdomInfo kinfo, AllianceInfo ainfo);

    public delegate void ShrineAggregateCallback(string userId, ShrineInfo sinfo, Belvevik.Kotr.Model.KingdomInfo.KingdomInfo kinfo,
                                                 AllianceInfo ainfo);
}
