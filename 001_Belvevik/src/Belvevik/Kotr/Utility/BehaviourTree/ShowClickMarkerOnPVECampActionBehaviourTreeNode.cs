using Belvevik.Kotr.Services.Tutorial;
using UnityEngine;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    /// <summary>
    /// Points the click marker at the first PVE camp of a level on the world map. Runs until the
    /// camp is found.
    /// </summary>
    public class ShowClickMarkerOnPVECampActionBehaviourTreeNode : IBehaviourTreeNode
    {
        TutorialManager _manager;
        int _level;
        TutorialManager.TutorialArrowPosition _arrowPosition;

        public ShowClickMarkerOnPVECampActionBehaviourTreeNode(TutorialManager manager, int level, TutorialManager.TutorialArrowPosition arrowPosition)
        {
            _manager = manager;
            _level = level;
            _arrowPosition = arrowPosition;
        }

        public BehaviourState Update()
        {
            Vector3 position = _manager.GetWorldPositionForPVECamp(_level);

            if (position == Vector3.zero)
            {
                return BehaviourState.BTN_RUNNING;
            }

            _manager.DisplayClickMarker((Vector2)position, Vector2.zero, _arrowPosition, true);
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
