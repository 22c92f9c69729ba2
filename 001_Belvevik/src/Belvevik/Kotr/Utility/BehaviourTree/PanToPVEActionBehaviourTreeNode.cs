using Belvevik.Kotr.Services.Tutorial;
using UnityEngine;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    /// <summary>
    /// Pans the world map to halfway between the player's kingdom and the first PVE camp of a level,
    /// so both are in view; succeeds once the pan has arrived.
    /// </summary>
    public class PanToPVEActionBehaviourTreeNode : IBehaviourTreeNode
    {
        TutorialManager _manager;
        int _level;
        bool _hasStarted;

        public PanToPVEActionBehaviourTreeNode(TutorialManager manager, int level)
        {
            _manager = manager;
            _level = level;
        }

        public BehaviourState Update()
        {
            if (!_hasStarted)
            {
                Vector3 position = _manager.GetMidpointToPVECamp(_level);

                if (position == Vector3.zero)
                {
                    return BehaviourState.BTN_RUNNING;
                }

                _hasStarted = true;
                _manager.PanAction(true, (Vector2)position);
                return BehaviourState.BTN_RUNNING;
            }

            return _manager.HasPanCompleted() ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_RUNNING;
        }

        public void ResetState()
        {
            _hasStarted = false;
        }
    }
}
