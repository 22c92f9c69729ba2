/*
 * Backs the login defense report screen. It answers whether an attacker level is in range via
 * BattleService and acknowledges every notification the screen showed.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.View.Mediators;

namespace Belvevik.Kotr.View.BattleReport.Mediators
{
    public class LoginDefenseReportMediator : BaseMediator
    {
        #region Fields

        private LoginDefenseReportScreen _ui;

        #endregion

        #region Constructors and Destructors

        public LoginDefenseReportMediator(LoginDefenseReportScreen ui)
        {
            _ui = ui;
        }

        #endregion

        #region Public Methods

        public bool IsAttackerInLevelRange(int attackerLevel)
        {
            return BattleService.CanAttack(attackerLevel);
        }

        public void AckNotifications(Model.LoginReportData data)
		{
			// Returns early when both lists are empty, so no acknowledgement event is sent with an
			// empty id list.
			if(data.BattleCompleteNotifications.Count == 0 && data.GriefShieldNotifications.Count == 0)
			{
				return;
			}
			
			// Battle-complete ids come first, then the grief-shield ids taken from each
			// RawNotification. For example, 2 battle and 1 shield notification give 3 ids.
			List<string> notificationIds = new List<string>();
			foreach(Model.Notification notification in data.BattleCompleteNotifications)
			{
				notificationIds.Add(notification.Uuid);
			}
			
			foreach(Model.LoginReportData.GriefShieldNotification notification in data.GriefShieldNotifications)
			{
				notificationIds.Add(notification.RawNotification.Uuid);
			}
			
			// All ids go out in a single event rather than one event per notification.
			Dispatch(new AcknowledgeNotificationEvent(notificationIds));
		}

        #endregion

    }
}
