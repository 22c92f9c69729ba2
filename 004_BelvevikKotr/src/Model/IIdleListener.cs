/*
 * Defines a callback with no arguments and no return value, used as an idle listener.
 */
#region


#endregion

namespace Belvevik.Kotr.Model {
    public delegate void IdleListener();
}
