/*
 * Static settlement-start event: handlers subscribe through OnSettlementStarted, and
 * TriggerOnSettlementStarted calls them all, doing nothing when none are subscribed.
 */
namespace Belvevik.Kotr.Events {
	internal class Settlement {
		
		public delegate void SimpleEvent();
		private static SimpleEvent _onSettlementStarted;
		public static event SimpleEvent OnSettlementStarted {add { _onSettlementStarted += value;} remove { _onSettlementStarted -= value;}}
		public static void TriggerOnSettlementStarted(){if(_onSettlementStarted != null){_onSettlementStarted();}}
		
	}
}
