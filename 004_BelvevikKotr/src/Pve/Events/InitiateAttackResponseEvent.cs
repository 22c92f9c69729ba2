/*
 * Reply event for an attack request, carrying only whether errors occurred.
 */
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Pve.Events {
    public class InitiateAttackResponseEvent : ResponseEvent {
        public InitiateAttackResponseEvent(bool hasErrors) : base(EventTypes.INITIATE_ATTACK_RESPONSE.ToString(), hasErrors) {
        }
    }
}
