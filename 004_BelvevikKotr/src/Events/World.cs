/*
 * Holds a static world-updated callback; TriggerOnWorldUpdated invokes it when it is set and
 * otherwise does nothing.
 */
namespace Belvevik.Kotr.Events 
{
    public static class World
    {
        #region Public Delegates
        public delegate void SimpleEvent();
        private static SimpleEvent OnWorldUpdatedOnKotrModel;
        public static void TriggerOnWorldUpdated()
        {
            if (OnWorldUpdatedOnKotrModel != null)
                OnWorldUpdatedOnKotrModel();
        }
        #endregion
    }
}
