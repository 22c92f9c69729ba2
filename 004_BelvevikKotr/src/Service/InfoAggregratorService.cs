/*
 * Combines three asynchronous info lookups into one answer: a shrine's record leads to its owner's
 * kingdom record, which leads to that kingdom's alliance record, and the caller's callback gets
 * every record found, with null for the stages that were not reached. A player lookup runs the
 * same chain from the kingdom stage. The three info services are fetched from the context
 * singleton in the constructor, so they must be available before this service is built, and
 * forceRefresh is passed to every stage.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;

using Info = Belvevik.Kotr.Model.Info;
using Player = Belvevik.Kotr.Model.KingdomInfo;

namespace Belvevik.Kotr.Service {
    public class InfoAggregratorService : BaseService, IInfoAggregatorService, IModelService {
        IInfoService<Player.KingdomInfo> KingdomInfoService;
        IInfoService<Info.AllianceInfo> AllianceInfoService;
        IInfoService<Info.ShrineInfo> ShrineInfoService;
        public InfoAggregratorService(global::Belvevik.RoboPuppy.Context context) : base(context) {
            this.KingdomInfoService = (IInfoService<Player.KingdomInfo>)global::Belvevik.Kotr.Context.KotrContext.Instance.Services.GetService(global::Belvevik.Kotr.Context.KotrContext.ServiceType.KINGDOM_INFO_SERVICE);
            this.AllianceInfoService = (IInfoService<Info.AllianceInfo>)global::Belvevik.Kotr.Context.KotrContext.Instance.Services.GetService(global::Belvevik.Kotr.Context.KotrContext.ServiceType.ALLIANCE_INFO_SERVICE);
            this.ShrineInfoService = (IInfoService<Info.ShrineInfo>)global::Belvevik.Kotr.Context.KotrContext.Instance.Services.GetService(global::Belvevik.Kotr.Context.KotrContext.ServiceType.SHRINE_INFO_SERVICE);
        }
        #region ModelService implementation
        private KotrModel _model {
            set { this._model_ = value; }
        }
        private KotrModel _model_;
        public override void Update(KotrModel model) {
            this._model = model;
        }
        #endregion

        /// <summary>
        /// Each stage starts inside the previous stage's callback, so the requests run one after
        /// another; an empty owner id stops the chain after the shrine stage, and an empty alliance
        /// stops it after the kingdom stage.
        /// </summary>
        public void GetAggregateShrineInfo(string shrineId, ShrineAggregateCallback callback, bool forceRefresh = false) {
            ShrineInfoService.Request(shrineId, (string sid, Info.ShrineInfo sinfo) => {
                if (string.IsNullOrEmpty(sinfo.UserId)) {
                    callback(shrineId, sinfo, null, null);
                    return;
                }
                KingdomInfoService.Request(sinfo.UserId, (string kid, Player.KingdomInfo kinfo) => {
                    if (string.IsNullOrEmpty(kinfo.Alliance)) {
                        callback(shrineId, sinfo, kinfo, null);
                        return;
                    }
                    AllianceInfoService.Request(kinfo.Alliance, (aid, ainfo) => {
                        callback(shrineId, sinfo, kinfo, ainfo);
                    }, forceFresh: forceRefresh);

                }, forceFresh: forceRefresh);
            }, forceFresh: forceRefresh);
        }

        /// <summary>
        /// Same chain without the shrine stage; the caller's userId, not the id the service passes
        /// back, is what reaches the callback.
        /// </summary>
        public void GetAggregatePlayerInfo(string userId, PlayerAggregateCallback callback, bool forceRefresh = false) {
            KingdomInfoService.Request(userId, (string kid, Player.KingdomInfo kinfo) => {
                if (string.IsNullOrEmpty(kinfo.Alliance)) {
                    callback(userId, kinfo, null);
                    return;
                }
                AllianceInfoService.Request(kinfo.Alliance, (aid, ainfo) => {
                    callback(userId, kinfo, ainfo);
                }, forceFresh: forceRefresh);
            }, forceFresh: forceRefresh);
        }
    }
}
