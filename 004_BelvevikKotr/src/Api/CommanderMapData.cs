/*
 * Bundles one commander with the alliance, kingdom, resource tile, shrine and shrine buffs shown
 * alongside it on the world map. Only the commander is set at construction; the rest start null
 * until code in this assembly assigns them.
 */
namespace Belvevik.Kotr.Api
{
	using Belvevik.Kotr;
	using Belvevik.Kotr.Api;
	using Belvevik.Kotr.Controller;
	using Belvevik.Kotr.Context;
	using Belvevik.Kotr.Context.Events;
	using Belvevik.Kotr.Context.Events.Battle;
	using Belvevik.Kotr.Context.Events.Info;
	using Belvevik.Kotr.Model;
	using Belvevik.Kotr.Model.Buffs;
	using Belvevik.Kotr.Model.Info;
	using Belvevik.Kotr.Model.KingdomInfo;
	using Belvevik.Kotr.Model.ResourceTiles;
	using Belvevik.Kotr.Model.WorldMap;
	using System.Collections.Generic;

	public class CommanderMapData
	{
		public AllianceInfo Alliance
		{
			get;
			internal set;
		}

		public Belvevik.Kotr.Model.CommanderInfo Commander
		{
			get;
			private set;
		}

		public Belvevik.Kotr.Model.KingdomInfo.KingdomInfo Kingdom
		{
			get;
			internal set;
		}

		public ResourceTile ResTile
		{
			get;
			internal set;
		}

		/// <summary>
		/// Internal, so only this assembly creates instances; Commander has a private setter, so
		/// this is the one place it is assigned.
		/// </summary>
		internal CommanderMapData(Belvevik.Kotr.Model.CommanderInfo commander)
		{
			this.Commander = commander;
		}

		public ShrineInfo Shrine
		{
			get;
			internal set;
		}

		public List<Buff> ShrineBuffs
		{
			get;
			internal set;
		}
	}
}
