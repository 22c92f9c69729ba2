/*
 * A tree leaf that asks the client singleton's transition manager to load the named scene and
 * succeeds at once, without waiting for the load. Each update sends the request again.
 */
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    /// <summary>
    /// Asks the transition manager for a scene.
    /// </summary>
    public class OpenSceneActionBehaviourTreeNode : IBehaviourTreeNode
    {
        string _sceneName;

        public OpenSceneActionBehaviourTreeNode(string sceneName)
        {
            _sceneName = sceneName;
        }

        public BehaviourState Update()
        {
            ClientSingleton.Instance.TransitionManager.LoadScene(_sceneName, false);
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
