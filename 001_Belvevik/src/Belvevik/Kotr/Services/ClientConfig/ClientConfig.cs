/*
 * Holds the client's district and upgrade definitions, keyed by name. FromJson expects "districts"
 * and "upgrades" arrays and parses each element with DistrictConfig.FromJson or
 * UpgradeConfig.FromJson. It then hands both dictionaries to the constructor, which stores the
 * references it is given.
 */
#define DEBUG
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.Utility;
namespace Belvevik.Kotr.Services.ClientConfig
{
	public class ClientConfig
	{
		protected Dictionary<string, DistrictConfig> _districts;
		protected Dictionary<string, UpgradeConfig> _upgrades;

		public ClientConfig(Dictionary<string, DistrictConfig> district, Dictionary<string, UpgradeConfig> upgrades)
		{
			_districts = district;
			_upgrades = upgrades;
		}

		public Dictionary<string, DistrictConfig> Districts
		{
			get { return _districts; }
		}

		public Dictionary<string, UpgradeConfig> Upgrades
		{
			get { return _upgrades; }
		}

		public static ClientConfig FromJson(JsonNode json)
		{
			JsonNode districts = json.GetField("districts");
			Utilities.Assert(districts.type == JsonNode.Type.ARRAY);
			Dictionary<string, DistrictConfig> district = new Dictionary<string, DistrictConfig>();
			for(int i = 0; i < districts.list.Count; i++)
			{
				DistrictConfig cfg = DistrictConfig.FromJson((JsonNode)districts.list[i]);
				// Dictionary.Add throws on a repeated key, so two districts with the same name
				// make parsing fail.
				district.Add(cfg.Name, cfg);
			}

			JsonNode upgrades = json.GetField("upgrades");
			Utilities.Assert(upgrades.type == JsonNode.Type.ARRAY);
			Dictionary<string, UpgradeConfig> configs = new Dictionary<string, UpgradeConfig>();
			for(int i = 0; i < upgrades.list.Count; i++)
			{
				UpgradeConfig uConfig = UpgradeConfig.FromJson((JsonNode)upgrades.list[i]);
				// Upgrades are keyed by their name field, and a duplicate name fails here the same
				// way.
				configs.Add(uConfig.Name, uConfig);
			}

			return new ClientConfig(district, configs);
		}


	}
}
