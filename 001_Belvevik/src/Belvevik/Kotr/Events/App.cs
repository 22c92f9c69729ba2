namespace Belvevik.Kotr.Events
{
    /// <summary>
    /// Static event raised once a scene has loaded, with the scene's name.
    /// </summary>
    public class App
    {
        public delegate void OnSceneLoaded(string sceneName);

        private static OnSceneLoaded _onSceneLoaded;

        public static event OnSceneLoaded OnSceneLoadedDelegate
        {
            add { _onSceneLoaded += value; }
            remove { _onSceneLoaded -= value; }
        }

        public static void TriggerOnSceneLoaded(string sceneName)
        {
            if (_onSceneLoaded != null)
            {
                _onSceneLoaded(sceneName);
            }
        }
    }
}
