/*
 * Opens or closes the market trade screen on click, going through the client's UI state manager.
 * Awake caches the manager and subscribes the click handler. Each click either hides an instance
 * already held on the manager's stack, or creates a new one in the inspector-set screen mode and
 * shows it.
 */
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using UnityEngine;

namespace Belvevik.View.Shared.UI.Behaviours {
    [RequireComponent(typeof(UIEventListener))]
    public class CreateMarketUIOnClick : MonoBehaviour {

        public GameObject _target;
        [SerializeField]
        private int _marketScreenMode;
        private IUIStateManager _stateManager = null;
        private Belvevik.StateManager.Client.UIController _controller = null;

        private string _prefabName = "MarketTradeScreen";
        public bool _useAnchor = true;
        public bool _toggle = true;
        
        public GameObject UIGameObject { get; set; }

        protected void Awake() {
            UIGameObject = null;

            _stateManager = ClientSingleton.Instance.UIStateManager;
            // Removing before adding leaves exactly one subscription of this handler on the
            // listener.
            UIEventListener.Get(this.gameObject).onClick -= OnClickButton;
            UIEventListener.Get(this.gameObject).onClick += OnClickButton;

        }

        private void OnClickButton(GameObject go) {
            // With nothing cached, the handler reuses whatever the manager holds under the prefab
            // name, so a screen opened elsewhere can be closed here.
            if (UIGameObject == null) {
                UIGameObject = _stateManager.GetFromStack(_prefabName);
    
            }

            // With _toggle on, clicking an open screen hides it and drops the cached reference.
            // With it off, every click creates and shows a fresh instance.
            if (UIGameObject != null && _stateManager.IsInStack(UIGameObject.GetComponent<Belvevik.StateManager.Client.UIController>()) && _toggle == true) {
                if (UIGameObject != null) {
                    _stateManager.HideUI(UIGameObject);
                    UIGameObject = null;
                }
            }
            else {
                // _useAnchor true passes no target to InstantiateUI; false passes _target.
                if (_useAnchor == true) {
                    UIGameObject = _stateManager.InstantiateUI(_prefabName, _marketScreenMode);
                }
                else {
                    UIGameObject = _stateManager.InstantiateUI(_prefabName, _target, _marketScreenMode);
                }
                
                if (UIGameObject == null) {
                    return;
                }

                _stateManager.ShowUI(UIGameObject);
            }

        }

    }
}
