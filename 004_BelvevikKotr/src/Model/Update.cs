/*
 * Defines a change that can be applied and later reverted.
 */
#region


#endregion

namespace Belvevik.Kotr.Model {
    public interface Update {
        void Apply();
        void Revert();
    }
}
