/*
 * Contract for a tutorial hook: field name, comparable value and info, attached object, offset.
 */
using System;
using UnityEngine;


public interface ITutorialStateHandler
{
    string FieldName { get; set; }
    IComparable AdditionalInfo { get; set; }
    IComparable Value { get; set; }
    GameObject AttachedObject { get; set; }
    Vector2 PositionOffset { get; }
}
