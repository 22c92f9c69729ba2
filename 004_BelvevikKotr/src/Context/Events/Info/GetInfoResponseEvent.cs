/*
 * Response event that carries string-keyed values of type T, or only an error flag.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Events.Info
{
    public class GetInfoResponseEvent<T> : ResponseEvent
    {
        /// <summary>
        /// Infos stays null here.
        /// </summary>
        public GetInfoResponseEvent(string eventType, bool hasErrors)
            : base(eventType, hasErrors)
        {
        }

        public GetInfoResponseEvent(string eventType, Dictionary<string, T> Infos)
            : base(eventType)
        {
            // Stores the caller's dictionary reference without copying it.
            this.Infos = Infos;
        }

        public Dictionary<string, T> Infos { get; set; }
    }
}
