/*
 * Lists the PvE attack event and its response event.
 */
using Belvevik.Kotr.Pve.Events;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Pve.Events
{
    public enum EventTypes
    {
        INITIATE_ATTACK,
        INITIATE_ATTACK_RESPONSE
    }
}
