/*
 * Feeds whole server replies through KotrReplyProbe and checks what reaches the shared
 * KotrContext: a sync reply fills each part of the model checked here, raises the recorded events
 * and updates the services, while error replies turn into error events. KotrSetup.Record is given
 * the event types whose events should be collected into seen.
 */
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Events.Battle;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.RoboPuppy;
using Xunit;

namespace Belvevik.Tests
{
	/// <summary>
	/// Tests in the Engine collection run one at a time under xUnit, since they share static
	/// context state.
	/// </summary>
	[Collection("Engine")]
	public class KotrModelTests
	{
		[Fact]
		public void SyncReplyFillsTheModelAndRefreshesTheServices()
		{
			KotrContext ctx = KotrSetup.Context;
			List<Event> seen = KotrSetup.Record("GET_ADDITIONAL_REPORT_DATA");
			var probe = new KotrReplyProbe();

			probe.Reply(KotrSetup.SyncJson().print());

			Assert.Equal(new[] { false }, probe.Replies);
			KotrModel model = ctx.Model;
			Assert.Equal("Northhold", model.Kingdom.Name);
			Assert.Equal(3, model.Kingdom.Level);
			Assert.Equal(new MapPoint(12, -4), model.Kingdom.Location);
			Assert.Null(model.Kingdom.Alliance);

			Assert.Equal(2, model.Districts.DistrictDict.Count);
			Assert.Equal(20, Assert.IsType<ContinuousProducer>(model.Districts.getDistrict("FARM")).ItemCap);

			Assert.Equal(300, model.Resources.Food);
			Assert.Equal(800, model.Resources.ResourceCaps.Timber);
			Assert.Equal(50, model.Resources.ResourcePurchaseCosts[ResourceTypes.FOOD][0].PercentageCapacity);

			Assert.Equal(25, model.Military.TroopPool.Single(u => u.Id == 4).Count);
			Assert.Equal(new[] { 3, 8 }, model.Military.AvailableEquipment);
			Assert.Equal(new MapPoint(3, 4), model.Targets.TargetList.Single().Position);

			Assert.Single(model.PendingTasks.Upgrades);
			Assert.Equal(5, model.PendingTasks.MilitaryRecruitment.Single().ItemCount);
			Assert.Equal("pb1", model.PendingBattles.Battles.Single().Id);

			// The battle results arrive wrapped in a GetAdditionalDataEvent, the single event
			// recorded for GET_ADDITIONAL_REPORT_DATA.
			var results = (GetBattleResultsResponseEvent)((GetAdditionalDataEvent)seen.Single()).WrappedEvent;
			var result = results.BattleResults.Results.Single();
			Assert.True(result.IsPve);
			Assert.Equal(20, result.Spoils.Food);

			Notification note = model.NotificationProcessor._notifications.Last();
			Assert.Equal("level_up", note.Id);
			Assert.Equal("3", note.Attributes["level"]);

			// MODEL_UPDATE runs the ServiceController, which hands the new model to every service.
			var settlement = (ISettlementService)ctx.Services.GetService(KotrContext.ServiceType.SETTLEMENT_SERVICE);
			// The same instance, not an equal copy: after the update the service returns the
			// model's own resources.
			Assert.Same(model.Resources, settlement.GetCurrentResources());
		}

		[Fact]
		public void ErrorRepliesBecomeErrorEventsAndLeaveTheModel()
		{
			KotrContext ctx = KotrSetup.Context;
			List<Event> seen = KotrSetup.Record("ERROR_RESPONSE", "NETWORK_ERROR");
			var probe = new KotrReplyProbe();

			probe.Reply("{\"errors\":[{\"code\":12,\"type\":\"battle\"}],\"resources\":{}}");
			// A reply given with a status line becomes NETWORK_ERROR, and its notification message
			// is that status line rather than the body's msg.
			probe.Reply("{\"errors\":[{\"msg\":\"Failed to communicate with server.\",\"type\":\"general\"}]}", "503 Service Unavailable");
			probe.Reply("<html>bad gateway</html>");

			// Three replies leave only two entries: the HTML reply still raises an event, the last
			// one in seen, but adds nothing to Replies.
			Assert.Equal(new[] { true, true }, probe.Replies);
			Assert.Equal(new[] { "ERROR_RESPONSE", "NETWORK_ERROR", "ERROR_RESPONSE" }, seen.Select(e => e.Type));
			KOTRError error = ((GenericErrorResponseEvent)seen[0]).Errors.Single();
			Assert.Equal(12, error.Code);
			Assert.Equal("battle", error.Type);
			Assert.Equal("503 Service Unavailable", ((NotificationEvent)seen[1]).Notification.Message);
			// The body that is not JSON gives an ERROR_RESPONSE with an empty error list.
			Assert.Empty(((GenericErrorResponseEvent)seen[2]).Errors);
		}
	}
}
