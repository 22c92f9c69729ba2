/*
 * Holds the kingdom's current resource amounts, workers, population and storage caps, plus the
 * gold purchase options for each resource type. FromJson reads the amounts and builds the caps,
 * then fills ResourcePurchaseCosts by mapping each "gold_purchase" key to a resource type.
 * ResourceQuery reads these amounts to check whether a cost can be paid.
 */
using System;
using System.Collections.Generic;

using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model
{
	public class Resources
	{
		public Resources(int gold, int silver, int food, int stone, int timber, int ore, int availableWorkers, int population, ResourceCaps caps)
		{
			this.PremiumCurrency = gold;
			this.Silver          = silver;
			this.Food            = food;
			this.Stone           = stone;
			this.Timber          = timber;
			this.Ore             = ore;
			this.AvailableWorkers   = availableWorkers;
			this.Population      = population;
			this.ResourceCaps    = caps;
		}
		
		public int PremiumCurrency { get; protected set; }
		public int Silver          { get; protected set; }
		public int Food            { get; protected set; }
		public int Stone           { get; protected set; }
		public int Timber          { get; protected set; }
		public int Ore             { get; protected set; }
		public int AvailableWorkers   { get; protected set; }
		public int Population      { get; protected set; }

		public ResourceCaps ResourceCaps { get; protected set; }

		/// <summary>
		/// Set only by FromJson; an instance built directly with the constructor leaves it null.
		/// </summary>
		public Dictionary<ResourceTypes, List<ResourcePurchaseItem>> ResourcePurchaseCosts { get; protected set; }
		
		public static Resources FromJson(JsonNode json)
		{
			int gold   = (int)json.GetField("premium_currency").n;
			int silver = (int)json.GetField("silver").n;
			int food   = (int)json.GetField("food").n;
			int stone  = (int)json.GetField("stone").n;
			// The JSON key "wood" fills Timber.
			int timber = (int)json.GetField("wood").n;
			int ore    = (int)json.GetField("ore").n;
			int population = (int)json.GetField("_population").n;
			int availableWorkers = (int)json.GetField("available_workers").n;
			
			ResourceCaps resourceCaps = ResourceCaps.FromJson(json.GetField("resource_caps"));
			
			Resources resources = new Resources(gold, silver, food, stone, timber, ore, availableWorkers, population, resourceCaps);
			
			var dict = new Dictionary<ResourceTypes, List<ResourcePurchaseItem>>();
			var purchaseItems = json.GetField("gold_purchase");
			// Each key's list becomes that resource's options, and an unknown key makes
			// GetResourceType throw, so FromJson fails. The keys "wood" and "TIMBER" both map to
			// TIMBER, so whichever comes later in iteration replaces the earlier list.
			foreach(string key in purchaseItems.keys)
			{
				var list = new List<ResourcePurchaseItem>();
				foreach(JsonNode item in purchaseItems.GetField(key).list)
					list.Add(ResourcePurchaseItem.FromJson(item));

				dict[GetResourceType(key)] = list;
			}
			resources.ResourcePurchaseCosts = dict;
			
			return resources;
		}
		
		/// <summary>
		/// Covers only the five storable resources; any other type returns 0.
		/// </summary>
		public int GetAvailableAmount(ResourceTypes resourceType)
		{
			switch(resourceType)
			{
				case ResourceTypes.FOOD:
					return Food;
				
				case ResourceTypes.ORE:
					return Ore;
				
				case ResourceTypes.SILVER:
					return Silver;
				
				case ResourceTypes.STONE:
					return Stone;
				
				case ResourceTypes.TIMBER:
					return Timber;
			}
			
			return 0;
		}

		/// <summary>
		/// Matching is case-sensitive, so "Wood" or "ORE" is rejected with an ArgumentException.
		/// </summary>
		private static ResourceTypes GetResourceType(string name)
		{
			if(name == "wood" || name == "TIMBER")
				return ResourceTypes.TIMBER;
			else if(name == "ore")
				return ResourceTypes.ORE;
			else if(name == "food")
				return ResourceTypes.FOOD;
			else if(name == "stone")
				return ResourceTypes.STONE;
			else if(name == "silver")
				return ResourceTypes.SILVER;
			
			throw new System.ArgumentException("Invalid resource type: " + name);
		}
	}
}
