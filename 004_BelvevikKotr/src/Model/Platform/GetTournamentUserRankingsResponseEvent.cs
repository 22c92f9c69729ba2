/*
 * Response event for tournament user rankings: one constructor carries a TournamentRankings, while
 * the parameterless one passes true to the base ResponseEvent and leaves Rankings null.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;

namespace Belvevik.Kotr.Model.Platform
{
    public class GetTournamentUserRankingsResponseEvent : ResponseEvent
    {
        public GetTournamentUserRankingsResponseEvent() : base(EventTypes.GET_TOURNAMENT_USER_RANKINGS_RESPONSE, true)
        {
        }

        public GetTournamentUserRankingsResponseEvent(TournamentRankings rankings) : base(EventTypes.GET_TOURNAMENT_USER_RANKINGS_RESPONSE)
        {
            this.Rankings = rankings;
        }

        public TournamentRankings Rankings { get; protected set; }
    }
}
