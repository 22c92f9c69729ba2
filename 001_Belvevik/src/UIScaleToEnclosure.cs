using UnityEngine;

/// <summary>
/// Scales a background to enclose the widgets beside it, so a queue column's background grows with
/// its rows.
/// </summary>
public class UIScaleToEnclosure : MonoBehaviour
{
}
