/*
 * Holds a list of filter strings on a scene object, nothing more.
 */
using UnityEngine;
using System.Collections.Generic;

public class TroopFilterButton : MonoBehaviour
{
    public List<string> Filters;
}
