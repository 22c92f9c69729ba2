/*
 * Describes an upgrade: the assets to show, its scaffolding and plot assets, assets to hide
 * grouped by key, an icon position and a flag that forces the upgrade icon. FromJson checks the
 * required arrays and icon coordinates. It parses each asset entry with AssetConfig.FromJson,
 * passing the upgrade's name as the parent, and builds the hide map from slash-separated names.
 */
#define DEBUG
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.Utility;
namespace Belvevik.Kotr.Services.ClientConfig
{
	public class UpgradeConfig
	{
		
		public UpgradeConfig(string name, List<AssetConfig> assets, List<AssetConfig> scaffoldAssets, List<AssetConfig> plotAssets, Dictionary<string, List<string>> hideAssets, int iconPositionX, int iconPositionY, bool forceUpgradeIcon)
		{
			Name = name;
			AssetsToShow = assets;
			ScaffoldAssets = scaffoldAssets;
			PlotAssets = plotAssets;
			AssetsToHide = hideAssets;
			IconPositionX = iconPositionX;
			IconPositionY = iconPositionY;
			ForceUpgradeIcon = forceUpgradeIcon;
		}
		/// <summary>
		/// Name has a public setter, unlike the other properties, but ClientConfig uses it as the
		/// dictionary key at parse time, so changing it later does not rekey ClientConfig.Upgrades.
		/// </summary>
		public string Name { get; set; }
		public List<AssetConfig> AssetsToShow { get; protected set; }
		public List<AssetConfig> ScaffoldAssets { get; protected set; }
		public List<AssetConfig> PlotAssets { get; protected set; }
		
		/// <summary>
		/// Maps the piece of a hide name before the slash to every piece that followed it under
		/// that key.
		/// </summary>
		public Dictionary<string, List<string>> AssetsToHide { get; protected set; }

		public int IconPositionX { get; protected set; }
		public int IconPositionY { get; protected set; }
		
		public bool ForceUpgradeIcon { get; protected set; }
		
		public static UpgradeConfig FromJson(JsonNode json)
		{
			string name = json.GetField("name").str;
			Utilities.Assert(name != null);
			Utilities.Assert(json.HasField("show"));
			JsonNode list = json.GetField("show");
			Utilities.Assert(list.type == JsonNode.Type.ARRAY);
			JsonNode sList = json.GetField("scaffolding");
			Utilities.Assert(sList.type == JsonNode.Type.ARRAY);
			JsonNode pList = json.GetField("plot");
			Utilities.Assert(pList.type == JsonNode.Type.ARRAY);
			
			Utilities.Assert(json.HasField("icon_x"));
			int iconX = (int)json.GetField("icon_x").n;
			Utilities.Assert(json.HasField("icon_y"));
			int iconY = (int)json.GetField("icon_y").n;

			List<AssetConfig> showList = new List<AssetConfig>();
			// Every show entry is parsed, so each must carry the fields that AssetConfig.FromJson
			// checks.
			for(int i = 0; i < list.list.Count; i ++)
			{
				AssetConfig cfg = AssetConfig.FromJson((JsonNode)list.list[i], name);
				showList.Add(cfg);
			}

			List<AssetConfig> scaffoldList = new List<AssetConfig>();
			for(int i = 0; i < sList.list.Count; i ++)
			{
				// Scaffolding and plot entries without a type field are skipped rather than
				// parsed.
				if(((JsonNode)sList.list[i]).HasField("type"))
				{
					AssetConfig cfg = AssetConfig.FromJson((JsonNode)sList.list[i], name);
					scaffoldList.Add(cfg);
				}
			}

			List<AssetConfig> plotList = new List<AssetConfig>();
			for(int i = 0; i < pList.list.Count; i ++)
			{
				if(((JsonNode)pList.list[i]).HasField("type"))
				{
					AssetConfig cfg = AssetConfig.FromJson((JsonNode)pList.list[i], name);
					plotList.Add(cfg);
				}
			}

			Dictionary<string, List<string>> hideList = new Dictionary<string, List<string>>();
			
			if(json.HasField("hide"))
			{
				JsonNode hList = json.GetField("hide");
				Utilities.Assert(hList.type == JsonNode.Type.ARRAY);
				char[] sep = { '/' };
				for(int i = 0; i < hList.list.Count; i++)
				{
					// Splits on '/' and drops empty pieces, so "a/b" and "a//b" both give key a
					// and value b. Pieces after the second are ignored, and a name with fewer than
					// two pieces makes hide[1] throw.
					string[] hide = ((JsonNode)hList.list[i]).GetField("name").str.Split(sep, System.StringSplitOptions.RemoveEmptyEntries);
					// A repeated key appends to the existing list, so "a/b" and "a/c" give a → [b,
					// c].
					if (hideList.ContainsKey(hide[0]))
						hideList[hide[0]].Add(hide[1]);
					else {
						List<string> newStrList = new List<string>();
						newStrList.Add(hide[1]);
						hideList.Add(hide[0], newStrList);
					}
				}
			}

			// forceUpgradeIcon is optional and defaults to false.
			bool forceUpgradeIconNode = false; 
			if (json.HasField("forceUpgradeIcon")) {
				forceUpgradeIconNode = json.GetField("forceUpgradeIcon").b;
			}
			return new UpgradeConfig(name, showList, scaffoldList, plotList, hideList, iconX, iconY, forceUpgradeIconNode);
		}
	}
}
