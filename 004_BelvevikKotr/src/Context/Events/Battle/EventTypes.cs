namespace Belvevik.Kotr.Context.Events.Battle
{
    /// <summary>
    /// Event ids of the battle reports and scouting exchanges with the game server.
    /// </summary>
    public class EventTypes
    {
        public static readonly string GET_BATTLE_REPORTS_RESPONSE = "GET_BATTLE_REPORTS_RESPONSE";

        public static readonly string SEND_SCOUT = "SEND_SCOUT";
        public static readonly string SEND_SCOUT_RESPONSE = "SEND_SCOUT_RESPONSE";

        /// <summary>
        /// The request and its reply share this id.
        /// </summary>
        public static readonly string GET_SCOUT_REPORTS = "g_rpts";
    }
}
