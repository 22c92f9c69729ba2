/*
 * Static definition of a commander type parsed from JSON: its id, cost, starting level, the
 * platforms it is offered on and its per-unit troop attack bonuses. A missing platform field
 * defaults to CROSS.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// This is a static configuration of a Commander type.
	/// </summary>
    public class CommanderSpec
	{
        public CommanderSpec()
		{
		}
		
		public int Id
        {
			get;
			protected set;
		}
				
		public int Cost
        {
			get;
			protected set;
		}
		
		public int InitialLevel
        {
			get;
			protected set;
		}

        /// <summary>
        /// CommanderData.CalculateStats uses the first entry whose UnitId matches a slot's unit.
        /// </summary>
        public List<TroopBonus> TroopAttackBonuses
        {
            get;
            private set;
        }

        public Platform AvailablePlatform
        {
            get;
            protected set;
        }

        /// <summary>
        /// Values are bit flags, so ALL (7) is CROSS, ANDROID and IOS combined.
        /// </summary>
        public enum Platform
        {
            CROSS = 1,
            ANDROID = 2,
            IOS = 4,
            ALL = 7
        }

		public static CommanderSpec FromJson(JsonNode json)
		{
			CommanderSpec spec = new CommanderSpec();
			spec.Id = json.GetField("id").i;
			spec.Cost = json.GetField("cost").i;
			spec.InitialLevel = json.GetField("level").i;
            if (json.HasField("platform"))
            {
                // Enum.Parse accepts a member name such as "IOS" or a number such as "6" (ANDROID
                // and IOS together); an unknown name throws.
                spec.AvailablePlatform = (Platform)Enum.Parse(typeof(Platform), json.GetField("platform").str);
            }
            else
            {
                spec.AvailablePlatform = Platform.CROSS;
            }

			List<TroopBonus> bonuses = new List<TroopBonus>();
			var jsonTroopBonuses = json.GetField("troop_bonuses").list;
			foreach (JsonNode bonus in jsonTroopBonuses)
			{
				bonuses.Add(TroopBonus.FromJson(bonus));
			}
			
			spec.TroopAttackBonuses = bonuses;
			
			return spec;
		}
    }
}
