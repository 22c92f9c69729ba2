using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;
using UnityEngine;
using Xunit;
using Grid = Belvevik.Kotr.Model.WorldMap.Grid;

namespace Belvevik.Tests
{
	/// <summary>Area D (world map): the shield panel's job and the route finding armies march by.</summary>
	[Collection("Engine")]
	public class WorldMapTests : IClassFixture<NetworkFixture>
	{
		readonly NetworkFixture _net;

		public WorldMapTests(NetworkFixture net) { _net = net; }

		/// <summary>A 6x5 realm at the map's origin with blocking tiles at the given cells.</summary>
		static Grid Realm(params (int x, int y)[] blocked)
		{
			var tiles = new SparseSquareMatrix<Tile>(10);
			foreach (var (x, y) in blocked)
			{
				tiles[x, y] = new BlockTile("B", x, y);
			}
			return new Grid(tiles, null, 6, 5, new MapPoint(0, 0), new MapPoint(0, 0), new MapPoint(6, 5));
		}

		/// <summary>The shield shows with its time left while the settlement is shielded, and hides once it has run out.</summary>
		[Fact]
		public void ShieldedPanel_ShowsTheShieldTimeLeftUntilItRunsOut()
		{
			JsonObject kingdom = _net.Servers.State.PlayerById(_net.UserId)["kingdom"].AsObject();
			kingdom["shield_expiry"] = DateTime.UtcNow.AddMinutes(119.5).ToString("s");
			_net.Sync();

			ShieldedPanel panel = new GameObject("shield").AddComponent<ShieldedPanel>();
			GameObject contracted = panel.transform.Find("_contractedShield").gameObject;
			Assert.True(contracted.activeSelf);
			Assert.StartsWith("01:59:", panel.transform.Find("_shieldTimeLabel").GetComponent<UILabel>().text);

			kingdom["shield_expiry"] = "2000-01-01T00:00:00";
			_net.Sync();
			EngineLoop.RunSeconds(1.1f);
			Assert.False(contracted.activeSelf);
			UnityEngine.Object.Destroy(panel.gameObject);
		}

		/// <summary>A route steps one tile at a time (diagonals included) around blocking tiles; the
		/// target may itself be occupied, as a kingdom or camp is.</summary>
		[Fact]
		public void PathFinder_StepsAroundBlockingTilesToAnOccupiedTarget()
		{
			var finder = new PathSystemManager();
			finder.PopulatePathfindingMatrix(Realm((2, 0), (2, 1), (2, 2), (2, 3), (4, 0)), new MapPoint(0, 0));

			PathFinderResult result = finder.FindPathBetweenTiles(new MapPoint(0, 0), new MapPoint(4, 0));

			List<PathFinderNode> nodes = result.Nodes;
			Assert.Equal((4, 0), (nodes[0].X, nodes[0].Y));
			Assert.Equal((0, 0), (nodes[nodes.Count - 1].X, nodes[nodes.Count - 1].Y));
			Assert.Contains(nodes, n => n.X == 2 && n.Y == 4);
			for (int i = 1; i < nodes.Count; i++)
			{
				Assert.Equal(1, Math.Max(Math.Abs(nodes[i].X - nodes[i - 1].X), Math.Abs(nodes[i].Y - nodes[i - 1].Y)));
			}
			Assert.Equal(nodes.Count - 1, result.Length);
		}

		/// <summary>No route is found to a walled-off tile, to a tile outside the realm, or before the realm is loaded.</summary>
		[Fact]
		public void PathFinder_FindsNoRouteWhenWalledOffOrOutsideTheRealm()
		{
			var finder = new PathSystemManager();
			Assert.Null(finder.FindPathBetweenTiles(new MapPoint(0, 0), new MapPoint(1, 1)));

			finder.PopulatePathfindingMatrix(Realm((2, 0), (2, 1), (2, 2), (2, 3), (2, 4)), new MapPoint(0, 0));
			Assert.Null(finder.FindPathBetweenTiles(new MapPoint(0, 0), new MapPoint(4, 0)));
			Assert.Null(finder.FindPathBetweenTiles(new MapPoint(0, 0), new MapPoint(9, 0)));
			Assert.NotNull(finder.FindPathBetweenTiles(new MapPoint(0, 0), new MapPoint(1, 4)));
		}
	}
}
