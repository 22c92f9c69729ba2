/*
 * Adds alliance actions to any IInfoService whose item type is AllianceInfo. Each action builds a
 * ModifyAllianceEvent and dispatches it through the shared KotrContext.Instance, so the service
 * argument only selects these methods. Results arrive later as events, not as return values.
 */
namespace Belvevik.Kotr.Api.Extensions
{
	using Belvevik.Kotr;
	using Belvevik.Kotr.Api;
	using Belvevik.Kotr.Context;
	using Belvevik.Kotr.Context.Events.Info;
	using Belvevik.Kotr.Model.Info;

	public static class IInfoServiceExtensions
	{
		/// <summary>
		/// The user id goes in the fourth slot, NewUserId, with the alliance id and name left null;
		/// accept, reject and kick all use this layout.
		/// </summary>
		public static void AcceptAllianceMember<T>(this IInfoService<T> service, string userId) where T: AllianceInfo
		{
			KotrContext.Instance.Dispatch(new ModifyAllianceEvent(AllianceRequest.ACCEPT_MEMBER, null, null, userId));
		}

		public static bool CanJoinAlliance<T>(this IInfoService<T> service) where T: AllianceInfo
		{
			// The comparison is inclusive: a kingdom level of 5 against a minimum of 5 returns
			// true, and a level of 4 returns false.
			return KotrContext.Instance.Model.Kingdom.Level >= KotrContext.Instance.Model.StaticModel.Config.AllianceConfig.AllianceLevelMin;
		}

		public static void CreateAlliance<T>(this IInfoService<T> service, string allianceName) where T: AllianceInfo
		{
			KotrContext.Instance.Dispatch(new ModifyAllianceEvent(AllianceRequest.CREATE, null, allianceName, null));
		}

		public static void JoinAlliance<T>(this IInfoService<T> service, string allianceId) where T: AllianceInfo
		{
			KotrContext.Instance.Dispatch(new ModifyAllianceEvent(AllianceRequest.JOIN, allianceId, null, null));
		}

		public static void KickFromAlliance<T>(this IInfoService<T> service, string userId) where T: AllianceInfo
		{
			KotrContext.Instance.Dispatch(new ModifyAllianceEvent(AllianceRequest.KICK_MEMBER, null, null, userId));
		}

		public static void LeaveAlliance<T>(this IInfoService<T> service) where T: AllianceInfo
		{
			KotrContext.Instance.Dispatch(new ModifyAllianceEvent(AllianceRequest.LEAVE, null, null, null));
		}

		public static void RejectAllianceMember<T>(this IInfoService<T> service, string userId) where T: AllianceInfo
		{
			KotrContext.Instance.Dispatch(new ModifyAllianceEvent(AllianceRequest.REJECT_MEMBER, null, null, userId));
		}
	}
}
