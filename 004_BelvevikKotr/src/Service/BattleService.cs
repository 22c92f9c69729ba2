/*
 * Keeps a newest-first cache of battle reports and answers queries over the model's pending
 * battles. LoadBattleReports dispatches a request. The response handler, mapped on the context at
 * construction, adds reports not already cached, notifies subscribers for each one, then re-sorts.
 * Kingdom, Battles, SettlementService and PvpConfig are only set by Update, so the attack queries
 * and CanAttack need Update to have run first.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events.Battle;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Service
{
    public class BattleService : BaseService, IBattleService
    {
        public BattleService(RoboPuppy.Context context)
            : base(context)
        {
            Reports = new List<BattleReport>();
            BattleResults = null;
            Context.MapHandler(EventTypes.GET_BATTLE_REPORTS_RESPONSE, HandleBattleReportResponse);
        }

        private List<BattleReport> Reports {
            get;
            set;
        }
        private Kingdom Kingdom {
            get;
            set;
        }
        private PendingBattles Battles {
            get;
            set;
        }
        private BattleResults BattleResults {
            set;
            get;
        }
        private SettlementService SettlementService {
            get;
            set;
        }
        private PvpConfig PvpConfig {
            get;
            set;
        }

        /// <summary>
        /// The callback is removed before being added, so subscribing it twice still produces one
        /// call per new report.
        /// </summary>
        public void SuscribeNewBattleReport(OnNewBattleReportAdded callback)
        {
            UnsuscribeNewBattleReport(callback);
            _onNewBattleReportAdded += callback;
        }

        public void UnsuscribeNewBattleReport(OnNewBattleReportAdded callback)
        {
            _onNewBattleReportAdded -= callback;
        }

        /// <summary>
        /// Takes references from the latest model and looks up the settlement service that
        /// CanAttack uses for the player's level.
        /// </summary>
        public override void Update(KotrModel model)
        {
            this.Kingdom = model.Kingdom;
            this.Battles = model.PendingBattles;
            this.BattleResults = model.BattleResults;
            this.SettlementService = (SettlementService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.SETTLEMENT_SERVICE);
            this.PvpConfig = model.StaticModel.Config.PvpConfig;
        }

        /// <summary>
        /// On error the cache and subscribers are left untouched. Otherwise each result not already
        /// in the list (checked with Contains) is appended and announced at once, in arrival order.
        /// The sort only runs afterwards, so subscribers see reports before the list is reordered.
        /// </summary>
        public void HandleBattleReportResponse(RoboPuppy.Event evt)
        {
            var scEvent = (GetBattleResultsResponseEvent)evt;
            if (scEvent.Error)
            {
                return;
            }

            foreach(var result in scEvent.BattleResults.Results)
            {
                var report = new BattleReport(result);
                if (!Reports.Contains(report))
                {
                    Reports.Add(report);
                    if(_onNewBattleReportAdded != null)
                    {
                        _onNewBattleReportAdded(report);
                    }
                }
            }
            Reports.Sort(new ReportComparer());
        }

        /// <summary>
        /// Linear search by id; returns null when no cached report matches.
        /// </summary>
        public BattleReport GetBattleReport(string id)
        {
            foreach(var report in Reports)
            {
                if(report.Id.Equals(id))
                {
                    return report;
                }
            }

            return null;
        }

        /// <summary>
        /// Results are not returned here; they arrive later through HandleBattleReportResponse.
        /// </summary>
        public void LoadBattleReports(int startIndex, int endIndex)
        {
            Context.Dispatch(new GetBattleResultsEvent(startIndex, endIndex));
        }

        /// <summary>
        /// Returns the live cached list, so callers see later additions and re-sorting.
        /// </summary>
        public List<BattleReport> GetBattleReports() {
            return Reports;
        }


        /// <summary>
        /// Includes every pending battle, including the player's own attacks and those already due.
        /// </summary>
        public List<IBattle> GetAllAttacks()
        {
            List<IBattle> battles = new List<IBattle>();
            foreach (var battle in Battles.Battles)
            {
                battles.Add(new BattleImpl(battle, Kingdom.Location));
            }
            return battles;
        }

        /// <summary>
        /// Skips battles the player launched. With waitForSync false, only battles whose
        /// TimeUntilAttack is above 0 are kept; true also keeps those at 0 or below. For example, a
        /// battle with TimeUntilAttack 0 is returned only when waitForSync is true.
        /// </summary>
        public List<IBattle> GetAllIncomingAttacks(bool waitForSync = false)
        {
            List<IBattle> battles = new List<IBattle>();
            foreach (var battle in Battles.Battles)
            {
                if (battle.AttackerUserId != Kingdom.UserId)    //ignore self attacks
                {
                    if (waitForSync || battle.TimeUntilAttack > 0)
                    {
                        battles.Add(new BattleImpl(battle, Kingdom.Location));
                    }
                }
            }
            return battles;
        }

        public IBattle GetBattleById(string id)
        {
            foreach(var battle in Battles.Battles)
            {
                if(battle.Id == id)
                {
                    return new BattleImpl(battle, Kingdom.Location);
                }
            }

            return null;
        }

        /// <summary>
        /// Keeps incoming attacks that are detected and still travelling, meaning progress is below
        /// 1.
        /// </summary>
        public List<IBattle> GetDetectedIncomingAttacks()
        {
            List<IBattle> battles = new List<IBattle>();
            foreach (var battle in GetAllIncomingAttacks(false))
            {
                if (battle.IsDetected() && battle.IsTravelling())
                {
                    battles.Add(battle);
                }
            }
            return battles;
        }

        /// <summary>
        /// Same filter as the detected list, but keeps only attacks that have not been detected.
        /// </summary>
        public List<IBattle> GetUnDetectedIncomingAttacks()
        {
            List<IBattle> battles = new List<IBattle>();
            foreach (var battle in GetAllIncomingAttacks(false))
            {
                if (!battle.IsDetected() && (battle.IsTravelling()))
                {
                    battles.Add(battle);
                }
            }
            return battles;
        }

        /// <summary>
        /// Two players can fight if both are at or above the level cap, or if their levels differ
        /// by at most LevelBand. With a band of 5 and a cap of 30: levels 12 and 16 differ by 4, so
        /// the attack is allowed; 12 and 19 differ by 7, so it is refused; 30 and 45 are both at or
        /// above the cap, so it is allowed.
        /// </summary>
        public bool CanAttack(int targetLevel) {
            int sourceLevel = SettlementService.GetLevel();

            // Allowing attack if both levels are above or at the level cap
            if (sourceLevel >= PvpConfig.LevelBandCap && targetLevel >= PvpConfig.LevelBandCap) {
                return true;
            }

            return System.Math.Abs(targetLevel - sourceLevel) <= PvpConfig.LevelBand;
        }

        /// <summary>
        /// Combined subscriber delegate; null when nobody is subscribed, which the response handler
        /// checks before invoking it.
        /// </summary>
        private OnNewBattleReportAdded _onNewBattleReportAdded;

        /// <summary>
        /// Negating the comparison sorts by BattleTime in descending order. For example, reports at
        /// times 5, 9 and 7 end up ordered 9, 7, 5.
        /// </summary>
        public class ReportComparer : IComparer<BattleReport>
        {
            public int Compare(BattleReport x, BattleReport y)
            {
                return x.BattleTime.CompareTo(y.BattleTime) * -1;
            }
        }
    }
}
