/*
 * Opens or closes an inspector-named UI prefab on click through the client's UI state manager,
 * without a screen mode. The click starts a coroutine. When toggling, an open instance found on
 * the manager's stack is hidden. Otherwise the spinner event fires, the coroutine waits 0.04
 * seconds, then instantiates the prefab and shows it.
 */
using System.Collections;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client.Events;
using UnityEngine;

namespace Belvevik.View.Shared.UI.Behaviours {
    [RequireComponent(typeof(UIEventListener))]
    public class CreateUIOnClick : MonoBehaviour {
        public string _prefabName = string.Empty;
        public GameObject _target;

        public bool _useAnchor = true;

        public bool _toggle = true;
        
        private IUIStateManager _stateManager = null;

        private Belvevik.StateManager.Client.UIController _controller = null;
        
        public GameObject UIGameObject { get; set; }

        protected void Awake() {
            UIGameObject = null;

            _stateManager = ClientSingleton.Instance.UIStateManager;
            // Removing first keeps a single subscription of this handler.
            UIEventListener.Get(this.gameObject).onClick -= OnClickButton;
            UIEventListener.Get(this.gameObject).onClick += OnClickButton;
        }

        private void OnClickButton(GameObject go) {
             StartCoroutine(ShowUICoroutine());
        }

        /// <summary>
        /// The toggle check runs at once, but instantiation only happens after the wait, on a later
        /// frame.
        /// </summary>
        private IEnumerator ShowUICoroutine() {
            if (UIGameObject == null) {
                UIGameObject = _stateManager.GetFromStack(_prefabName);
            }

            if (UIGameObject != null && _stateManager.IsInStack(UIGameObject.GetComponent<Belvevik.StateManager.Client.UIController>()) && _toggle == true) {
                if (UIGameObject != null) {
                    _stateManager.HideUI(UIGameObject);
                    UIGameObject = null;
                }
            }
            else {
                UIStateManagerEvents.TriggerOnSpinnerShown();

                // prevents the spinner from being just a blip if the UI is taking too long

                yield return new WaitForSeconds(0.04f);

                // _useAnchor true passes no target to InstantiateUI; false passes _target.
                if (_useAnchor == true) {
                    UIGameObject = _stateManager.InstantiateUI(_prefabName);
                }
                else {
                    UIGameObject = _stateManager.InstantiateUI(_prefabName, _target);
                }
                
                // If the manager returns no instance, the coroutine ends without showing anything.
                if (UIGameObject == null) {
                    yield break;
                }

                _stateManager.ShowUI(UIGameObject);
            }
        }
    }
}
