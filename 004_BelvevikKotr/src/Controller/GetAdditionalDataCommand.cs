/*
 * Fills in kingdom details on battle results before they are broadcast. When the wrapped response
 * is a GetBattleResultsResponseEvent, it asks the kingdom info service about each attacker and,
 * for non-PvE battles, each defender, then updates those results from the replies. A shared
 * countdown tracks outstanding replies, and only the reply that brings it to zero dispatches the
 * event and posts the battle-complete notifications. Any other wrapped event type is dropped
 * without action.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Events.Battle;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Battles;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    public class GetAdditionalDataCommand : Command
    {
        public GetAdditionalDataCommand()
            : base()
        {
        }

        public override void Execute(Event evt)
        {
            ResponseEvent wrappedEvent = ((GetAdditionalDataEvent)evt).WrappedEvent;

            // This is an exact type match, so a subclass of GetBattleResultsResponseEvent would
            // not be handled.
            if (wrappedEvent.GetType() == typeof(GetBattleResultsResponseEvent))
            {
                GetBattleResultsResponseEvent castEvt = (GetBattleResultsResponseEvent)wrappedEvent;
                IInfoService<Model.KingdomInfo.KingdomInfo> kInfoService = (IInfoService<Model.KingdomInfo.KingdomInfo>)KotrContext.Instance.Services
                                                                                                .GetService(KotrContext.ServiceType.KINGDOM_INFO_SERVICE);
                // The count is one pending reply per PvE battle (attacker only) and two per other
                // battle (attacker and defender); for example, one PvE and one PvP result give 3.
                // It can only stay 0 when the result list is empty, and then the event is sent at
                // once.
                int inProgressUpdates = 0;
                foreach (BattleResult br in castEvt.BattleResults.Results)
                {
                    if (br.IsPve)
                    {
                        inProgressUpdates++;
                    }
                    else
                    {
                        inProgressUpdates += 2;
                    }
                }
                if (inProgressUpdates == 0)
                {
                    SendBattleEvent(castEvt);
                    return;
                }
                for (int i = 0; i < castEvt.BattleResults.Results.Count; i++)
                {
                    // report is declared inside the loop body, so each callback closes over its
                    // own battle result rather than the last one.
                    BattleResult report = castEvt.BattleResults.Results[i];
                    kInfoService.Request(report.AttackerResult.UserId, delegate(string userId, Model.KingdomInfo.KingdomInfo kingdomInfo)
                    {
                        // Only the name and sigil come from the kingdom info, with string.Empty in
                        // the third argument. Each reply decrements the shared counter.
                        report.AttackerResult.Update(kingdomInfo, kingdomInfo.Name,
                                                     string.Empty, kingdomInfo.Sigil);
                        inProgressUpdates--;
                        if (inProgressUpdates == 0)
                        {
                            SendBattleEvent(castEvt);
                        }
                    }, false);
                    if (!report.IsPve)
                    {
                        kInfoService.Request(report.DefenderResult.UserId, delegate(string userId, Model.KingdomInfo.KingdomInfo kingdomInfo)
                        {
                            report.DefenderResult.Update(kingdomInfo, kingdomInfo.Name,
                                                     string.Empty, kingdomInfo.Sigil);
                            inProgressUpdates--;
                            if (inProgressUpdates == 0)
                            {
                                SendBattleEvent(castEvt);
                            }
                        }, false);
                    }
                }
            }
        }

        private void SendBattleEvent(GetBattleResultsResponseEvent evt)
        {
            // The event is dispatched before the notifications are post-processed, with one call
            // per battle result id.
            KotrContext.Instance.Dispatch(evt);
            NotificationProcessor notificationProcessor = KotrContext.Instance.Model.NotificationProcessor;
            for (int i = 0; i < evt.BattleResults.Results.Count; i++)
            {
                BattleResult report = evt.BattleResults.Results[i];
                notificationProcessor.PostProcessBattleCompleteNotification(report.Id);
            }
        }

    }
}
