/*
 * Sets the shared model's notification processor on or off, to the value given at construction,
 * and succeeds within the same tick.
 */
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    /// <summary>
    /// Switches the game's notifications on or off while the tutorial runs.
    /// </summary>
    public class SetNotifcationsStateBehaviourTreeNode : IBehaviourTreeNode
    {
        bool _enabled;

        public SetNotifcationsStateBehaviourTreeNode(Belvevik.Kotr.Services.Tutorial.TutorialManager manager, bool enabled)
        {
            _enabled = enabled;
        }

        public BehaviourState Update()
        {
            KotrContext.Instance.Model.NotificationProcessor.Enabled = _enabled;
            return BehaviourState.BTN_SUCCESS;
        }

        /// <summary>
        /// Nothing to reset: the node keeps no progress between ticks, so each Update writes the
        /// flag again.
        /// </summary>
        public void ResetState()
        {
        }
    }
}
