using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Shared.UI;

namespace Belvevik.Kotr.View.Settlement.UI
{
    /// <summary>
    /// This class is assigned to the root of the SideIconBar.prefab.
    /// You will notice it is empty.  This class could be used to abstract
    /// the anchoring/positional logic from each of the children, provided 
    /// they are registered and assigned to instances of this class.
    /// </summary>
    public class SideIconBar : MonoBehaviour, IUIManaged
    {
        /// <summary>
        /// Empty by design; the children do their own anchoring and animation.
        /// </summary>
        public void InitUI(params object[] args)
        {
        }
        
        public void ShowUI(OnAnimationCompleted callback)
        {
        }
        
        public void HideUI(OnAnimationCompleted callback)
        {
        }
    }
}
