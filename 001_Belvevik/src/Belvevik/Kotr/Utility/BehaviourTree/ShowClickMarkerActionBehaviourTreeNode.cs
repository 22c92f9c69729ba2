/*
 * A tree leaf that looks up the blackboard entry again on every update, so the marker goes to
 * wherever the object is now. It keeps no per-run state, so ResetState is empty.
 */
using System;
using Belvevik.Kotr.Services.Tutorial;
using UnityEngine;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    /// <summary>
    /// Points the click marker at the object a tutorial state handler registered under a field (and
    /// additional info). Runs until that object is there and active.
    /// </summary>
    public class ShowClickMarkerActionBehaviourTreeNode : IBehaviourTreeNode
    {
        TutorialManager _manager;
        string _fieldName;
        IComparable _additionalInfo;
        TutorialManager.TutorialArrowPosition _arrowPosition;
        bool _showCircle;

        public ShowClickMarkerActionBehaviourTreeNode(TutorialManager manager, string fieldName, IComparable additionalInfo, TutorialManager.TutorialArrowPosition arrowPosition, bool showCircle)
        {
            _manager = manager;
            _fieldName = fieldName;
            _additionalInfo = additionalInfo;
            _arrowPosition = arrowPosition;
            _showCircle = showCircle;
        }

        public BehaviourState Update()
        {
            TutorialBlackboardInfo info = _manager.GetBlackboardInfoFromValues(_fieldName, _additionalInfo);

            // The node keeps running, rather than failing, when the entry is missing, holds no
            // object, or holds an object that is inactive in the hierarchy. It succeeds on the
            // first tick the object is active.
            if (info == null || info.AttachedObject == null || !info.AttachedObject.activeInHierarchy)
            {
                return BehaviourState.BTN_RUNNING;
            }

            // The entry's PositionOffset is passed along with the object's x and y position; z is
            // dropped by the cast.
            _manager.DisplayClickMarker((Vector2)info.AttachedObject.transform.position, info.PositionOffset, _arrowPosition, _showCircle);
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
