/*
 * Response event for tournament results: the Tournament constructor carries the loaded data, while
 * the parameterless one passes an extra true flag to the base and leaves Tournament null.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;

namespace Belvevik.Kotr.Model.Platform
{
    public class GetTournamentResultsResponseEvent : ResponseEvent
    {
        public GetTournamentResultsResponseEvent() : base(EventTypes.GET_TOURNAMENT_RESULTS_RESPONSE, true)
        {
        }

        public GetTournamentResultsResponseEvent(Tournament tournament) : base(EventTypes.GET_TOURNAMENT_RESULTS_RESPONSE)
        {
            this.Tournament = tournament;
        }

        public Tournament Tournament { get; protected set; }
    }
}
