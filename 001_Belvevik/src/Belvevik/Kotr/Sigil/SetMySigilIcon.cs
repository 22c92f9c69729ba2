/*
 * Subscribes to the client SigilManager's player-sigil change event in Awake and removes the
 * subscription in OnDestroy. When player sigil rendering is already available, the handler also
 * runs once right away; it looks up the UISprite on this object and returns if there is none.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Sigil;

namespace Belvevik.Kotr.Sigil
{ 
    public class SetMySigilIcon : MonoBehaviour
    {
        private const string _SigilIconSlotName = "0";
        private SigilManager _sigilManager;

        void Awake()
        {
            _sigilManager = ClientSingleton.Instance.SigilManager;
            _sigilManager.OnPlayerSigilChanged -= OnPlayerSigilUpdated;
            _sigilManager.OnPlayerSigilChanged += OnPlayerSigilUpdated;

            if (_sigilManager.IsPlayerSigilRenderingAvailable)
            {
                OnPlayerSigilUpdated();
            }
        }

        public void OnPlayerSigilUpdated()
        {
            var UI = GetComponent<UISprite>();
            if (UI == null)
            {
                return;
            }

        }

        void OnDestroy()
        {
            _sigilManager.OnPlayerSigilChanged -= OnPlayerSigilUpdated;
        }
    }
}
