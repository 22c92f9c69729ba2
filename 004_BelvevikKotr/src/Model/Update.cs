#region

using Json = fastJSON.JSON;
using Lumberjack;
using Anotar.Lumberjack;

#endregion

namespace Belvevik.Kotr.Model {
    /// <summary>
    /// An implementation of Revert is expected to undo the effect of Apply.
    /// </summary>
    public interface Update {
        void Apply();
        void Revert();
    }
}
