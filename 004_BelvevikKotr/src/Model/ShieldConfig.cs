/*
 * Holds the list of shield levels parsed from "shield_levels" and finds one by its ID.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
	public class ShieldConfig 
	{
		public ShieldConfig()
		{
			ShieldLevels = new List<ShieldLevel>();
		}

		public List<ShieldLevel> ShieldLevels { get; private set; }

		public static ShieldConfig FromJson(JsonNode json)
		{
			var shieldConfig = new ShieldConfig();
			
			foreach (JsonNode shieldLevel in json["shield_levels"].list)
			{
				shieldConfig.ShieldLevels.Add(ShieldLevel.FromJson(shieldLevel));
			}
			
			return shieldConfig;
		}

		/// <summary>
		/// Searches the list in order and returns the first level with that ID, or null when none
		/// matches.
		/// </summary>
		public ShieldLevel GetLevelById(int id)
		{
			foreach (ShieldLevel item in ShieldLevels)
			{
				if (item.ID == id)
				{
					return item;
				}
			}
			
			return null;
		}
	}
	
	/// <summary>
	/// Only ID and InitialDuration can be read. The active duration and resource percentage are
	/// stored through private write-only setters, so only code in this class, such as FromJson, can
	/// fill them.
	/// </summary>
	public class ShieldLevel
	{
		private int activeDuration;
		private float resourcePct;

		private ShieldLevel()
		{ }
		
		public int ID { get; private set; }
		
		public int InitialDuration { get; private set; }
		
		private int ActiveDuration
		{
			set { this.activeDuration = value; }
		}
		
		private float ResourcePct
		{
			set { this.resourcePct = value; }
		}
		
		/// <summary>
		/// The private constructor and setters can be used here because the object initializer runs
		/// inside ShieldLevel.
		/// </summary>
		public static ShieldLevel FromJson(JsonNode obj)
		{
			return new ShieldLevel()
			{
				ID = obj["id"].i,
				InitialDuration = obj["initial_duration"].i,
				ActiveDuration = obj["active_duration"].i,
				ResourcePct = obj["resource_pct"].f
			};
		}
	}
}
