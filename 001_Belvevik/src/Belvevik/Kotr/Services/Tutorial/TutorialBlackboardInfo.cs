using System;
using UnityEngine;

namespace Belvevik.Kotr.Services.Tutorial
{
    /// <summary>
    /// One entry of the tutorial blackboard. Entries under the same field name form a chain through
    /// Next and are told apart by AdditionalInfo; AttachedObject and PositionOffset say where a click
    /// marker for the entry goes.
    /// </summary>
    public class TutorialBlackboardInfo
    {
        public TutorialBlackboardInfo(IComparable additionalInfo, IComparable value, GameObject attachedObject, Vector2 positionOffset)
        {
            AdditionalInfo = additionalInfo;
            Value = value;
            AttachedObject = attachedObject;
            PositionOffset = positionOffset;
        }

        public IComparable AdditionalInfo { get; private set; }
        public IComparable Value { get; set; }
        public GameObject AttachedObject { get; private set; }
        public Vector2 PositionOffset { get; private set; }
        public TutorialBlackboardInfo Next { get; set; }
    }
}
