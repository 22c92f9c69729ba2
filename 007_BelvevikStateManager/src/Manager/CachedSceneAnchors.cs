/*
 * Maps each SceneAnchor value to the Transform of the scene object tagged with that anchor's name.
 * Each anchor is searched for once, and the result is kept for later calls. Get checks the
 * dictionary first, falls back to a tag search and caches only successful lookups, while Reset
 * empties the cache. The tag strings are public so other code can search for the same tags, such
 * as UIStack's background blocker, which looks up CENTER_STR.
 */
using UnityEngine;
using Belvevik.StateManager.Client;
using System;
using System.Collections.Generic;

namespace Belvevik.StateManager.Manager
{
    public class CachedSceneAnchors
    {
        Dictionary<SceneAnchor, Transform> _sceneAnchors;

        public static readonly string BOTTOM_CENTER_STR = "BottomAnchor";
        public static readonly string BOTTOM_LEFT_STR = "BottomLeftAnchor";
        public static readonly string BOTTOM_RIGHT_STR = "BottomRightAnchor";
        public static readonly string CENTER_STR = "CenterAnchor";
        public static readonly string LEFT_STR = "LeftAnchor";
        public static readonly string RIGHT_STR = "RightAnchor";
        public static readonly string TOP_CENTER_STR = "TopAnchor";
        public static readonly string TOP_LEFT_STR = "TopLeftAnchor";
        public static readonly string TOP_RIGHT_STR = "TopRightAnchor";

        public CachedSceneAnchors()
        {
            // The capacity is the count of declared SceneAnchor values, so caching every anchor
            // needs no regrowth.
            _sceneAnchors = new Dictionary<SceneAnchor, Transform>(Enum.GetValues(typeof(SceneAnchor)).Length);
            Reset();
        }

        public void Reset()
        {
            // Get returns cached Transforms without checking them, so clearing here is the only
            // way to drop stale anchors.
            _sceneAnchors.Clear();
        }

        public string AnchorTypeToString(SceneAnchor anchorType)
        {
            string result = null;
            switch (anchorType)
            {
                case SceneAnchor.BOTTOM_CENTER:
                    result = BOTTOM_CENTER_STR;
                    break;
                case SceneAnchor.BOTTOM_LEFT:
                    result = BOTTOM_LEFT_STR;
                    break;
                case SceneAnchor.BOTTOM_RIGHT:
                    result = BOTTOM_RIGHT_STR;
                    break;
                case SceneAnchor.CENTER:
                    result = CENTER_STR;
                    break;
                case SceneAnchor.LEFT:
                    result = LEFT_STR;
                    break;
                case SceneAnchor.RIGHT:
                    result = RIGHT_STR;
                    break;
                case SceneAnchor.TOP_CENTER:
                    result = TOP_CENTER_STR;
                    break;
                case SceneAnchor.TOP_LEFT:
                    result = TOP_LEFT_STR;
                    break;
                case SceneAnchor.TOP_RIGHT:
                    result = TOP_RIGHT_STR;
                    break;
            }
            // The result is null for any value the switch does not list.
            return result;
        }

        public Transform Get(SceneAnchor anchorType)
        {
            // A cached entry is returned as it is, even if its object has since been destroyed.
            if (_sceneAnchors.ContainsKey(anchorType))
            {
                return _sceneAnchors[anchorType];
            }

            GameObject anchorGo = GameObject.FindGameObjectWithTag(AnchorTypeToString(anchorType));
            Transform anchor = anchorGo != null ? anchorGo.transform : null;
            // A missing tag throws instead of caching null, so a later Get searches again once the
            // anchor exists.
            if (anchor == null)
            {
                throw new UnityException(String.Format("Failed to find the anchor {0} in the current scene.", AnchorTypeToString(anchorType)));
            }
            _sceneAnchors[anchorType] = anchor;

            return anchor;
        }
    }
}
