/*
 * A district that produces items continuously. It keeps the server's item count, cap,
 * per-millisecond rate and the server time of that snapshot, and extrapolates the current count
 * from the time elapsed since then. The snapshot time is converted to local time through
 * ServerSync before elapsed milliseconds are measured against the local UTC clock.
 */
using System;
using System.Collections;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
namespace Belvevik.Kotr.Model
{
    public class ContinuousProducer: District
	{
		private double _itemCount;
		private int _itemCap;
		private double _productionPerMs;
		private CustomDateTime _dateModifiedServer;
        public ContinuousProducer(string specId, 
                                ArrayList completedUpgrades, 
                                ArrayList damagedUpgrades, 
                                int numWorkers, 
                                int workerCap, 
                                int workerEfficiency, 
                                double itemCount,
                                int itemCap,
                                double productionPerMs,
                                CustomDateTime dateModifiedServer) :
                                    base(specId, 
                                        completedUpgrades, 
                                        damagedUpgrades, 
                                        numWorkers, 
                                        workerCap, 
                                        workerEfficiency, 
                                        Belvevik.Kotr.Model.District.CONTINUOUS_PRODUCER)
		{
			this._dateModifiedServer = dateModifiedServer;
			this._itemCount = itemCount;
			this._itemCap = itemCap;
            this._productionPerMs = productionPerMs;
		}
		
		public CustomDateTime DateModifiedLocal
        { 
			get{ return ServerSync.ServerToLocal(this._dateModifiedServer); }
		}
		
		private long MillisSinceUpdate
        {
			get{ return (KotrContext.Instance.DateTimeFactory.UtcNow - DateModifiedLocal).TotalMilliseconds; }
		}

        public double ItemCount {
			get
            {
                // Example: 10.4 items stored, 0.001 per ms and 5000 ms elapsed give 15.4, returned
                // as 15; with a cap of 12 the cap is returned instead. The cap comparison uses the
                // unfloored total.
                double itemsProduced = (MillisSinceUpdate * ProductionPerMs);
				double totalItems = this._itemCount + itemsProduced;
				if(totalItems >=_itemCap)
				{
					return _itemCap;
				}
				else
				{
					return Math.Floor(totalItems);
				}
			}
		}
		
		public int ItemCap{
			get{ return this._itemCap; }
		}
		
        public double ProductionPerMs{
            get{ return this._productionPerMs; }
		}
		
		public double ItemsProducedPerHour{
			get{ return this.ProductionPerHour; }
		}

        public double ProductionPerHour {
			// The per-millisecond rate times 3,600,000, rounded: 0.001 per ms gives 3600 per hour.
			get{ return Math.Round(this.ProductionPerMs * 60.0 * 60.0 * 1000.0); }
		}
	}
}
