/*
 * Reply carrying the scout reports; it uses the same g_rpts type string as its request.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Model.Scouting;
	using System.Collections.Generic;

	public class GetScoutReportsResponse : ResponseEvent
	{
		public List<ScoutReport> Reports
		{
			get;
			private set;
		}

		public GetScoutReportsResponse(List<ScoutReport> reports) : base("g_rpts")
		{
			this.Reports = reports;
		}
	}
}
