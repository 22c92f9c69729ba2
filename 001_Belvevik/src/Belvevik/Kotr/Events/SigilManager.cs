/*
 * Static event relay for render-texture rebuilds: SigilAtlasRenderer calls
 * TriggerOnRenderTextureRecreate after recreating its texture, which invokes each handler added
 * through OnRenderTextureRecreateDelegate.
 */
namespace Belvevik.Kotr.Events
{
    internal class SigilManager
    {
        public delegate void OnRenderTextureRecreate();

        private static OnRenderTextureRecreate _onRenderTextureRecreate;

        public static event OnRenderTextureRecreate OnRenderTextureRecreateDelegate
        {
            add { _onRenderTextureRecreate += value; }
            remove{ _onRenderTextureRecreate -= value; }
        }

        public static void TriggerOnRenderTextureRecreate()
        {
            // Null means no handler is registered, and invoking it then would throw.
            if( _onRenderTextureRecreate != null)
            {
                _onRenderTextureRecreate();
            }
        }
    }
}
