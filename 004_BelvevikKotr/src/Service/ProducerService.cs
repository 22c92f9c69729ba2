/*
 * Gives callers per-district production figures without direct access to the districts.
 * ProducerService caches one Producer per district id. On each model Update it passes every cached
 * Producer the current district object and the configured items-per-hour rate. A Producer reads
 * the district's worker efficiency, item count and cap to work out rates and progress.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Service {
	public class Producer : IProducer {
		public Producer()
			: base() {
			}

		internal ContinuousProducer District {
			get;
			private set;
		}

		internal float ItemsPerHour {
			get;
			private set;
		}

		public void Update(ContinuousProducer district, float itemsPerHour) {
			this.District = district;
			this.ItemsPerHour = itemsPerHour;
		}

		/// <summary>
		/// Progress as a fraction of the cap. 30 items with a cap of 120 gives 0.25, and the
		/// division is done in double.
		/// </summary>
		public double GetProductionProgress() {
			return this.GetTotalProduced()/this.GetTotalCap();
		}

		/// <summary>
		/// Efficiency times workers times the configured rate, truncated. For example, efficiency
		/// 2, 3 workers and 1.5 items per hour give 9.
		/// </summary>
		public int CalculateProductionRate(int workerCount) {
			return (int)(this.District.WorkerEfficiency*(float)workerCount*this.ItemsPerHour);
		}

		public int GetTotalCap() {
			return this.District.ItemCap;
		}

		public int GetItemProductionRate() {
			return (int)this.District.ItemsProducedPerHour;
		}

		public double GetProducedItems() {
			return this.District.ItemCount;
		}

		public double GetTotalProduced() {
			return this.GetProducedItems();
		}
	}

	public class ProducerService : BaseService, IModelService, IProducerService {
		public ProducerService(Belvevik.RoboPuppy.Context context)
			: base(context) {
				this.ProducerInstances = new Dictionary<string, IProducer>();
			}

		internal Dictionary<string, IProducer> ProducerInstances {
			get;
			private set;
		}

		internal Districts Districts {
			get;
			private set;
		}

		private float ItemsPerHour {
			get;
			set;
		}

		public override void Update(KotrModel model) {
			this.Districts = model.Districts;
			this.ItemsPerHour = model.StaticModel.Config.ItemsPerHour;
			// Cached producers are refreshed in place, so references that callers already hold see
			// the new district and rate.
			foreach (KeyValuePair<string, IProducer> current in this.ProducerInstances) {
				current.Value.Update(this.GetDistrict(current.Key), this.ItemsPerHour);
			}
		}

		/// <summary>
		/// Creates the producer the first time an id is requested and returns the cached instance
		/// after that.
		/// </summary>
		public IProducer GetProducer(string producerId) {
			if (this.ProducerInstances.ContainsKey(producerId)) {
				return this.ProducerInstances[producerId];
			}
			Producer producer = new Producer();
			producer.Update(this.GetDistrict(producerId), this.ItemsPerHour);
			this.ProducerInstances[producerId] = producer;
			return this.ProducerInstances[producerId];
		}

		private ContinuousProducer GetDistrict(string producerId) {
			return (ContinuousProducer)this.Districts.getDistrict(producerId);
		}

		/// <summary>
		/// Returns a new dictionary holding a copy of each district's current worker efficiency.
		/// </summary>
		public Dictionary<string, int> GetWorkerEfficiencies() {
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			foreach (KeyValuePair<string, District> current in this.Districts.DistrictDict) {
				dictionary[current.Key] = current.Value.WorkerEfficiency;
			}
			return dictionary;
		}
	}
}
