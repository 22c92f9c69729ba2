/*
 * Base class for model-driven services. It keeps the context passed to its constructor, and
 * UpdateService forwards the current model to the subclass's Update.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Service
{
    public abstract class BaseService : IModelService
    {
        public abstract void Update(KotrModel model);

        public BaseService(RoboPuppy.Context context)
        {
            Context = context;
        }

        protected RoboPuppy.Context Context { get; set; }

        public void UpdateService(KotrModel model)
        {
            Update(model);
        }
    }
}
