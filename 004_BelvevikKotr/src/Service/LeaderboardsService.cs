/*
 * Sends leaderboard, user-ranking and tournament requests to the platform services server and
 * forwards each response to subscribed delegates. OverrideUrl builds a private EventBus whose
 * commands target one address. It maps the five response handlers both on that bus and on the
 * shared KotrContext, and the constructor calls it with the context's platform services address.
 * Each public Get method reads the current user account from AccountsService, which Update
 * resolves from the service registry, and dispatches a request event on the private bus. The
 * response handlers cast the event to its concrete type and pass the result and an error flag to
 * the matching delegate, if any is subscribed.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Controller;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Platform;

namespace Belvevik.Kotr.Service
{
    public class LeaderboardsService : BaseService, ILeaderboardsService
    {
        /// <summary>
        /// Replaced on every OverrideUrl call, so requests dispatched afterwards go through the
        /// commands built for the latest address.
        /// </summary>
        private EventBus _eventBus;
        
        /// <summary>
        /// Multicast delegates assembled by the Add and Remove methods below; each is null while
        /// nothing is subscribed.
        /// </summary>
        private UserRankingsResponseHandler _userRankingEvent;
        private LeaderboardsResponseHandler _leaderboardsEvent;
        private TournamentResultsResponseHandler _tournamentResultsEvent;
        private TournamentsResponseHandler _tournamentsEvent;
        private TournamentUserRankingsResponseHandler _tournamentUserRankingsEvent;
        /// <summary>
        /// The four leaderboard types sent, in this order, with every user ranking request.
        /// </summary>
        private List<LeaderboardType> _leaderboardList;
        /// <summary>
        /// Null until Update runs. Every request method calls GetUserAccount on it, so Update must
        /// run before any request is made.
        /// </summary>
        private AccountsService AccountsService {get;set;}

        /// <summary>
        /// ClearHandlers runs before OverrideUrl, so a new instance starts with no subscribers.
        /// </summary>
        public LeaderboardsService(KotrContext context) : base(context)
        {
            ClearHandlers();
            OverrideUrl(context.PlatformServicesServerAddress);
            _leaderboardList = new List<LeaderboardType>(4);

            _leaderboardList.Add(LeaderboardType.BATTLE_RATING);
            _leaderboardList.Add(LeaderboardType.MILITARY);
            _leaderboardList.Add(LeaderboardType.ECONOMY);
            _leaderboardList.Add(LeaderboardType.KILLS);
        }

        public void OverrideUrl(string url) {

            _eventBus = new EventBus();

            // Each handler is unmapped from the shared context before it is mapped again.
            // OverrideUrl runs from the constructor and may run again later with another address.
            KotrContext.Instance.UnmapHandler(EventTypes.USER_RANKING_RESPONSE, OnUserRankingResponse);
            KotrContext.Instance.UnmapHandler(EventTypes.LEADERBOARD_RESPONSE, OnLeaderboardsResponse);
            KotrContext.Instance.UnmapHandler(EventTypes.GET_TOURNAMENTS_RESPONSE, OnTournamentsResponse);
            KotrContext.Instance.UnmapHandler(EventTypes.GET_TOURNAMENT_RESULTS_RESPONSE, OnTournamentsResultsResponse);
            KotrContext.Instance.UnmapHandler(EventTypes.GET_TOURNAMENT_USER_RANKINGS_RESPONSE, OnTournamentUserRankingsResponse);

            KotrContext.Instance.MapHandler(EventTypes.USER_RANKING_RESPONSE, OnUserRankingResponse);
            KotrContext.Instance.MapHandler(EventTypes.LEADERBOARD_RESPONSE, OnLeaderboardsResponse);
            KotrContext.Instance.MapHandler(EventTypes.GET_TOURNAMENTS_RESPONSE, OnTournamentsResponse);
            KotrContext.Instance.MapHandler(EventTypes.GET_TOURNAMENT_RESULTS_RESPONSE, OnTournamentsResultsResponse);
            KotrContext.Instance.MapHandler(EventTypes.GET_TOURNAMENT_USER_RANKINGS_RESPONSE, OnTournamentUserRankingsResponse);

            // The same handlers are mapped on the private bus too, so a response reaches them
            // whether it is dispatched there or on the context.
            _eventBus.MapHandler(EventTypes.USER_RANKING_RESPONSE, OnUserRankingResponse);
            _eventBus.MapHandler(EventTypes.LEADERBOARD_RESPONSE, OnLeaderboardsResponse);
            _eventBus.MapHandler(EventTypes.GET_TOURNAMENTS_RESPONSE, OnTournamentsResponse);
            _eventBus.MapHandler(EventTypes.GET_TOURNAMENT_RESULTS_RESPONSE, OnTournamentsResultsResponse);
            _eventBus.MapHandler(EventTypes.GET_TOURNAMENT_USER_RANKINGS_RESPONSE, OnTournamentUserRankingsResponse);

            // Each command gets its own BaseNetContext that holds the request maker, the target
            // URL and the client version.
            _eventBus.MapCommand(EventTypes.USER_RANKING_REQUEST, 
                new UserRankingCommand(new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion)));
            _eventBus.MapCommand(EventTypes.LEADERBOARD_REQUEST,
                new LeaderboardCommand(new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion)));
            _eventBus.MapCommand(EventTypes.GET_TOURNAMENTS_REQUEST,
                new GetTournamentsCommand(new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion)));
            _eventBus.MapCommand(EventTypes.GET_TOURNAMENT_RESULTS_REQUEST,
                new GetTournamentResultsCommand(new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion)));
            _eventBus.MapCommand(EventTypes.GET_TOURNAMENT_USER_RANKINGS_REQUEST,
                new GetTournamentUserRankingsCommand(new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion)));
        }

        /// <summary>
        /// Resolves AccountsService from the context's service registry; the direct cast throws if
        /// the service registered for ACCOUNTS_SERVICE has another type.
        /// </summary>
        public override void Update(KotrModel model)
        {
            AccountsService = (AccountsService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
        }

        /// <summary>
        /// Ranks the current player across the realm, with no level limit.
        /// </summary>
        public void GetUserRankings()
        {
            GetUserRankings(false, LeaderboardFilterType.REALM);
        }

        /// <summary>
        /// Identifies the current player by instance account ID and instance ID, and asks for
        /// rankings in all four types of _leaderboardList.
        /// </summary>
        public void GetUserRankings(bool limitToPlayerLevel, LeaderboardFilterType filterType)
        {

            UserAccount account = AccountsService.GetUserAccount();
            _eventBus.Dispatch(new UserRankingRequest(account.InstanceAccountId,
                                                      LeaderboardRequestType.PLAYER,
                                                      account.InstanceId,
                                                      _leaderboardList,
                                                      limitToPlayerLevel, filterType));

        }

        /// <summary>
        /// For example, ["a", "b", "c"] gives "a,b,c", and an empty list gives an empty string.
        /// </summary>
        private String CommaSeparatedList(List<string> users)
        {
            return string.Join(",", users.ToArray());
        }

        /// <summary>
        /// Sends the given user IDs as one comma-joined string in place of the current player's ID,
        /// with the ALLIANCE filter and no level limit. The request type stays PLAYER, and the
        /// current account supplies only the instance ID.
        /// </summary>
        public void GetAllianceRankings(List<string> users)
        {
            UserAccount account = AccountsService.GetUserAccount();
            _eventBus.Dispatch(new UserRankingRequest(CommaSeparatedList(users),
                                                      LeaderboardRequestType.PLAYER,
                                                      account.InstanceId,
                                                      _leaderboardList,
                                                      false, LeaderboardFilterType.ALLIANCE));
        }

        /// <summary>
        /// Forwards to the full overload with String.Empty as the realm ID.
        /// </summary>
        public void GetLeaderboard(List<LeaderboardType> typeList, LeaderboardRequestType requestType, LeaderboardFilterType filterType, bool limitToPlayerLevel, int start, int count)
        {
            GetLeaderboard(typeList, requestType, String.Empty, filterType, limitToPlayerLevel, start, count);
        }


        /// <summary>
        /// LeaderboardsRequest takes its arguments in a different order from this method: start and
        /// count come before limitToPlayerLevel, and realmId comes last. Keep the positions aligned
        /// when changing either side.
        /// </summary>
        public void GetLeaderboard(List<LeaderboardType> typeList, LeaderboardRequestType requestType, String realmId, LeaderboardFilterType filterType, bool limitToPlayerLevel, int start, int count)
        {
            UserAccount account = AccountsService.GetUserAccount();
            _eventBus.Dispatch(new LeaderboardsRequest(typeList, requestType, account.InstanceAccountId, account.InstanceId, filterType, start, count, limitToPlayerLevel, realmId));
        }

        /// <summary>
        /// Asks for current tournaments only, leaving out past ones.
        /// </summary>
        public void GetTournaments()
        {
            GetTournaments(false);
        }
        
        public void GetTournaments(bool includePast)
        {
            UserAccount account = AccountsService.GetUserAccount();
            _eventBus.Dispatch(new GetTournamentsEvent(includePast, account.InstanceId, account.InstanceAccountId));
        }

        /// <summary>
        /// The tournament ID, round, start and count are passed through unchanged, along with the
        /// current account's instance ID and instance account ID.
        /// </summary>
        public void GetTournamentResults(string id, int round, int start, int count)
        {
            UserAccount account = AccountsService.GetUserAccount();
            _eventBus.Dispatch(new GetTournamentResultsEvent(id, account.InstanceId, account.InstanceAccountId, round, start, count));
        }

        /// <summary>
        /// The event takes tournamentId before the users list, which is the reverse of this
        /// method's parameter order.
        /// </summary>
        public void GetTournamentUserRankings(List<string> users, string tournamentId, int round)
        {
            UserAccount account = AccountsService.GetUserAccount();
            _eventBus.Dispatch(new GetTournamentUserRankingsEvent(tournamentId, users, account.InstanceId, account.InstanceAccountId, round));
        }

        /// <summary>
        /// Wraps the current player's instance account ID in a one-item list;
        /// GetTournamentUserRankings then fetches the account a second time.
        /// </summary>
        public void GetOurTournamentUserRanking(string tournamentId, int round)
        {
            UserAccount account = AccountsService.GetUserAccount();
            List<string> ourUser = new List<string>(1);
            ourUser.Add(account.InstanceAccountId);
            this.GetTournamentUserRankings(ourUser, tournamentId, round);
        }

        /// <summary>
        /// Removing before adding keeps a delegate subscribed at most once, so calling Add twice
        /// with the same callback still invokes it once per response. The other Add methods follow
        /// the same pattern.
        /// </summary>
        public void AddUserRankingsReponseHandler(UserRankingsResponseHandler callback)
        {
            RemoveUserRankingsReponseHandler(callback);
            _userRankingEvent += callback;
        }

        public void RemoveUserRankingsReponseHandler(UserRankingsResponseHandler callback)
        {
            _userRankingEvent -= callback;
        }

        public void AddLeaderboardsReponseHandler(LeaderboardsResponseHandler callback){
            RemoveLeaderboardsReponseHandler(callback);
            _leaderboardsEvent += callback;
        }

        public void RemoveLeaderboardsReponseHandler(LeaderboardsResponseHandler callback){
            _leaderboardsEvent -= callback;
        }

        public void AddTournamentResultsResponseHandler(TournamentResultsResponseHandler callback)
        {
            RemoveTournamentResultsResponseHandler(callback);
            _tournamentResultsEvent += callback;
        }

        public void RemoveTournamentResultsResponseHandler(TournamentResultsResponseHandler callback)
        {
            _tournamentResultsEvent -= callback;
        }

        public void AddTournamentResponseHandler(TournamentsResponseHandler callback)
        {
            RemoveTournamentResponseHandler(callback);
            _tournamentsEvent += callback;
        }

        public void RemoveTournamentResponseHandler(TournamentsResponseHandler callback)
        {
            _tournamentsEvent -= callback;
        }
        
        public void AddTournamentUserRankingsResponseHandler(TournamentUserRankingsResponseHandler callback)
        {
            RemoveTournamentUserRankingsResponseHandler(callback);
            _tournamentUserRankingsEvent += callback;
        }

        public void RemoveTournamentUserRankingsResponseHandler(TournamentUserRankingsResponseHandler callback)
        {
            _tournamentUserRankingsEvent -= callback;
        }
        
        /// <summary>
        /// Drops the subscribers of all five delegates. The bus mappings stay in place, so later
        /// responses are received but not forwarded.
        /// </summary>
        public void ClearHandlers()
        {
            _userRankingEvent = null;
            _leaderboardsEvent = null;
            _tournamentsEvent = null;
            _tournamentResultsEvent = null;
            _tournamentUserRankingsEvent = null;
        }

        /// <summary>
        /// The direct cast throws InvalidCastException for any other event type. On error the
        /// delegate receives null and true; otherwise it receives the ranking and false.
        /// </summary>
        private void OnUserRankingResponse(Event evt)
        {
            UserRankingResponse resp = (UserRankingResponse)evt;
            if (_userRankingEvent != null)
            {
                if (resp.Error)
                {
                    _userRankingEvent.Invoke(null, true);
                    return;
                }
                
                _userRankingEvent.Invoke(resp.UserRanking, false);
            }
        }

        /// <summary>
        /// Wraps the leaderboard in a LeaderboardData tagged with its request type. Only PLAYER and
        /// ALLIANCE responses are forwarded, so a response with any other request type reaches no
        /// subscriber. On error, subscribers get null and true.
        /// </summary>
        private void OnLeaderboardsResponse(Event evt)
        {
            LeaderboardsResponse resp = (LeaderboardsResponse)evt;

            if (_leaderboardsEvent != null)
            {
                if (resp.Error)
                {
                    _leaderboardsEvent.Invoke(null, true);
                    return;
                }

                if (resp.RequestType == LeaderboardRequestType.PLAYER)
                {
                    LeaderboardData leaderboardData = new LeaderboardData();
                    leaderboardData.requestType = LeaderboardRequestType.PLAYER;
                    leaderboardData.Leaderboard = resp.Leaderboard;
                    
                    if (_leaderboardsEvent != null)
                    {
                        _leaderboardsEvent.Invoke(leaderboardData, false);
                    }
                }
                else if (resp.RequestType == LeaderboardRequestType.ALLIANCE) {
                    LeaderboardData leaderboardData = new LeaderboardData();
                    leaderboardData.requestType = LeaderboardRequestType.ALLIANCE;
                    leaderboardData.Leaderboard = resp.Leaderboard;
                    
                    if (_leaderboardsEvent != null)
                    {
                        _leaderboardsEvent.Invoke(leaderboardData, false);
                    }
                }

            }
        }
        
        
        /// <summary>
        /// Passes the tournaments and the error flag straight through, so subscribers receive
        /// whatever Tournaments holds even when Error is set.
        /// </summary>
        private void OnTournamentsResponse(Event evt)
        {
            GetTournamentsResponseEvent resp = (GetTournamentsResponseEvent)evt;
            if (_tournamentsEvent != null)
            {
                _tournamentsEvent.Invoke(resp.Tournaments, resp.Error);
            }
        }

        /// <summary>
        /// Unlike the leaderboard path, an error still delivers a LeaderboardData object, with its
        /// tournament field set from the response and the error flag passed alongside.
        /// </summary>
        private void OnTournamentsResultsResponse(Event evt)
        {
            GetTournamentResultsResponseEvent resp = (GetTournamentResultsResponseEvent)evt;
            if (_tournamentResultsEvent != null)
            {
                LeaderboardData tournamentData = new LeaderboardData();
                tournamentData.tournament = resp.Tournament;
                _tournamentResultsEvent.Invoke(tournamentData, resp.Error);
            }
        }
        
        /// <summary>
        /// Forwards the rankings and the error flag unchanged.
        /// </summary>
        private void OnTournamentUserRankingsResponse(Event evt)
        {
            GetTournamentUserRankingsResponseEvent resp = (GetTournamentUserRankingsResponseEvent)evt;
            if (_tournamentUserRankingsEvent != null)
            {
                _tournamentUserRankingsEvent.Invoke(resp.Rankings, resp.Error);
            }
        }
        
    }
}
