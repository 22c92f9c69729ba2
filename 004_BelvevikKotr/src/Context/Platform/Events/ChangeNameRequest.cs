/*
 * Builds a name-change request in which callers supply only the new name; every account identifier
 * is copied from the current user account held by the accounts service.
 */
using Belvevik.Kotr.Api;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class ChangeNameRequest : Event
    {
        public ChangeNameRequest(string newName)
            : base(EventTypes.CHANGE_NAME_REQUEST)
        {
            NewName = newName;

            // The accounts service must be registered and hold a loaded account when this runs.
            // The values are captured once, so a later account switch does not update this
            // request.
            var accountsService = (IAccountsService) KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
            MasterSessionId = accountsService.GetUserAccount().MasterSessionId;
            MasterId = accountsService.GetUserAccount().MasterId;
            AccountId = accountsService.GetUserAccount().InstanceAccountId;
            InstanceId = accountsService.GetUserAccount().InstanceId;
        }

        public string NewName { get; protected set; }
        public string MasterSessionId { get; protected set; }
        public string MasterId { get; protected set; }
        public string AccountId { get; protected set; }
        public int InstanceId { get; protected set; }
    }
}
