/*
 * Requests a battle against a target user, sending the attacking commander, the chosen districts
 * and a travel path.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Model.WorldMap;
	using Belvevik.RoboPuppy;
	using System.Collections.Generic;

	public class CreateBattleEvent : Event
	{
		public int CommanderId
		{
			get;
			protected set;
		}

		public Belvevik.Kotr.Model.WorldMap.TravelPath Path
		{
			get;
			protected set;
		}

		public List<string> SelectedDistricts
		{
			get;
			protected set;
		}

		public string TargetUserId
		{
			get;
			protected set;
		}

		/// <summary>
		/// The district list and the path are stored as given, not copied, so changes the caller
		/// makes to them afterwards show up in the event.
		/// </summary>
		public CreateBattleEvent(string targetUserId, int commanderId, List<string> selectedDistricts, Belvevik.Kotr.Model.WorldMap.TravelPath path) : base("CREATE_BATTLE")
		{
			this.TargetUserId = targetUserId;
			this.CommanderId = commanderId;
			this.SelectedDistricts = selectedDistricts;
			this.Path = path;
		}
	}
}
