using Belvevik.Kotr.View.Mediators;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
	/// <summary>
	/// Builds the tech tree screen from the district service: the tree of the district given at
	/// construction, and again for each district the player picks.
	/// </summary>
	public class TechTreeMediator : BaseMediator
	{
		private TechTree _ui;

		public TechTreeMediator(TechTree ui, string districtId)
		{
			_ui = ui;
			CreateTree(districtId);
		}

		public void CreateTree(string districtId)
		{
			_ui.SetAll(DistrictService.GetTree(districtId));
		}
	}
}
