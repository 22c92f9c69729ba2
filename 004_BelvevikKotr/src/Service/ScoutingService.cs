/*
 * Sends scouting requests and keeps a local list of scout reports, sorted newest first. Send and
 * load requests go out as events on the service's own EventBus, which maps them to network
 * commands. Replies come back through handlers registered on the context. A single new report is
 * added to the list, while a full load replaces the list. Update must run before replies arrive,
 * because reports are built with the kingdom info service fetched there. Update also loads the
 * cost and detection settings.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Events.Battle;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Service
{
    public class ScoutingService : BaseService, IModelService, IScoutingService
    {
        private IInfoService<KingdomInfo> _kiSevice;

		/// <summary>
		/// Invoked with each newly received report; RegisterScoutReportListener ensures a callback
		/// is registered at most once.
		/// </summary>
		private OnScoutReportReceived newReportCallback;
		private OnScoutReportsUpdated allReportsCallback;
		private List<ScoutReportData> Reports { get; set; }
		public int BaseScoutCost { get; set; }
		public float DetectionChance { get; set; }

        public ScoutingService(KotrContext context) : base(context)
        {
            EventBus = new EventBus();
            string gameServerAddress = context.GameServerAddress;
            RequestMaker rMaker = context.RequestMaker;

            // Commands go on this service's bus, while reply handlers below are mapped on the
            // context, so the same GET_SCOUT_REPORTS name is used on two different buses.
            EventBus.MapCommand(EventTypes.SEND_SCOUT.ToString(),
                                    new SendScoutCommand(new BaseNetCommand.BaseNetContext(rMaker, gameServerAddress, context.ClientVersion)));

            EventBus.MapCommand(EventTypes.GET_SCOUT_REPORTS.ToString(),
                                    new GetScoutReportsCommand(new BaseNetCommand.BaseNetContext(rMaker, gameServerAddress, context.ClientVersion)));
            
			context.MapHandler(EventTypes.SEND_SCOUT_RESPONSE.ToString(), ScoutResponseHandler);
            context.MapHandler(EventTypes.GET_SCOUT_REPORTS.ToString(), GetScoutReportsResponseHandler);

            Reports = new List<ScoutReportData>();
        }


        public EventBus EventBus { get; set; }

        public override void Update(KotrModel model)
		{
            _kiSevice = (IInfoService<KingdomInfo>)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.KINGDOM_INFO_SERVICE);
            BaseScoutCost = model.StaticModel.ScoutConfig.BaseScoutCost;
			DetectionChance = model.StaticModel.ScoutConfig.DetectionChance;
        }

        // We made a scout
        public void SendScout(string targetUserId)
        {
            EventBus.Dispatch(new SendScoutEvent(targetUserId));
        }

        // Gets number of troops or calculated results needed for scout
        public int GetScoutCost(KingdomInfo target)
        {
            // Scales linearly with the target's level, e.g. level 3 with BaseScoutCost 50 costs
            // 150.
            return target.Level * BaseScoutCost;
        }

        public float GetScoutDetectionChance()
        {
            // Returns the reciprocal of the configured value, e.g. 4 gives 0.25. A zero value
            // gives float infinity rather than an exception.
            return (1.0f / DetectionChance);
        }

        public List<ScoutReportData> GetScoutReports()
        {
            // Hands out the live list, so callers see later additions, clears and re-sorts.
            return Reports;
        }
        
        public void LoadScoutReports()
        {
            EventBus.Dispatch(new GetScoutReportsEvent());
        }

        /// <summary>
        /// Register a callback that gets called when new scout report received
        /// </summary>
        /// <param name="callback"></param>
		public void RegisterScoutReportListener(OnScoutReportReceived callback)
		{
			// Removing first makes registration idempotent: registering the same callback twice
			// still calls it once.
			this.newReportCallback -= callback;
			this.newReportCallback += callback;
		}

        /// <summary>
        /// Unregister the event callback
        /// </summary>
        /// <param name="callback"></param>
		public void UnRegisterScoutReportListener(OnScoutReportReceived callback)
		{
			this.newReportCallback -= callback;
		}

        private void ScoutResponseHandler(Event evt)
		{
			SendScoutResponseEvent response = (SendScoutResponseEvent) evt;
			// Wraps the raw report with the kingdom info service captured in Update; before Update
			// that service is null.
			ScoutReportData scoutReport = new ScoutReportData(_kiSevice, response.Report);
			Reports.Add(scoutReport);
			// The whole list is re-sorted after each append to keep newest-first order.
			Reports.Sort(new ScoutReportComparer());

            if (newReportCallback != null)
            {
                newReportCallback(scoutReport);
            }
        }

        private void GetScoutReportsResponseHandler(Event evt)
        {
            GetScoutReportsResponse response = (GetScoutReportsResponse)evt;
            // A full load discards every locally held report, including ones added by
            // ScoutResponseHandler.
            Reports.Clear();

            foreach (ScoutReport report in response.Reports)
            {
                Reports.Add(new ScoutReportData(_kiSevice, report));
            }

            Reports.Sort(new ScoutReportComparer());

            if (allReportsCallback != null)
            {
                allReportsCallback(Reports);
            }
        }
    }

    public class ScoutReportComparer : IComparer<ScoutReportData>
    {
        public int Compare(ScoutReportData lhs, ScoutReportData rhs)
        {
            // Negating the comparison sorts by ScoutTime descending, so the most recent report
            // comes first.
            return (lhs.ScoutTime.CompareTo(rhs.ScoutTime)) * -1;
        }
    }
}
