/*
 * Holds a typed success callback and an error callback together; both are fixed at construction.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.KingdomInfo;

namespace Belvevik.Kotr.Utility
{
	public class CallbackContainer<CallbackType>
	{
		public CallbackContainer(OnSuccess<CallbackType> success, OnError error)
		{
			this.OnSuccess = success;
			this.OnError = error;
		}
		
		public OnSuccess<CallbackType> OnSuccess { get; private set; }
		public OnError OnError { get; private set; }
		
	}
}
