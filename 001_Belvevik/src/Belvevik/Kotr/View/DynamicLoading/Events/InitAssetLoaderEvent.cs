/*
 * Event with the fixed name INIT_ASSET_LOADER and no data of its own.
 */
using Belvevik.RoboPuppy;


namespace Belvevik.Kotr.View.DynamicLoading.Events
{
    public class InitAssetLoaderEvent : Event
    {
        #region ctor
        public InitAssetLoaderEvent()
            : base("INIT_ASSET_LOADER")
        {
        }
        #endregion
    }
}
