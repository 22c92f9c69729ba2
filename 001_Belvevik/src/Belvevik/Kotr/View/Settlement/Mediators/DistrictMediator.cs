using System.Collections.Generic;
using Belvevik.Kotr.View.Mediators;
using UnityEngine;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
	/// <summary>
	/// Mediator of one district of the settlement: lists the district's buildings for its overlay
	/// buttons, refreshes them on each model update and starts upgrades.
	/// </summary>
	public class DistrictMediator : BaseMediator
	{
		/// <summary>
		/// A building of the district; position is where its overlay button is placed.
		/// </summary>
		public class BuildingStatus
		{
			public string ID;
			public Vector3 position;
			public bool IsBuilt;
			public bool IsUpgrading;
		}

		private DistrictMediatedUi _ui;

		public DistrictMediator(DistrictMediatedUi ui)
		{
			_ui = ui;
			RegisterEvents();
		}

		protected override void ModelUpdated()
		{
			_ui.UpdateCards();
		}

		/// <summary>
		/// The built upgrades first, then the unlocked ones that can be built next.
		/// </summary>
		public List<BuildingStatus> GetBuildingInfo()
		{
			List<BuildingStatus> buildings = new List<BuildingStatus>();
			foreach (string upgradeId in DistrictService.GetBuiltUpgrades(_ui._DistrictId))
			{
				buildings.Add(NewStatus(upgradeId, true));
			}
			foreach (string upgradeId in DistrictService.GetUnlockedUpgrades(_ui._DistrictId))
			{
				buildings.Add(NewStatus(upgradeId, false));
			}
			return buildings;
		}

		public void SendUpgradeEvent(string districtId, string upgradeId)
		{
			DistrictService.UpgradeDistrict(districtId, upgradeId);
		}

		private BuildingStatus NewStatus(string upgradeId, bool isBuilt)
		{
			BuildingStatus status = new BuildingStatus();
			status.ID = upgradeId;
			status.IsBuilt = isBuilt;
			status.IsUpgrading = DistrictService.GetActiveUpgrade(_ui._DistrictId, upgradeId) != null;
			return status;
		}
	}
}
