/*
 * Exercises game rules on data from KotrSetup.SyncJson against the shared clock: producer counts
 * over time, resource checks, commander levels by experience, gold cost and progress of pending
 * tasks, the sparse matrix, and date parsing and span printing. Tests that move KotrClock.Now set
 * it back in a finally block, so later tests in the Engine collection see the starting time.
 */
using System;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Newtonsoft.Json;
using Xunit;

namespace Belvevik.Tests
{
	[Collection("Engine")]
	public class KotrRulesTests
	{
		[Fact]
		public void ProducerCountsUpToItsCapAndQueriesCompareWithResources()
		{
			JsonNode sync = KotrSetup.SyncJson();
			KotrClock clock = KotrSetup.Clock;
			var farm = (ContinuousProducer)Districts.FromJson(sync["districts"]).getDistrict("FARM");
			DateTime start = clock.Now;
			try
			{
				clock.Now = start.AddSeconds(5);
				// Five seconds in, the farm reads 15; a minute in, it reads 20, the ItemCap the
				// sync data gives it.
				Assert.Equal(15, farm.ItemCount);
				clock.Now = start.AddMinutes(1);
				Assert.Equal(20, farm.ItemCount);
			}
			finally
			{
				clock.Now = start;
			}

			Resources res = Resources.FromJson(sync["resources"]);
			Assert.Equal(50, res.GetAvailableAmount(ResourceTypes.TIMBER));
			Assert.Equal(0, res.GetAvailableAmount(ResourceTypes.WORKER));
			Assert.True(new ResourceQuery(res, 100, 60, 300, 40, 50, 7).RequirementsMet);
			// Raising the last argument from 7 to 8 makes the query fail, while HasFood stays
			// true.
			var short1 = new ResourceQuery(res, 100, 60, 300, 40, 50, 8);
			Assert.False(short1.RequirementsMet);
			Assert.True(short1.HasFood);
		}

		[Fact]
		public void CommanderLevelsFollowExperienceAndSpeedupsCostPerMinute()
		{
			// The list holds a null between levels 2 and 3, and the lookups below still find level
			// 3.
			var levels = CommanderLevels.FromJson(new JsonNode("{\"l\":[" +
				"{\"id\":1,\"slots\":1,\"army_points\":10,\"required_xp\":0,\"troop_restrictions\":[]}," +
				"{\"id\":2,\"slots\":2,\"army_points\":20,\"required_xp\":100,\"troop_restrictions\":[]},null," +
				"{\"id\":3,\"slots\":3,\"army_points\":30,\"required_xp\":250,\"troop_restrictions\":[4]}]}")["l"]);
			// 150 xp lies between 100 and 250, so it gives level 2 with 3 next; 900 is past the
			// last level, so there is no next one, and -1 is below level 1's 0 and gives none.
			Assert.Equal(2, levels.GetLevelForExp(150).Id);
			Assert.Equal(3, levels.GetNextLevelForExp(150).Id);
			Assert.Equal(3, levels.GetLevelForExp(900).Id);
			Assert.Null(levels.GetNextLevelForExp(900));
			Assert.Null(levels.GetLevelForExp(-1));

			// 15 s left of a 60 s task: a quarter minute at 10 gold a minute, rounded up.
			_ = KotrSetup.Context;
			JsonNode tasks = KotrSetup.SyncJson()["pending_tasks"];
			var task = PendingTask.FromJson(new JsonNode("{\"task_id\":1,\"item_id\":0,\"item_count\":1,\"district_name\":\"FARM\",\"duration\":60,\"start_time\":\"2020-01-01T11:59:15Z\"}"));
			// Started 11:59:15 for 60 s, the task ends at 12:00:15, so at noon 15 s are left: 0.25
			// min × 10 gold = 2.5, rounded up to 3.
			Assert.Equal(3, new QueueItem(task, 10f).GoldCompletionCost);
			Assert.Equal(0, new QueueItem(PendingTask.FromJson(tasks["3:1"]), 10f).GoldCompletionCost);
		}

		[Fact]
		public void PendingTaskProgressRunsFromZeroToOne()
		{
			// 15 s left of a 60 s task: three quarters done.
			_ = KotrSetup.Context;
			var task = PendingTask.FromJson(new JsonNode("{\"task_id\":1,\"item_id\":0,\"item_count\":1,\"district_name\":\"FARM\",\"duration\":60,\"start_time\":\"2020-01-01T11:59:15Z\"}"));
			// 45 of 60 seconds have passed, giving 0.75, checked to 3 decimal places.
			Assert.Equal(0.75f, task.Progress, 3);
		}

		[Fact]
		public void SparseMatrixKeepsOneCellPerPosition()
		{
			// Overwriting a cell replaces its value and enumeration visits only the cells that
			// were set: two here, in a 10 by 10 matrix.
			var m = new SparseSquareMatrix<string>(10);
			m[2, 3] = "a";
			m[2, 3] = "b";
			m[4, 0] = "c";
			Assert.Equal("b", m[2, 3]);
			// Writing [2, 3] leaves [3, 2] empty: positions are not mirrored.
			Assert.Null(m[3, 2]);
			int cells = 0;
			foreach (object cell in m) cells++;
			Assert.Equal(2, cells);
		}

		[Fact]
		public void DatesParseThroughTheContextFactoryAndSpansPrintByUnit()
		{
			_ = KotrSetup.Context;
			// Dates must reach the converter as text, so Newtonsoft's own date parsing is off.
			var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, Converters = { new CustomDateTimeConverter() } };
			var dt = JsonConvert.DeserializeObject<CustomDateTime>("\"2020-01-01T12:00:05Z\"", settings);
			CustomTimeSpan span = dt - KotrSetup.Clock.Parse("2020-01-01T12:00:00Z");
			// 12:00:05 minus 12:00:00 is 5000 ms, printed as minutes and seconds only.
			Assert.Equal(5000, span.TotalMilliseconds);
			Assert.Equal("0m 5s", span.ToString());
			// 90000000 ms is 25 hours, so it prints as 1 day and 1 hour.
			Assert.Equal("1d 1h 0m 0s", CustomTimeSpan.FromMilliseconds(90000000).ToString());
			Assert.True(dt > CustomDateTime.MinValue);
		}
	}
}
