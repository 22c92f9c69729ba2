/*
 * Base for stage actions; each subclass sets On in its constructor and maps it to a flag.
 */
using Belvevik.StateManager.API;

namespace Belvevik.StateManager.Client.Actions
{
    public abstract class UIAction : IUIAction
    {
        public bool On { get; protected set; }
        public abstract int GetStateId();
        public abstract void Execute();
    }
}
