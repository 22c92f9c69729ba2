/*
 * Requests creation of mobile accounts from a single UserAccount.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class CreateMobileAccountsEvent : Event
    {
        public CreateMobileAccountsEvent(UserAccount accountInfo)
            : base(EventTypes.CREATE_MOBILE_ACCOUNTS_REQUEST)
        {
            Account = accountInfo;
        }

        /// <summary>
        /// This is a public mutable field rather than a property; the constructor argument always
        /// replaces its null initializer.
        /// </summary>
        public UserAccount Account = null;
    }
}
