using System.Linq;
using System.Text.Json.Nodes;
using Belvevik.Kotr.Model.WorldMap;
using UnityEngine;
using Xunit;
using SJ = System.Text.Json.Nodes.JsonNode;

namespace Belvevik.Tests
{
	/// <summary>Area D: the map's other targets (PvE camps, resource tiles, shrines) tapped on the map scene.</summary>
	public partial class WorldMapScreenTests
	{
		/// <summary>A tapped camp opens its attack screen, which shows the camp's army and sends the commander the bar
		/// picked; the commander's path then shows on the map.</summary>
		[Fact]
		public void AttackPveCamp_SendsTheCommanderToTheCamp()
		{
			Player["pve_targets"]["targets"] = SJ.Parse("[{\"id\":\"camp\",\"position\":{\"x\":10,\"y\":7},\"level\":1,\"resource_type\":\"ORE\"}]");
			_net.Sync();
			SendPVEAttackScreen screen = OpenTarget<SendPVEAttackScreen>(10, 7);
			Assert.Equal("50%", Prefabs.Get<UILabel>(screen, "_armyInfantry").text);
			Click(Prefabs.Get<UIEventListener>(screen, "_attackButton"));
			Reply("INITIATE_ATTACK_RESPONSE");

			SJ sent = Player["military"]["commanders"][0]["deployment_data"];
			Assert.Equal(("10:7", 1), ((string)sent["target_data"]["target_id"], (int)sent["deployment_type"]));
		}

		/// <summary>The map scene opened with a grid tile of that kind at x:y, tapped; the screen it opens.</summary>
		T OpenTarget<T>(int x, int y, string tile = null) where T : Component
		{
			if (tile != null) _net.Servers.State.MapTiles[x + ":" + y] = SJ.Parse(tile).AsObject();
			WorldMapManager map = OpenMap();
			EngineLoop.RunSeconds(2);
			map.SelectTile(new MapPoint(x, y));
			T screen = Find<T>();
			EngineLoop.RunSeconds(2);
			return screen;
		}

		const string FoodTile = "{\"type\":4,\"resource_tile\":{\"level\":1,\"rtype\":1,\"count\":100,\"collectable_amount\":0,\"production_start_time\":null}}";

		/// <summary>A free resource tile's screen sends the picked commander to hold it; the marching commander's info panel names the tile.</summary>
		[Fact]
		public void ResourceTile_SendsTheCommanderToHoldIt()
		{
			SendTileAttackScreen screen = OpenTarget<SendTileAttackScreen>(11, 8, FoodTile);
			Click(Prefabs.Get<UIEventListener>(screen, "_attackButtonEL"));
			Reply("CONQUER_RESOURCE_TILE_RESPONSE");

			Assert.Equal((_net.UserId, 1), ((string)_net.Servers.State.HeldTiles["11:8"]["user_id"], (int)_net.Servers.State.HeldTiles["11:8"]["squad_id"]));
			Assert.Equal("conquerable_tile_food", Prefabs.Get<UILabel>(InfoPanel(), "_title").text);
		}

		/// <summary>The marching commander's info panel (MapNonPlayerTargetInfo), filled from its map data.</summary>
		MapNonPlayerTargetInfo InfoPanel()
		{
			var commanders = (Belvevik.Kotr.Api.ICommanderService)_net.Context.Services.GetService(Belvevik.Kotr.Context.KotrContext.ServiceType.COMMANDER_SERVICE);
			// The service keeps a travelling commander's info from an earlier test; ask the server afresh.
			Prefabs.Get<System.Collections.IDictionary>(commanders, "CommanderInfoCache").Clear();
			Belvevik.Kotr.Api.CommanderMapData data = null;
			commanders.GetCommanderInfo(_net.UserId, 1, new Belvevik.Kotr.Utility.CallbackContainer<Belvevik.Kotr.Api.CommanderMapData>(d => data = d, () => { }));
			_net.Wait(() => data);
			MapNonPlayerTargetInfo info = Prefabs.Make<MapNonPlayerTargetInfo>();
			info.SetData(data, data.ResTile);
			return info;
		}

		/// <summary>Our own held tile's screen shows it as ours and recalls the commander holding it.</summary>
		[Fact]
		public void ResourceTile_RecallsTheCommanderHoldingIt()
		{
			_net.Servers.State.HeldTiles["11:8"] = new JsonObject { ["user_id"] = _net.UserId, ["squad_id"] = 1, ["shrine"] = false };
			SendTileAttackScreen screen = OpenTarget<SendTileAttackScreen>(11, 8, FoodTile);
			Assert.Equal("conquerable_tiles_title_owned", Prefabs.Get<UILabel>(screen, "_title").text);
			Click(Prefabs.Get<UIEventListener>(screen, "_returnButtonEL"));
			Reply("RECALL_STATIONED_SQUAD_RESPONSE");

			Assert.Empty(_net.Servers.State.HeldTiles);
		}

		const string ShrineTile = "{\"type\":9,\"conquerable_tile\":{\"cid\":\"12:9\",\"ctype\":2,\"occupy_time\":null}}";

		/// <summary>A free shrine's screen, once the shrine's info has come, sends the picked commander to hold it; its info panel names the shrine.</summary>
		[Fact]
		public void Shrine_SendsTheCommanderToHoldIt()
		{
			ShrineAttackScreen screen = OpenTarget<ShrineAttackScreen>(12, 9, ShrineTile);
			_net.Wait(() => Prefabs.Get<Belvevik.Kotr.Model.Info.ShrineInfo>(screen, "_shrineInfo"));
			EngineLoop.RunSeconds(2);
			Click(Prefabs.Get<UINetworkImageButton>(screen, "_tileAttackButton"));
			Reply("CONQUER_SHRINE_TILE_RESPONSE");

			Assert.Equal((_net.UserId, 1), ((string)_net.Servers.State.HeldTiles["12:9"]["user_id"], (int)_net.Servers.State.HeldTiles["12:9"]["squad_id"]));
			Assert.Equal("shrine_title_0", Prefabs.Get<UILabel>(InfoPanel(), "_title").text);
		}

		/// <summary>A shrine entry that comes without its tile data is left empty, and the rest of the region loads.</summary>
		[Fact]
		public void Shrine_WithoutItsTileDataLeavesTheRegionLoading()
		{
			_net.Servers.State.MapTiles["13:9"] = new JsonObject { ["type"] = 9 };
			Assert.NotNull(OpenTarget<ShrineAttackScreen>(12, 9, ShrineTile));
		}

		/// <summary>Our own shrine's screen shows the commander holding it and recalls it.</summary>
		[Fact]
		public void Shrine_RecallsTheCommanderHoldingIt()
		{
			_net.Servers.State.HeldTiles["12:9"] = new JsonObject { ["user_id"] = _net.UserId, ["squad_id"] = 1, ["shrine"] = true };
			ShrineAttackScreen screen = OpenTarget<ShrineAttackScreen>(12, 9, ShrineTile);
			Assert.True(Prefabs.Get<GameObject>(screen, "_mine").activeSelf);
			Click(Prefabs.Get<UIEventListener>(screen, "_returnButtonEL"));
			Reply("RECALL_STATIONED_SQUAD_RESPONSE");

			Assert.Empty(_net.Servers.State.HeldTiles);
		}
	}
}
