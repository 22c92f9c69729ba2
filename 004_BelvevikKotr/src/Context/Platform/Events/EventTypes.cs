/*
 * Defines the string identifiers that tag the request and response events; each event class in
 * this namespace passes one of them to its base constructor. Each request constant sits beside the
 * response constant its reply uses. The values are static readonly fields rather than const, so
 * they are read at run time and cannot serve as switch case labels.
 */
namespace Belvevik.Kotr.Context.Platform.Events
{
    public class EventTypes
    {
        /// <summary>
        /// Used by UserRankingRequest and UserRankingResponse.
        /// </summary>
        public static readonly string USER_RANKING_REQUEST = "USER_RANKING_REQUEST";
        public static readonly string USER_RANKING_RESPONSE = "USER_RANKING_RESPONSE";

        /// <summary>
        /// Used by LeaderboardsRequest and LeaderboardsResponse.
        /// </summary>
        public static readonly string LEADERBOARD_REQUEST = "LEADERBOARD_REQUEST";
        public static readonly string LEADERBOARD_RESPONSE = "LEADERBOARD_RESPONSE";

        public static readonly string GET_TOURNAMENTS_REQUEST = "GET_TOURNAMENTS_REQUEST";
        public static readonly string GET_TOURNAMENTS_RESPONSE = "GET_TOURNAMENTS_RESPONSE";

        public static readonly string GET_TOURNAMENT_RESULTS_REQUEST = "GET_TOURNAMENT_RESULTS_REQUEST";
        public static readonly string GET_TOURNAMENT_RESULTS_RESPONSE = "GET_TOURNAMENT_RESULTS_RESPONSE";

        /// <summary>
        /// The request id is used by GetTournamentUserRankingsEvent.
        /// </summary>
        public static readonly string GET_TOURNAMENT_USER_RANKINGS_REQUEST = "GET_TOURNAMENT_USER_RANKINGS_REQUEST";
        public static readonly string GET_TOURNAMENT_USER_RANKINGS_RESPONSE = "GET_TOURNAMENT_USER_RANKINGS_RESPONSE";

        /// <summary>
        /// Used by GetStoreItemsEvent and GetStoreItemsResponseEvent.
        /// </summary>
        public static readonly string GET_STORE_ITEMS_REQUEST = "GET_STORE_ITEMS_REQUEST";
        public static readonly string GET_STORE_ITEMS_RESPONSE = "GET_STORE_ITEMS_RESPONSE";

        /// <summary>
        /// Used by SendPurchaseReceiptEvent and SendPuchaseReceiptResponseEvent.
        /// </summary>
        public static readonly string SEND_PURCHASE_RECEIPT_REQUEST = "SEND_PURCHASE_RECEIPT_REQUEST";
        public static readonly string SEND_PURCHASE_RECEIPT_RESPONSE = "SEND_PURCHASE_RECEIPT_RESPONSE";

        /// <summary>
        /// Used by GetTotalSpendEvent and GetTotalSpendResponseEvent.
        /// </summary>
        public static readonly string GET_TOTAL_SPEND_REQUEST = "GET_TOTAL_SPEND_REQUEST";
        public static readonly string GET_TOTAL_SPEND_RESPONSE = "GET_TOTAL_SPEND_RESPONSE";

        /// <summary>
        /// Used by CreateMobileAccountsEvent and CreateMobileAccountsResponseEvent.
        /// </summary>
        public static readonly string CREATE_MOBILE_ACCOUNTS_REQUEST = "CREATE_MOBILE_ACCOUNTS_REQUEST";
        public static readonly string CREATE_MOBILE_ACCOUNTS_RESPONSE = "CREATE_MOBILE_ACCOUNT_RESPONSE";

        /// <summary>
        /// Despite the MOBILE in their names, these tag CreateMasterSessionExEvent and
        /// CreateMasterSessionExResponseEvent.
        /// </summary>
        public static readonly string CREATE_MOBILE_MASTER_SESSION_REQUEST = "CREATE_MOBILE_MASTER_SESSION_REQUEST";
        public static readonly string CREATE_MOBILE_MASTER_SESSION_RESPONSE = "CREATE_MOBILE_MASTER_SESSION_RESPONSE";

        /// <summary>
        /// Used by TrackSessionEvent and TrackSessionResponseEvent.
        /// </summary>
        public static readonly string TRACK_SESSION_REQUEST = "TRACK_SESSION_REQUEST";
        public static readonly string TRACK_SESSION_RESPONSE = "TRACK_SESSION_RESPONSE";

        public static readonly string CREATE_MASTER_ACCOUNT_REQUEST = "CREATE_MASTER_ACCOUNT_REQUEST";
        public static readonly string CREATE_MASTER_ACCOUNT_RESPONSE = "CREATE_MASTER_ACCOUNT_RESPONSE";

        public static readonly string CREATE_NEW_MASTER_SESSION_REQUEST = "CREATE_NEW_MASTER_SESSION_REQUEST";
        public static readonly string CREATE_NEW_MASTER_SESSION_RESPONSE = "CREATE_NEW_MASTER_SESSION_RESPONSE";

        /// <summary>
        /// Used by GetMasterIDEvent and GetMasterIDResponseEvent.
        /// </summary>
        public static readonly string GET_MASTER_ID_REQUEST = "GET_MASTER_ID_REQUEST";
        public static readonly string GET_MASTER_ID_RESPONSE = "GET_MASTER_ID_RESPONSE";

        public static readonly string GET_MASTER_ACCOUNT_REQUEST = "GET_MASTER_ACCOUNT_REQUEST";
        public static readonly string GET_MASTER_ACCOUNT_RESPONSE = "GET_MASTER_ACCOUNT_RESPONSE";

        /// <summary>
        /// Used by GetInstanceAccountsEvent and its response; the ids are singular although the
        /// class names are plural.
        /// </summary>
        public static readonly string GET_INSTANCE_ACCOUNT_REQUEST = "GET_INSTANCE_ACCOUNT_REQUEST";
        public static readonly string GET_INSTANCE_ACCOUNT_RESPONSE = "GET_INSTANCE_ACCOUNT_RESPONSE";

        public static readonly string CREATE_INSTANCE_ACCOUNT_REQUEST = "CREATE_INSTANCE_ACCOUNT_REQUEST";
        public static readonly string CREATE_INSTANCE_ACCOUNT_RESPONSE = "CREATE_INSTANCE_ACCOUNT_RESPONSE";

        /// <summary>
        /// Used by CreateInstanceSessionEvent and CreateInstanceSessionResponseEvent.
        /// </summary>
        public static readonly string CREATE_INSTANCE_SESSION_REQUEST = "CREATE_INSTANCE_SESSION_REQUEST";
        public static readonly string CREATE_INSTANCE_SESSION_RESPONSE = "CREATE_INSTANCE_SESSION_RESPONSE";

        /// <summary>
        /// These tag AddAuthenticationMethodToMasterAccountEvent and its response; the ids leave
        /// out the word METHOD.
        /// </summary>
        public static readonly string ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_REQUEST = "ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_REQUEST";
        public static readonly string ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_RESPONSE = "ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_RESPONSE";

        /// <summary>
        /// Used by ChangeNameRequest and ChangeNameResponse.
        /// </summary>
        public static readonly string CHANGE_NAME_REQUEST = "CHANGE_NAME_REQUEST";
        public static readonly string CHANGE_NAME_RESPONSE = "CHANGE_NAME_RESPONSE";
    }
}
