/*
 * A tree leaf that works in two phases. It waits until the blackboard entry holds an object,
 * starts one pan-and-zoom to it, and then polls the manager until the pan completes. _hasStarted
 * separates the two phases, and ResetState clears it so that a rerun pans again.
 */
using System;
using Belvevik.Kotr.Services.Tutorial;
using UnityEngine;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    /// <summary>
    /// Pans the camera to the object registered under a field (and additional info) while zooming
    /// to a fraction of the zoom range; succeeds once the pan has arrived.
    /// </summary>
    public class PanAndZoomActionBehaviourTreeNode : IBehaviourTreeNode
    {
        TutorialManager _manager;
        string _fieldName;
        IComparable _additionalInfo;
        float _zoomValue;
        bool _blockAllInput;
        bool _hasStarted;

        public PanAndZoomActionBehaviourTreeNode(TutorialManager manager, string fieldName, IComparable additionalInfo, float zoomValue, bool blockAllInput)
        {
            _manager = manager;
            _fieldName = fieldName;
            _additionalInfo = additionalInfo;
            _zoomValue = zoomValue;
            _blockAllInput = blockAllInput;
        }

        public BehaviourState Update()
        {
            if (!_hasStarted)
            {
                TutorialBlackboardInfo info = _manager.GetBlackboardInfoFromValues(_fieldName, _additionalInfo);

                // A missing entry or object keeps the node running rather than failing, so it
                // waits until the object is registered.
                if (info == null || info.AttachedObject == null)
                {
                    return BehaviourState.BTN_RUNNING;
                }

                _hasStarted = true;
                // Only the object's x and y are used; the cast drops z.
                _manager.PanAndZoomAction(_blockAllInput, (Vector2)info.AttachedObject.transform.position, _zoomValue);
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
