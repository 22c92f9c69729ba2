/*
 * Lists the states a commander can be in, such as idle, travelling, gathering, healing or injured.
 */
#region

using Belvevik.Kotr.Api;

#endregion

namespace Belvevik.Kotr.Model {
    public enum CommanderState {
        IDLE,
        TRAVELLING,
        ATTACKING,
        GATHERING,
        RETURNING,
        DEFENDING,
        HOLDING,
        HEALING,
        INJURED
    }
}
