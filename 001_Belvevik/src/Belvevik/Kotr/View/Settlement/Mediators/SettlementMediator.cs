using System.Collections.Generic;
using Belvevik.Kotr.View.Shared.Mediators;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
	/// <summary>
	/// Mediator of the settlement scene: on each model update it hands the settlement the upgrades
	/// of every district, built and pending, so their visuals and progress bars follow the model.
	/// </summary>
	public class SettlementMediator : BaseSceneMediator
	{
		/// <summary>
		/// One upgrade of a district; a pending one is under construction, and a research is a level
		/// of an upgrade.
		/// </summary>
		public class UpgradeHolder
		{
			public bool isPending;
			public bool isResearch;
			public string districtID;
			public string upgradeID;
		}

		private SettlementManager _ui;

		private bool _high;
		private bool _mid;

		public SettlementMediator(SettlementManager ui) : base()
		{
			_ui = ui;
			RegisterEvents();
			UpdateUpgrades();
		}

		protected override void ModelUpdated()
		{
			UpdateUpgrades();
		}

		/// <summary>
		/// A testing switch: high shows every upgrade of each district as built, mid the built and
		/// unlocked ones, and neither the real state.
		/// </summary>
		public void HandleHighMediumRealSetting(bool high, bool mid)
		{
			_high = high;
			_mid = mid;
			UpdateUpgrades();
		}

		private void UpdateUpgrades()
		{
			List<UpgradeHolder> upgrades = new List<UpgradeHolder>();
			foreach (string districtId in SettlementService.GetDistrictList())
			{
				List<string> built = new List<string>(DistrictService.GetBuiltUpgrades(districtId));
				if (_high || _mid)
				{
					built.AddRange(DistrictService.GetUnlockedUpgrades(districtId));
				}
				if (_high)
				{
					built.AddRange(DistrictService.GetLockedUpgrades(districtId));
				}
				foreach (string upgradeId in built)
				{
					upgrades.Add(NewHolder(false, districtId, upgradeId));
				}
				foreach (string upgradeId in DistrictService.GetActiveUpgradeIds(districtId))
				{
					upgrades.Add(NewHolder(true, districtId, upgradeId));
				}
			}
			_ui.CheckUpgrades(upgrades);
		}

		private UpgradeHolder NewHolder(bool isPending, string districtId, string upgradeId)
		{
			UpgradeHolder holder = new UpgradeHolder();
			holder.isPending = isPending;
			holder.isResearch = DistrictService.IsUpgradeLevel(districtId, upgradeId);
			holder.districtID = districtId;
			holder.upgradeID = upgradeId;
			return holder;
		}
	}
}
