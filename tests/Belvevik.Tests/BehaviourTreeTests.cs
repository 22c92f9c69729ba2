/*
 * Checks the behaviour-tree node types by driving them with scripted children and a dictionary
 * blackboard. Each test calls Update by hand and asserts the state returned, along with how often
 * the children were updated or reset. Each call stands for one tick, so the order and number of
 * calls in a test make up its scenario. The network-step test overrides the request hooks so that
 * its reply lands inside the request itself.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.BehaviourTree;
using Xunit;

namespace Belvevik.Tests
{
	public class BehaviourTreeTests
	{
		/// <summary>Answers the given states in turn (the last one repeats) and counts its updates and resets.</summary>
		class Scripted : IBehaviourTreeNode
		{
			readonly Queue<BehaviourState> _states;
			BehaviourState _last;
			public int Updates, Resets;
			public Scripted(params BehaviourState[] states) { _states = new Queue<BehaviourState>(states); }
			/// <summary>
			/// Dequeues until the queue runs dry, after which _last is returned again, so
			/// Scripted(R, S) answers R, then S on every later tick; Updates counts every call,
			/// queued or not.
			/// </summary>
			public BehaviourState Update() { Updates++; if (_states.Count > 0) _last = _states.Dequeue(); return _last; }
			public void ResetState() { Resets++; }
		}

		class Board : IBehaviourTreeManager
		{
			/// <summary>
			/// Keyed by field name only: the info argument of both methods is ignored, and a
			/// missing key reads as null.
			/// </summary>
			public readonly Dictionary<string, IComparable> Values = new Dictionary<string, IComparable>();
			public void SetBlackboardValue(string f, IComparable info, IComparable v) { Values[f] = v; }
			public IComparable GetValueFromBlackboard(string f, IComparable info) { return Values.TryGetValue(f, out var v) ? v : null; }
		}

		const BehaviourState S = BehaviourState.BTN_SUCCESS, F = BehaviourState.BTN_FAILURE, R = BehaviourState.BTN_RUNNING;

		static List<IBehaviourTreeNode> L(params IBehaviourTreeNode[] n) { return new List<IBehaviourTreeNode>(n); }

		[Fact]
		public void SequenceStopsAtTheFirstChildNotDoneAndReRunsFromTheStart()
		{
			var a = new Scripted(S);
			var b = new Scripted(R, S);
			var c = new Scripted(F);
			// First tick: a succeeds and b runs, so the sequence reports R and c is never touched.
			// The second tick starts again from a (hence two updates), b now succeeds and c fails,
			// giving F.
			var seq = new SequenceBehaviourTreeNode(L(a, b, c));
			Assert.Equal(R, seq.Update());
			Assert.Equal(0, c.Updates);
			Assert.Equal(F, seq.Update());
			Assert.Equal(2, a.Updates);
			// Expects a child answering BTN_FAILURE_DONT_RETRY after a succeeding one to leave the
			// sequence at S.
			Assert.Equal(S, new SequenceBehaviourTreeNode(L(new Scripted(S), new Scripted(BehaviourState.BTN_FAILURE_DONT_RETRY))).Update());
		}

		[Fact]
		public void PriorityTakesTheFirstChildThatSucceedsOrRunsAndResetsTheOneItLeavesOnASwitch()
		{
			var first = new Scripted(F, R);
			var second = new Scripted(R);
			var third = new Scripted(S);
			// Tick one: first fails, second runs and third is skipped. Tick two: first now runs,
			// so the node switches to it and resets second once, while first gets no reset.
			var prio = new PriorityBehaviourTreeNode(L(first, second, third));
			Assert.Equal(R, prio.Update());
			Assert.Equal(0, third.Updates);
			Assert.Equal(R, prio.Update());
			Assert.Equal(0, first.Resets);
			Assert.Equal(1, second.Resets);
			Assert.Equal(F, new PriorityBehaviourTreeNode(L(new Scripted(F))).Update());
		}

		[Fact]
		public void ConcurrentRunsAllChildrenAndTreatsAFailingFirstChildAsAGate()
		{
			var after = new Scripted(S);
			// A failing first child yields S without updating the later children; otherwise any
			// running child makes the whole R, and a failing one makes it F.
			Assert.Equal(S, new ConcurrentBehaviourTreeNode(L(new Scripted(F), after)).Update());
			Assert.Equal(0, after.Updates);
			Assert.Equal(R, new ConcurrentBehaviourTreeNode(L(new Scripted(S), new Scripted(R), new Scripted(S))).Update());
			Assert.Equal(F, new ConcurrentBehaviourTreeNode(L(new Scripted(R), new Scripted(F))).Update());
		}

		[Fact]
		public void ConditionalComparesTheBlackboardValue()
		{
			var board = new Board();
			var atLeast2 = new ConditionalBehaviourTreeNode<int, IComparable>(board, "stage", ConditionalTreeNodeComparisonType.GREATER_THAN_OR_EQUAL, 2, null);
			var not2 = new ConditionalBehaviourTreeNode<int, IComparable>(board, "stage", ConditionalTreeNodeComparisonType.NOT_EQUAL, 2, null);
			// Empty board: the lookup gives null and the at-least-2 check fails. With 1, 1 >= 2
			// fails and 1 != 2 succeeds; with 3 the >= check passes.
			Assert.Equal(F, atLeast2.Update());
			board.Values["stage"] = 1;
			Assert.Equal(F, atLeast2.Update());
			Assert.Equal(S, not2.Update());
			board.Values["stage"] = 3;
			Assert.Equal(S, atLeast2.Update());
			// Writes 2 through the set-value node, so the != 2 check then fails.
			new SetBlackboardValueBehaviourTreeNode(board, "stage", null, 2).Update();
			Assert.Equal(F, not2.Update());
		}

		[Fact]
		public void DecoratorsChangeTheChildsResult()
		{
			var once = new Scripted(S, F);
			var succeedOnce = new SucceedOnceDecoratorBehaviourTreeNode(once);
			// The first tick succeeds, and the decorator then answers S without updating the child
			// (Updates stays 1) until ResetState lets the child's queued F through.
			succeedOnce.Update();
			Assert.Equal(S, succeedOnce.Update());
			Assert.Equal(1, once.Updates);
			succeedOnce.ResetState();
			Assert.Equal(F, succeedOnce.Update());

			Assert.Equal(S, new IgnoreFailDecoratorBehaviourTreeNode(new Scripted(F)).Update());
			Assert.Equal(R, new BlockingDecoratorBehaviourTreeNode(new Scripted(F)).Update());
			Assert.Equal(S, new LogicalOrDecoratorBehaviourTreeNode(new Scripted(F), new Scripted(S)).Update());

			// The child answers F, S, F: the first failure passes through, the success is
			// remembered, and the later failure is turned into S.
			var afterSuccess = new IgnoreFailIfSucceededOnceDecoratorBehaviourTreeNode(new Scripted(F, S, F));
			Assert.Equal(F, afterSuccess.Update());
			afterSuccess.Update();
			Assert.Equal(S, afterSuccess.Update());

			// The failure becomes S only when the second node succeeds.
			Assert.Equal(S, new IgnoreFailIfConditionalNodeSatisfiedDecoratorBehaviourTreeNode(new Scripted(F), new Scripted(S)).Update());
			Assert.Equal(F, new IgnoreFailIfConditionalNodeSatisfiedDecoratorBehaviourTreeNode(new Scripted(F), new Scripted(F)).Update());
		}

		[Fact]
		public void RetryNTimesRunsAFailingChildUpToNMoreTimesAfterItsDelayAndNotAgainOnDontRetry()
		{
			var child = new Scripted(F, F, S);
			// Two retries with zero delay: five ticks give R four times and then S, and the child
			// is reset before each retry, two resets in all.
			var retry = new RetryNTimesBehaviourTreeNode(null, 2, 0f, child);
			Assert.Equal(R, retry.Update());
			Assert.Equal(R, retry.Update());
			Assert.Equal(R, retry.Update());
			Assert.Equal(R, retry.Update());
			Assert.Equal(S, retry.Update());
			Assert.Equal(2, child.Resets);

			// One retry of an always-failing child gives F on the third tick;
			// BTN_FAILURE_DONT_RETRY fails at once although five retries are allowed.
			var gaveUp = new RetryNTimesBehaviourTreeNode(null, 1, 0f, new Scripted(F));
			gaveUp.Update();
			gaveUp.Update();
			Assert.Equal(F, gaveUp.Update());
			Assert.Equal(F, new RetryNTimesBehaviourTreeNode(null, 5, 0f, new Scripted(BehaviourState.BTN_FAILURE_DONT_RETRY)).Update());
		}

		/// <summary>A network step whose reply comes back while the request is being made.</summary>
		class AnsweredAtOnce : RetryableNetworkNode
		{
			public AnsweredAtOnce() : base(null) { }
			protected override void RegisterChildEvents() { }
			protected override void UnregisterChildEvents() { }
			/// <summary>
			/// Calls its own callback from inside MakeRequest, so the state is already completed_ok
			/// when the request returns.
			/// </summary>
			protected override void MakeRequest() { HandleChildCallback(true, 0, string.Empty); }
			protected override void HandleChildCallback(bool successful, int code, string msg) { _state = InnerState.completed_ok; UnregisterEvents(); }
		}

		[Fact]
		public void ANetworkStepAnsweredDuringItsRequestSucceeds()
		{
			var step = new AnsweredAtOnce();
			// The first tick makes the request and still reports R; the completed state shows on
			// the second tick.
			Assert.Equal(R, step.Update());
			Assert.Equal(S, step.Update());
		}
	}
}
