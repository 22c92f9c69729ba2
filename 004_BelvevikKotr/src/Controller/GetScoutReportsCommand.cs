/*
 * Fetches the available scout reports, sending an empty JSON object as the body. It turns the
 * reply's "reports" array into ScoutReport objects inside a GetScoutReportsResponse, and an error
 * reply produces no event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    /// <summary>
    /// Gets Available scout reports from the server
    /// </summary>
    public class GetScoutReportsCommand: BaseNetCommand
    {
        public GetScoutReportsCommand(BaseNetContext context)
            : base(context)
        {
        }

        public override string GetPath()
        {
            return "get_scout_reports";
        }

        public override string GetRequestBody(Event evt)
        {
            return "{}";
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            List<ScoutReport> scoutReports = new List<ScoutReport>();
            if (hasErrors)
            {
                // An error reply carries no reports, so no event is sent and the cached reports stay.
                return null;
            }
            // Null entries in the array are skipped rather than parsed, so [r1, null, r2] yields
            // two reports. An empty array yields an empty list, which is still sent as a response.
            ArrayList arr = responseData["reports"].list;
            foreach (JsonNode node in arr)
            {
                if (node.type == JsonNode.Type.NULL)
                {
                    continue;
                }
                scoutReports.Add(ScoutReport.FromJson(node));
            }

            GetScoutReportsResponse grEvt = new GetScoutReportsResponse(scoutReports);
            return grEvt;
        }

    }
}
