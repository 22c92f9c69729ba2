using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
	/// <summary>
	/// Mediator of a producer district: besides the district's buildings it keeps the district menu's
	/// produced amount, cap and rate up to date, harvests the district from the menu's collect button
	/// and shows what a harvest brought in.
	/// </summary>
	public class ProducerDistrictMediator : DistrictMediator
	{
		private string _districtId;
		private IProducerDistrictMenu _menu;

		public ProducerDistrictMediator(DistrictMediatedUi ui, IProducerDistrictMenu menu) : base(ui)
		{
			_districtId = ui._DistrictId;
			_menu = menu;
			_menu.SetCollectButtonHandler(Harvest);
			UpdateMenu();
		}

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			AddContextHandler("HARVEST_RESPONSE", HandleHarvestResponse);
		}

		protected override void ModelUpdated()
		{
			base.ModelUpdated();
			UpdateMenu();
		}

		private void UpdateMenu()
		{
			IProducer producer = ProducerService.GetProducer(_districtId);
			_menu.SetProducedAndCap(producer.GetTotalProduced(), producer.GetTotalCap());
			_menu.SetPerHourRate(producer.GetItemProductionRate());
			_menu.SetProgress((float)producer.GetProductionProgress());
		}

		private void Harvest()
		{
			_menu.ShowHarvestEffect();
			Dictionary<string, int> districts = new Dictionary<string, int>();
			districts.Add(_districtId, 1);
			Dispatch(new HarvestEvent(districts));
		}

		/// <summary>
		/// A harvest of other districts only (or a failed one) leaves this menu as it is.
		/// </summary>
		private void HandleHarvestResponse(Event evt)
		{
			HarvestData harvested;
			if (((HarvestResponseEvent)evt).HarvestResult.TryGetValue(_districtId, out harvested))
			{
				_menu.ShowResourceGain(_districtId, harvested.Amount);
			}
		}
	}
}
