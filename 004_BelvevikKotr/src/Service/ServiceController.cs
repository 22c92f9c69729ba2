/*
 * Maps keys of the generic ServiceType to service objects and keeps a second map of the services
 * that must follow model updates. Executing it as a command pushes the current model into every
 * registered model service. Each failure is logged, and the loop moves on to the next service.
 */
using Belvevik.RoboPuppy;
using Belvevik.Lumberjack;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Service
{
    public class ServiceController<ServiceType> : Command
    {
        private Dictionary<ServiceType, object> _serviceRegistry;
        private Dictionary<ServiceType, IModelService> _modelServiceRegistry;

        public ServiceController()
        {
			_serviceRegistry = new Dictionary<ServiceType, object>();
			_modelServiceRegistry = new Dictionary<ServiceType, IModelService>();
        }

        public override void Execute(Event evt)
        {
            UpdateRegistry();
        }

        public void RegisterService(ServiceType id, object service)
        {
            // Dictionary.Add throws if the id is already registered.
            _serviceRegistry.Add(id, service);
        }

		public void RegisterModelService(ServiceType id, IModelService service)
		{
			// A duplicate id throws on this first Add, so the model registry is left unchanged.
			_serviceRegistry.Add(id, service);
			_modelServiceRegistry.Add(id, service);
		}

        public object GetService(ServiceType service)
        {
            if (_serviceRegistry.ContainsKey(service))
            {
                return _serviceRegistry[service];
            }
            else
            {
                // Unknown ids yield null rather than an exception, so callers must check the
                // result.
                return null;
            }
        }

        private void UpdateRegistry()
        {
            KotrModel model = KotrContext.Instance.Model;
            // Iterating a copy keeps the enumeration valid even if the registry changes during an
            // update.
            List<IModelService> serviceList = new List<IModelService>(_modelServiceRegistry.Values);

            foreach (IModelService service in serviceList)
            {
                try
                {
                    service.UpdateService(model);
                }
                catch (System.InvalidOperationException)
                {
                    Logger.LogModel(LogLevel.DEBUG, string.Format("Unable to update service model; model not loaded yet.", new object[0]));
                }
				catch(System.Exception e)
				{
					// Any other exception is logged with its stack trace, and the loop continues,
					// so one failing service does not stop the others.
					Logger.LogModel(LogLevel.ERROR, "An error occurred updating service layer, it may not function properly: " + e.Message);
					Logger.LogModel(LogLevel.ERROR, e.StackTrace);
				}
            }
        }
    }
}
