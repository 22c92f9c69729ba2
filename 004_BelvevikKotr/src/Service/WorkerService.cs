/*
 * Caches the kingdom, resources, districts, worker spec, config and the civic district's virtual
 * worker count from each model. From these it derives recruitment limits and timings, and it
 * dispatches recruitment requests as events. Update must run first, and it throws if the static
 * district specs lack a "CIVIC" entry.
 */
using System;
using System.Collections.Generic;

using Belvevik.RoboPuppy;

using Belvevik.Kotr.Model;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;

using Math = System.Math;

namespace Belvevik.Kotr.Service
{
	public class WorkerService : BaseService, IModelService, IWorkerService
	{
		private TaskQueue _taskQueue;
		
		public WorkerService(Belvevik.RoboPuppy.Context context) : base(context) {}


		private Kingdom Kingdom { get; set; }
		private Resources Resources { get; set; }
		private Districts Districts { get; set; }
		private WorkerSpec WorkerSpec { get; set; }
		private Config Config { get; set; }
		private int VirtualWorkers { get; set; }
		
		public override void Update(KotrModel model)
		{
			Kingdom = model.Kingdom;
			Resources = model.Resources;
			Districts = model.Districts;
			WorkerSpec = model.StaticModel.WorkerSpec;
			Config = model.StaticModel.Config;
			VirtualWorkers = model.StaticModel.DistrictSpecs["CIVIC"].VirtualWorkers;
			_taskQueue = model.PendingTasks;
		}

		public void RecruitWorkers(int amount)
		{
			AsyncTaskEvent evt = new AsyncTaskEvent(QueueData.QueueType.RECRUITER, 0, "CIVIC", amount);
			Context.Dispatch(evt);
		}
		
		// primary public getter for total number of workers
		public int GetTotalNumWorkers()
		{
			return Resources.Population;
		}
		
		public int GetPopulationCap()
		{
			return Kingdom.PopulationCap;
		}
		
		// Useful for drawing worker cost 
		public int WorkerCost(int amount)
		{
			return WorkerSpec.FoodCost * amount;
		}
		
		public int MaxRecruitable(Resources res)
		{
			// Takes the smaller of population headroom and the number of workers food can pay for.
			// Cap 100, population 80 and 5 queued give 15, while 300 food at cost 50 gives 6, so 6
			// is returned. Headroom goes negative when population plus queued exceeds the cap.
			return Math.Min(GetRecruitableWorkersPopulationLimit(GetCivicDistrict()), GetRecruitableWorkersResourceLimit());
		}
		
		public int GetMaxUnemployed()
		{
			int totalWorkerCap = 0;
			foreach (KeyValuePair<string, District> district in Districts.DistrictDict)
			{
				totalWorkerCap += district.Value.WorkerCap;
			}
			
			// Population beyond the summed worker caps of all districts, floored at zero; 120
			// people against caps totalling 100 gives 20.
			return Math.Max(0, GetTotalNumWorkers() - totalWorkerCap);
		}

		public long? TotalRecruitmentTime(int workersToRecruit)
		{
			long virtualWorkers = VirtualWorkers;
			if (virtualWorkers == 0)
				return null;
			
			// Build points times ms per point times the count, divided by the virtual workers. For
			// example, 10 points, 1000 ms, 5 workers and 2 virtual workers give 25000 ms.
			return WorkerSpec.BuildPoints * Config.MsPerBuildPoint * workersToRecruit / virtualWorkers;
		}

		public long? GetTotalRecruitmentTimeLeft()
		{
			long? timeLeft = 0;
			if (VirtualWorkers == 0)
				return null;
			
			foreach (PendingTask task in _taskQueue.WorkerRecruitment)
			{
				timeLeft += task.RemainingTime;
			}
			
			return timeLeft;
		}

		public List<PendingTask> CurrentRecruitmentTasks()
		{
			return _taskQueue.WorkerRecruitment;
		}

		private Spawner GetCivicDistrict()
		{
			return (Spawner)Districts.getDistrict("CIVIC");
		}
		
		// population_cap - (population + in_queue)
		private int GetRecruitableWorkersPopulationLimit(Spawner civicDistrict)
		{
			int count = 0;
			foreach (PendingTask task in _taskQueue.WorkerRecruitment)
			{
				count += task.ItemCount;
			}
			return Kingdom.PopulationCap - (Resources.Population + count);
		}
		
		private int GetRecruitableWorkersResourceLimit()
		{
			return Resources.Food / WorkerSpec.FoodCost;
		}
	}
}
