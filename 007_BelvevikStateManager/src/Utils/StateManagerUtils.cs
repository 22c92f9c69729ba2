/*
 * Static helpers that reset a UI object's local transform and wrap Unity's instantiate, activate
 * and destroy calls. Any exception in those calls is logged through UIStateManagerContext at ERROR
 * level and reported by a null or false result. The class also classifies notification types and
 * exposes fixed depth and timing constants.
 */
using UnityEngine;
using Belvevik.StateManager.Client;

namespace Belvevik.StateManager.Utils
{
    public static class StateManagerUtils
    {
        public static void ResetTransform(GameObject go, Vector3 initialPosition)
        {
            // Scale is forced to one and rotation to identity whatever the prefab had, so only the
            // position comes from the caller.
            go.transform.localPosition = initialPosition;
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;
        }

        public static void ResetTransform(GameObject go)
        {
            // Same reset, with the origin as the local position.
            ResetTransform(go, Vector3.zero);
        }

        /// <summary>
        /// Helper function to catch all exceptions from the app
        /// </summary>
        public static GameObject GameObjectInstantiate(string resourceId)
        {
            // Any failure lands in the catch, is logged and yields null, so callers must check the
            // result. This includes a throw from the app's AssetLoader, a null prefab rejected by
            // Instantiate, and a loaded object that is not a GameObject and fails the cast.
            GameObject go = null;
            try
            {
                Object prefab = UIStateManagerContext.Instance.AssetLoader(resourceId);
                go = (GameObject)Object.Instantiate(prefab);
            }
            catch (System.Exception e)
            {
                UIStateManagerContext.Instance.Log(SMLogLevel.ERROR, 
                                                   string.Format("GameObjectInstantiate(): Exception from app during GameObject.Instantiate() ({0})", e.Message));
                return null;
            }
            return go;
        }

        public static bool GameObjectSetActive(GameObject obj, bool active)
        {
            try
            {
                // A null obj throws here and is reported as false rather than propagating to the
                // caller.
                obj.SetActive(active);
            }
            catch(System.Exception e)
            {
                UIStateManagerContext.Instance.Log(SMLogLevel.ERROR, 
                                                   string.Format("GameObjectSetActive(): Exception from app during GameObject.SetActive() ({0})", e.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Helper function to catch all exceptions from the app
        /// </summary>
        public static bool GameObjectDestroy(GameObject obj)
        {
            try
            {
                // Unity's Destroy defers the actual removal to the end of the current frame, so
                // true means the request was accepted, not that the object is already gone.
                Object.Destroy(obj);
            }
            catch (System.Exception e)
            {
                UIStateManagerContext.Instance.Log(SMLogLevel.ERROR,
                                                   string.Format("GameObjectDestroy(): Exception from app during GameObject.Destroy() ({0})", e.Message));
                return false;
            }
            return true;
        }

        public static bool IsNotification(UITypes type)
        {
            // HUD, PANEL, DIALOG and EXCLUSIVE_PANEL all return false.
            return (type == UITypes.POPUP)
                  || (type == UITypes.NOTIFICATION);
        }

        /// <summary>
        /// Fixed depths in ascending order are DialogZPos 100, FrontMostZPos 200, BackMostZPos 500
        /// and HudBackZPos 600. Each property returns a literal, so none can be tuned at runtime.
        /// </summary>
        public static float HudBackZPos { get { return 600f; } }
        public static float DialogZPos { get { return 100f; } }
        public static float BackMostZPos { get { return 500f; } }

        public static float FrontMostZPos { get { return 200f; } }

        /// <summary>
        /// MinZPerUI and MaxZPerUI set bounds of 10 and 100, a tenfold range.
        /// </summary>
        public static float MinZPerUI { get { return 10f; } }

        public static float MaxZPerUI { get { return 100f; } }

        public static float MaxShowHideTimeout { get { return 0.35f; } }

    }
}
