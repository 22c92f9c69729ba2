/*
 * Wraps a queue holder as a UI action. The constructor used decides the direction: the one that
 * takes a BuildColumnType shows that queue, and the one without it hides the queue.
 */
using Belvevik.StateManager.Client.Actions;
using Belvevik.Kotr.View.Shared.UI.Queues;
using Belvevik.StateManager.Client;

namespace Belvevik.View.Shared.UI
{
    public class PendingQueueUIAction : UIAction
    {
        private QueueHolder _queue;
        /// <summary>
        /// Set only by the showing constructor; the hiding action keeps the enum default and never
        /// reads it.
        /// </summary>
        private BuildColumnType _queueType;

        public PendingQueueUIAction(UnityEngine.Component queue, BuildColumnType queueType)
        {
            // A direct cast: a wrong component type throws, and null is kept and skipped in
            // Execute.
            _queue = (QueueHolder)queue;
            _queueType = queueType;
            On = true;
        }

        public PendingQueueUIAction(UnityEngine.Component queue)
        {
            _queue = (QueueHolder)queue;
            On = false;
        }

        public override int GetStateId()
        {
            // Showing and hiding actions each report one fixed ID chosen by On.
            return On ? 57344 : 65536;
        }

        public override void Execute()
        {
            if (_queue != null)
            {
                if (On)
                    _queue.ShowQueue(_queueType);
                else
                    _queue.HideQueue();
            }
        }
    }
}
