/*
 * Contract for an executable action tied to a state id, with an on flag.
 */
namespace Belvevik.StateManager.API
{
    public interface IUIAction
    {
        int GetStateId();
        void Execute();
        bool On { get; }
    }
}
