/*
 * Static event hub for mediator lifecycle notices and for a services-refresh signal. The Trigger
 * methods invoke whatever handlers are attached to the private static delegates and do nothing
 * when none are attached. The constructed and destroy-called events pass along the mediator's
 * name.
 */
namespace Belvevik.Kotr.Events
{
	public class Mediator
    {
        #region Public Delegates
        public delegate void MediatorEvent(string mediatorName);
        /// <summary>
        /// Add here only appends, so subscribing the same handler twice makes it run twice per
        /// trigger; the destroy-called event below behaves the same way.
        /// </summary>
        public static event MediatorEvent OnMediatorConstructedDelegate
        {
            add
            {
                OnMediatorConstructed += value;
            }
            remove
            {
                OnMediatorConstructed -= value;
            }
        }
        private static MediatorEvent OnMediatorConstructed;
        public static void TriggerMediatorConstructed(string mediatorName)
        {
            if (OnMediatorConstructed != null)
                OnMediatorConstructed(mediatorName);
        }

        public static event MediatorEvent OnMediatorDestroyCalledDelegate
        {
            add
            {
                OnMediatorDestroyCalled += value;
            }
            remove
            {
                OnMediatorDestroyCalled -= value;
            }
        }
        private static MediatorEvent OnMediatorDestroyCalled;
        public static void TriggerMediatorDestroyCalled(string mediatorName)
        {
            if (OnMediatorDestroyCalled != null)
                OnMediatorDestroyCalled(mediatorName);
        }

        public delegate void SimpleEvent();
        public static event SimpleEvent OnServicesNeedRefresh
        {
            add
            {
                // Removing before adding keeps at most one registration of a given handler, so
                // repeated subscription still yields a single refresh call.
                OnServicesNeedRefreshDelegate -= value;
                OnServicesNeedRefreshDelegate += value;
            }
            remove
            {
                OnServicesNeedRefreshDelegate -= value;
            }
        }
        private static SimpleEvent OnServicesNeedRefreshDelegate;
        public static void TriggerOnServicesNeedRefresh()
        {
            if (OnServicesNeedRefreshDelegate != null)
                OnServicesNeedRefreshDelegate();
        }
        #endregion
    }
}
