/*
 * Declares an empty component that requires a UIGrid on its object.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using UnityEngine;

[AddComponentMenu("Studio/NGUI/Grid List-Populator")]
[RequireComponent(typeof(UIGrid))]
public class UIGridListPopulator : MonoBehaviour
{	
}
