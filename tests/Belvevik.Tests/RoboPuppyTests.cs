/*
 * Tests of the RoboPuppy context and mediator: a context maps event types to commands and
 * handlers, and Dispatch runs the mapped command before the handlers for that type only. Every
 * command and handler appends to one shared calls list, so asserting the list's order checks the
 * dispatch order. The tests also check that a throwing command stays inside Dispatch and stops the
 * handlers, and that UnRegisterEvents removes only the handlers the mediator added.
 */
using System;
using System.Collections.Generic;
using Belvevik.RoboPuppy;
using Xunit;

namespace Belvevik.Tests
{
	public class RoboPuppyTests
	{
		/// <summary>
		/// Appends "command:" plus the event type to the shared Calls list; with Throw set, Execute
		/// fails before recording anything.
		/// </summary>
		class RecordingCommand : Command
		{
			public List<string> Calls;
			public bool Throw;
			public override void Execute(Event evt)
			{
				if (Throw) throw new InvalidOperationException("boom");
				Calls.Add("command:" + evt.Type);
			}
		}

		[Fact]
		public void DispatchRunsTheMappedCommandBeforeTheHandlers()
		{
			var calls = new List<string>();
			var context = new Context();
			context.MapHandler("go", e => calls.Add("handler:" + e.Type));
			context.MapCommand("go", new RecordingCommand { Calls = calls });
			context.Dispatch(new Event("go"));
			// "other" has nothing mapped, so the list keeps only the two "go" entries.
			context.Dispatch(new Event("other"));
			Assert.Equal(new[] { "command:go", "handler:go" }, calls);
		}

		[Fact]
		public void UnmappedHandlerIsNotCalledAndOthersStay()
		{
			var calls = new List<string>();
			var context = new Context();
			RoboEventHandler first = e => calls.Add("first");
			context.MapHandler("go", first);
			context.MapHandler("go", e => calls.Add("second"));
			// Unmapping removes just this delegate, so "second" still runs; unmapping a type never
			// mapped must not throw.
			context.UnmapHandler("go", first);
			context.UnmapHandler("never-mapped", first);
			context.Dispatch(new Event("go"));
			Assert.Equal(new[] { "second" }, calls);
		}

		[Fact]
		public void ThrowingCommandDoesNotEscapeDispatchAndSkipsHandlers()
		{
			var calls = new List<string>();
			var context = new Context();
			context.MapHandler("go", e => calls.Add("handler"));
			context.MapCommand("go", new RecordingCommand { Calls = calls, Throw = true });
			context.Dispatch(new Event("go"));
			// An empty list shows the command threw before recording and the handler was skipped.
			Assert.Empty(calls);
		}

		[Fact]
		public void MediatorRemovesExactlyTheHandlersItAdded()
		{
			var calls = new List<string>();
			var context = new Context();
			var ui = new Ui();
			context.MapHandler("model", e => calls.Add("other context handler"));
			ui.MapHandler("click", e => calls.Add("other ui handler"));
			var mediator = new Mediator(context);
			mediator.AddContextHandler("model", e => calls.Add("mediator context handler"));
			mediator.AddUiHandler(ui, "click", e => calls.Add("mediator ui handler"));

			context.Dispatch(new Event("model"));
			ui.DispatchToMediator(new Event("click"));
			// Four entries: two handlers for each of "model" and "click".
			Assert.Equal(4, calls.Count);

			calls.Clear();
			mediator.UnRegisterEvents(ui);
			context.Dispatch(new Event("model"));
			ui.DispatchToMediator(new Event("click"));
			Assert.Equal(new[] { "other context handler", "other ui handler" }, calls);
		}
	}
}
