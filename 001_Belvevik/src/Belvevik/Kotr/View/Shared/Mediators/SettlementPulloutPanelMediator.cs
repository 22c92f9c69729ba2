/*
 * Drives the settlement pull-out panel, covering damage to the food, stone, timber, ore and keep
 * districts and their walls, repair costs, resource production, harvesting and repairs.
 * PeriodicUpdate polls the district service, caches damage flags and tracked ids in fields, builds
 * two cost bundles and pushes everything to the panel. It then calls UpdateProduction, which
 * reuses those cached flags. ModelUpdated refreshes only production, so damage shown there is as
 * of the last PeriodicUpdate. The repair and collect methods act through services or events; the
 * repair methods then re-run PeriodicUpdate so the panel reflects the result at once.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Events;
using Belvevik.Shared.Utility;


namespace Belvevik.Kotr.View.Shared.Mediators
{
	public class SettlementPulloutPanelMediator : BaseMediator
	{
		private SettlementPulloutPanel _ui;

		private IProducer _foodProducer;
		private IProducer _stoneProducer;
		private IProducer _timberProducer;
		private IProducer _oreProducer;

		private bool _foodDamaged = false;
		private bool _stoneDamaged = false;
		private bool _timberDamaged = false;
		private bool _oreDamaged = false;
		private bool _keepDamaged = false;

		private List<string> districtIDs = new List<string>();

		/// <summary>
		/// Entries are only added here, apart from superseded walls, so an upgrade keeps the
		/// district it was first seen in.
		/// </summary>
		private Dictionary<string, string> _damagedBuildings = new Dictionary<string, string>(); //< upgrade Id , distrct id >

		/// <summary>
		/// Holds at most the highest-sorted wall id per district that has been seen offline, so a
		/// newer wall replaces the one below it.
		/// </summary>
		private List<string> _damagedWallIds = new List<string>();

		private ResourceBundle _districtsBundle;
		private ResourceBundle _wallsBundle;

		public SettlementPulloutPanelMediator(SettlementPulloutPanel ui)
		{
			_ui = ui;
			// Producers must be fetched before the PeriodicUpdate call below, because
			// UpdateProduction reads all four.
			_foodProducer = ProducerService.GetProducer("FOOD_PRODUCTION");
			_timberProducer = ProducerService.GetProducer("TIMBER_PRODUCTION");
			_stoneProducer = ProducerService.GetProducer("STONE_PRODUCTION");
			_oreProducer = ProducerService.GetProducer("ORE_PRODUCTION");

			// The wall pass in PeriodicUpdate iterates this list, so it must be filled before the
			// first update.
			districtIDs.Add(Utilities.DISTRICT_FOOD_PRODUCTION);
			districtIDs.Add(Utilities.DISTRICT_ORE_PRODUCTION);
			districtIDs.Add(Utilities.DISTRICT_STONE_PRODUCTION);
			districtIDs.Add(Utilities.DISTRICT_TIMBER_PRODUCTION);
			districtIDs.Add(Utilities.DISTRICT_KEEP);

			RegisterEvents();
			PeriodicUpdate();
		}

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			AddContextHandler("REPAIR_DISTRICT_RESPONSE", HandleRepairResponse);
		}

		protected override void ModelUpdated()
		{
			base.ModelUpdated();
			UpdateProduction();
		}

		public override void PeriodicUpdate()
		{

			List<string> buildings = DistrictService.GetDamagedUpgrades(Utilities.DISTRICT_FOOD_PRODUCTION);
			int damagedUpgradesFood = 0;
			int damagedUpgrades = 0;

			// Each damaged upgrade adds 10 to the district repair total; for example 2 damaged
			// food upgrades and 1 stone upgrade give 20 + 10 = 30 before the other districts add
			// theirs.
			damagedUpgradesFood = buildings.Count * 10;
			damagedUpgrades += damagedUpgradesFood;

			for (int i = 0; i < buildings.Count; i++)
			{
				if (!_damagedBuildings.ContainsKey(buildings[i]))
				{
					_damagedBuildings.Add(buildings[i], Utilities.DISTRICT_FOOD_PRODUCTION);
				}
			}

			_foodDamaged = damagedUpgradesFood > 0;

			buildings = DistrictService.GetDamagedUpgrades(Utilities.DISTRICT_STONE_PRODUCTION);

			int damagedUpgradesStone = buildings.Count * 10;
			damagedUpgrades += damagedUpgradesStone;

			for (int i = 0; i < buildings.Count; i++)
			{
				if (!_damagedBuildings.ContainsKey(buildings[i]))
				{
					_damagedBuildings.Add(buildings[i], Utilities.DISTRICT_STONE_PRODUCTION);
				}
			}

			_stoneDamaged = damagedUpgradesStone > 0;

			buildings = DistrictService.GetDamagedUpgrades(Utilities.DISTRICT_TIMBER_PRODUCTION);

			int damagedUpgradesTimber = buildings.Count * 10;
			damagedUpgrades += damagedUpgradesTimber;

			for (int i = 0; i < buildings.Count; i++)
			{
				if (!_damagedBuildings.ContainsKey(buildings[i]))
				{
					_damagedBuildings.Add(buildings[i], Utilities.DISTRICT_TIMBER_PRODUCTION);
				}
			}

			_timberDamaged = damagedUpgradesTimber > 0;

			buildings = DistrictService.GetDamagedUpgrades(Utilities.DISTRICT_ORE_PRODUCTION);

			int damagedUpgradesOre = buildings.Count * 10;
			damagedUpgrades += damagedUpgradesOre;

			for (int i = 0; i < buildings.Count; i++)
			{
				if (!_damagedBuildings.ContainsKey(buildings[i]))
				{
					_damagedBuildings.Add(buildings[i], Utilities.DISTRICT_ORE_PRODUCTION);
				}
			}

			_oreDamaged = damagedUpgradesOre > 0;

			buildings = DistrictService.GetDamagedUpgrades(Utilities.DISTRICT_KEEP);

			int damagedUpgradesKeep = buildings.Count * 10;
			damagedUpgrades += damagedUpgradesKeep;

			for (int i = 0; i < buildings.Count; i++)
			{
				if (!_damagedBuildings.ContainsKey(buildings[i]))
				{
					_damagedBuildings.Add(buildings[i], Utilities.DISTRICT_KEEP);
				}
			}

			_keepDamaged = damagedUpgradesKeep > 0;


			// These flags go to the panel as is; the loop below queries wall state again to work
			// out costs.
			bool damagedWallsFood = !DistrictService.IsWallOnline(Utilities.DISTRICT_FOOD_PRODUCTION);
			bool damagedWallsStone = !DistrictService.IsWallOnline(Utilities.DISTRICT_STONE_PRODUCTION);
			bool damagedWallsTimber = !DistrictService.IsWallOnline(Utilities.DISTRICT_TIMBER_PRODUCTION);
			bool damagedWallsOre = !DistrictService.IsWallOnline(Utilities.DISTRICT_ORE_PRODUCTION);
			bool damagedWallsKeep = !DistrictService.IsWallOnline(Utilities.DISTRICT_KEEP);

			int stoneCost = 0;
			int timberCost = 0;

			//Walls:
			foreach (string districtId in districtIDs)
			{
				if (!DistrictService.IsWallOnline(districtId))
				{
					List<string> wallIds = new List<string>();
					List<string> builtUpgrades = DistrictService.GetBuiltUpgrades(districtId, true);
					foreach (string upgradeId in builtUpgrades)
					{
						// Matching ignores case, so any built upgrade id containing "wall" in any
						// casing counts as a wall.
						if (upgradeId.ToLower().Contains("wall"))
						{
							wallIds.Add(upgradeId);
						}
					}

					if (wallIds.Count > 0)
					{
						// Turns out there should only be one wall... so this code is slightly redundant: Locate the wall with the highest id:
						wallIds.Sort();
						// After sorting, the last element is the highest id, and that one is the
						// wall whose cost is charged.
						string wallId = wallIds[wallIds.Count - 1];

						if (!_damagedWallIds.Contains(wallId))
						{

							if (wallIds.Count > 1)
							{
								// However we should note more than one wall:
								string previousWallId = wallIds[wallIds.Count - 2];

								// Only the id directly below the new one is dropped from tracking,
								// along with its entry in _damagedBuildings.
								if (_damagedWallIds.Contains(previousWallId))
								{
									_damagedWallIds.Remove(previousWallId);
									_damagedBuildings.Remove(previousWallId);
								}
							}

							_damagedWallIds.Add(wallId);
							_damagedBuildings.Add(wallId, districtId);
						}

						// Wall repair costs a fortieth of the wall's build cost, using integer
						// division: 1000 stone gives 25, and anything under 40 gives 0.
						stoneCost += DistrictService.GetUpgrade(districtId, wallId).StoneCost / 40;
						timberCost += DistrictService.GetUpgrade(districtId, wallId).TimberCost / 40;

					}
				}
			}

			// The damaged-upgrade total goes in the first bundle slot, and wall stone and timber
			// costs go in the third and fourth slots of a separate bundle.
			_districtsBundle = new ResourceBundle(damagedUpgrades, 0,0,0,0,0);
			_wallsBundle = new ResourceBundle(0,0,stoneCost, timberCost,0,0);


			_ui.UpdateDistrictsAndWalls(_foodDamaged, damagedWallsFood, _stoneDamaged, damagedWallsStone, _timberDamaged, damagedWallsTimber, _oreDamaged,
				damagedWallsOre, _keepDamaged, damagedWallsKeep, _districtsBundle, _wallsBundle, SettlementService.GetCurrentResources());
			
			UpdateProduction();
		}

		protected virtual void HandleRepairResponse(Event evt)
		{
		}

		private void UpdateProduction()
		{
			// Arguments run timber, stone, ore, food, and each group is total produced (cast to
			// int), cap, rate and damage flag, so the order must match UpdateProductionDetails.
			_ui.UpdateProductionDetails((int)_timberProducer.GetTotalProduced(),
				                                               _timberProducer.GetTotalCap(),
				_timberProducer.GetItemProductionRate(),
				                                               _timberDamaged,
																(int)_stoneProducer.GetTotalProduced(),
				                                               _stoneProducer.GetTotalCap(),
																_stoneProducer.GetItemProductionRate(),
				                                               _stoneDamaged,
				(int)_oreProducer.GetTotalProduced(),
				                                               _oreProducer.GetTotalCap(),
																_oreProducer.GetItemProductionRate(),
				                                               _oreDamaged,
				(int)_foodProducer.GetTotalProduced(),
				                                               _foodProducer.GetTotalCap(),
				_foodProducer.GetItemProductionRate(),
				                                               _foodDamaged);
		
		}


		public void CollectAll()
		{
			// Marks with value 1 each production district that has produced items waiting; the
			// keep is never included.
			Dictionary<string, int> productionDistricts = new Dictionary<string, int>();
			if (_foodProducer.GetProducedItems() > 0)
			{
				productionDistricts.Add(Utilities.DISTRICT_FOOD_PRODUCTION, 1);
			}
			if (_stoneProducer.GetProducedItems() > 0)
			{
				productionDistricts.Add(Utilities.DISTRICT_STONE_PRODUCTION, 1);
			}
			if (_timberProducer.GetProducedItems() > 0)
			{
				productionDistricts.Add(Utilities.DISTRICT_TIMBER_PRODUCTION, 1);
			}
			if (_oreProducer.GetProducedItems() > 0)
			{
				productionDistricts.Add(Utilities.DISTRICT_ORE_PRODUCTION, 1);
			}

			// No HarvestEvent is sent when nothing is ready to collect.
			if (productionDistricts.Count > 0)
			{

				Dispatch(new HarvestEvent(productionDistricts));
			}
		}


		public void RepairBuildings()
		{
			SettlementService.RepairAllBuildings();
			PeriodicUpdate();
		}

		public void RepairWalls()
		{
			SettlementService.RepairAllWalls();
			PeriodicUpdate();
		}


	}
}
