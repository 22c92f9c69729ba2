/*
 * Runs the account and login steps against the accounts server. Requests go out as events on a
 * private event bus, where each request type is mapped to a network command. Responses come back
 * through handlers mapped on the shared KotrContext. Each handler writes the returned ids into an
 * account object and then fires the matching Accounts completion trigger, passing success, code
 * and error message. Every step picks its account by _updateBehaviour: the real UserAccount, or
 * DummyUserAccount when set to DummyAccount. Later steps read ids that earlier responses wrote, so
 * callers must run them in order, for example master session, then instance accounts, then
 * instance session.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Service
{
    public class AccountsService : BaseService, IAccountsService
    {
        /// <summary>
        /// Login handler that CreateMasterSessionEx copies into _requestParams before dispatching;
        /// ClearHandlers resets it to null.
        /// </summary>
        private AccountsResponseHandler _onLogin;
        private AccountsResponseHandler _onRegister;
        /// <summary>
        /// Private bus that only carries outgoing requests to their commands; OverrideUrl replaces
        /// it, so commands mapped for an earlier URL no longer receive requests.
        /// </summary>
        private RoboPuppy.EventBus _eventBus;
        /// <summary>
        /// Created once in the constructor and reused; each CreateMasterSessionEx call overwrites
        /// its handler field.
        /// </summary>
        private RequestDetails _requestParams;
        private bool _sequenceInProgress;

        private SequenceFlowSelection _flowSelection = SequenceFlowSelection.Standard;

        /// <summary>
        /// Chooses which account object the request methods read and the response handlers write.
        /// </summary>
        public enum AccountsServiceUpdateBehaviour
        {
            LocalAccount,
            DummyAccount
        }

        /// <summary>
        /// Defaults to the real account; only SetUpdateBehaviour changes it.
        /// </summary>
        private AccountsServiceUpdateBehaviour _updateBehaviour = AccountsServiceUpdateBehaviour.LocalAccount;

        private enum SequenceFlowSelection
        {
            Standard,
            MobileMasterLoginOnly
        }

        /// <summary>
        /// The real and dummy accounts are each created once in the constructor and never replaced,
        /// so callers of GetUserAccount and GetDummyAccount hold the live objects that responses
        /// later update.
        /// </summary>
        private UserAccount UserAccount { get; set; }
        private UserAccount DummyUserAccount { get; set; }

        /// <summary>
        /// ClearHandlers and the account objects are set up before OverrideUrl, which maps the
        /// commands to the configured accounts server address.
        /// </summary>
        public AccountsService(KotrContext context) : base(context)
        {
            ClearHandlers();
            UserAccount = new UserAccount();
            DummyUserAccount = new UserAccount();
            _requestParams = new RequestDetails();
            _sequenceInProgress = false;
            OverrideUrl(context.AccountsServerAddress);
        }

        /// <summary>
        /// Builds a fresh request bus whose commands target url, and re-registers the response
        /// handlers on the shared context. Handlers are unmapped before being mapped, so a second
        /// call does not leave any handler mapped twice. Responses arrive through
        /// KotrContext.Instance, not through _eventBus.
        /// </summary>
        public void OverrideUrl(string url)
        {
            _eventBus = new RoboPuppy.EventBus();

            //Unmap Response handlers
            KotrContext.Instance.UnmapHandler(EventTypes.CREATE_MOBILE_MASTER_SESSION_RESPONSE, OnCreateMasterSessionExResponse);
            KotrContext.Instance.UnmapHandler(EventTypes.GET_MASTER_ID_RESPONSE, OnGetMasterIDResponse);
            KotrContext.Instance.UnmapHandler(EventTypes.GET_INSTANCE_ACCOUNT_RESPONSE, OnGetInstanceAccounts);
            KotrContext.Instance.UnmapHandler(EventTypes.CREATE_INSTANCE_SESSION_RESPONSE, OnCreateInstanceSessionResponse);
            KotrContext.Instance.UnmapHandler(EventTypes.CREATE_MOBILE_ACCOUNTS_RESPONSE, OnCreateMobileAccountResponse);
            KotrContext.Instance.UnmapHandler(EventTypes.TRACK_SESSION_RESPONSE, OnTrackSessionResponse);
            KotrContext.Instance.UnmapHandler(EventTypes.ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_RESPONSE, OnAddAuthenticationToMasterEventResponse);

            //Map Response handlers
            KotrContext.Instance.MapHandler(EventTypes.CREATE_MOBILE_MASTER_SESSION_RESPONSE, OnCreateMasterSessionExResponse);
            KotrContext.Instance.MapHandler(EventTypes.GET_MASTER_ID_RESPONSE, OnGetMasterIDResponse);
            KotrContext.Instance.MapHandler(EventTypes.GET_INSTANCE_ACCOUNT_RESPONSE, OnGetInstanceAccounts);
            KotrContext.Instance.MapHandler(EventTypes.CREATE_INSTANCE_SESSION_RESPONSE, OnCreateInstanceSessionResponse);
            KotrContext.Instance.MapHandler(EventTypes.CREATE_MOBILE_ACCOUNTS_RESPONSE, OnCreateMobileAccountResponse);
            KotrContext.Instance.MapHandler(EventTypes.TRACK_SESSION_RESPONSE, OnTrackSessionResponse);
            KotrContext.Instance.MapHandler(EventTypes.ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_RESPONSE, OnAddAuthenticationToMasterEventResponse);

            //Map Events to the commands
            _eventBus.MapCommand(
                EventTypes.CREATE_INSTANCE_SESSION_REQUEST,
                new CreateInstanceSessionCommand(
                    new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker,
                    url,
                        KotrContext.Instance.ClientVersion),
                        KotrContext.Instance.PlatformApiKey));

            _eventBus.MapCommand(
                EventTypes.GET_MASTER_ID_REQUEST,
                new GetMasterIDCommand(
                    new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker,
                    url,
                        KotrContext.Instance.ClientVersion),
                        KotrContext.Instance.PlatformApiKey));

            _eventBus.MapCommand(
                EventTypes.GET_INSTANCE_ACCOUNT_REQUEST, new GetInstanceAccountsCommand(
                    new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker,
                    url,
                        KotrContext.Instance.ClientVersion),
                        KotrContext.Instance.PlatformApiKey));


            _eventBus.MapCommand(
                EventTypes.CHANGE_NAME_REQUEST,
                new ChangeNameCommand(
                    new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker,
                    url,
                        KotrContext.Instance.ClientVersion),
                        KotrContext.Instance.PlatformApiKey));

            _eventBus.MapCommand(
                EventTypes.CREATE_MOBILE_ACCOUNTS_REQUEST, new CreateMobileAccountsCommand(
                    new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker,
                    url,
                        KotrContext.Instance.ClientVersion),
                        KotrContext.Instance.PlatformApiKey));

            _eventBus.MapCommand(
                EventTypes.CREATE_MOBILE_MASTER_SESSION_REQUEST, new CreateMasterSessionExCommand(
                    new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker,
                    url,
                        KotrContext.Instance.ClientVersion),
                        KotrContext.Instance.PlatformApiKey));

            _eventBus.MapCommand(
                EventTypes.TRACK_SESSION_REQUEST, new SessionTrackerCommand(
                    new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker,
                    url,
                        KotrContext.Instance.ClientVersion),
                        KotrContext.Instance.PlatformApiKey));
            
            _eventBus.MapCommand(
                EventTypes.ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_REQUEST, new AddAuthenticationMethodToMasterAccountCommand(
                    new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker,
                    url,
                        KotrContext.Instance.ClientVersion),
                        KotrContext.Instance.PlatformApiKey));
        }

        /// <summary>
        /// Drops the stored login and register handlers; it does not touch account data or mapped
        /// event handlers.
        /// </summary>
        public void ClearHandlers()
        {
            _onLogin = null;
            _onRegister = null;
        }

        /// <summary>
        /// Returns the live real account, which the response handlers keep updating unless dummy
        /// behaviour is selected.
        /// </summary>
        public UserAccount GetUserAccount()
        {
            return UserAccount;
        }

        public UserAccount GetDummyAccount()
        {
            return DummyUserAccount;
        }

        /// <summary>
        /// Left empty, so model updates never change this service; its state changes only through
        /// requests and their responses.
        /// </summary>
        public override void Update(KotrModel model)
        {
        }

        /// <summary>
        /// Applies to every request and every response handled after the switch. A response to a
        /// request sent before the switch writes into the newly selected account.
        /// </summary>
        public void SetUpdateBehaviour(AccountsServiceUpdateBehaviour newBehaviour)
        {
            _updateBehaviour = newBehaviour;
        }

        /// <summary>
        /// Dispatches only when a master session exists and no game session has been set yet, and
        /// always reads the real account, whatever the update behaviour. For example, with
        /// MasterSessionId "m1" and GameSessionId empty it dispatches; once
        /// OnCreateInstanceSessionResponse sets a game session id, it no longer does.
        /// </summary>
        public void TrackSession()
        {
            if (!string.IsNullOrEmpty(UserAccount.MasterSessionId) && string.IsNullOrEmpty(UserAccount.GameSessionId))
            {
                _eventBus.Dispatch(new TrackSessionEvent(UserAccount.MasterSessionId, UserAccount.GameSessionId));
            }
        }

        /// <summary>
        /// First step of the login sequence: the whole account object is sent, and its response
        /// fills MasterSessionId and MasterId for the later steps.
        /// </summary>
        public void CreateMasterSessionEx()
        {
            UserAccount accountObject;
            if (_updateBehaviour != AccountsServiceUpdateBehaviour.DummyAccount)
            {
                accountObject = UserAccount;
            }
            else
            {
                accountObject = DummyUserAccount;
            }

            _requestParams.handlerToTriggerOnCompletionOrError = _onLogin;
            _eventBus.Dispatch(new CreateMasterSessionExEvent(accountObject));
        }

        /// <summary>
        /// Needs MasterSessionId, which the CreateMasterSessionEx response sets.
        /// </summary>
        public void GetMasterIdFromMasterSession()
        {
            UserAccount accountObject;
            if (_updateBehaviour != AccountsServiceUpdateBehaviour.DummyAccount)
            {
                accountObject = UserAccount;
            }
            else
            {
                accountObject = DummyUserAccount;
            }

            _eventBus.Dispatch(new GetMasterIDEvent(accountObject.MasterSessionId));
        }

        /// <summary>
        /// Needs MasterId and MasterSessionId from the earlier master session steps; its response
        /// fills the user name and instance ids.
        /// </summary>
        public void GetInstanceAccountsFromMasterId()
        {
            UserAccount accountObject;
            if (_updateBehaviour != AccountsServiceUpdateBehaviour.DummyAccount)
            {
                accountObject = UserAccount;
            }
            else
            {
                accountObject = DummyUserAccount;
            }

            _eventBus.Dispatch(new GetInstanceAccountsEvent(accountObject.MasterId, accountObject.MasterSessionId));
        }

        /// <summary>
        /// Needs InstanceAccountId, set by either the instance accounts response or the create
        /// account response, plus MasterSessionId.
        /// </summary>
        public void CreateInstanceSession()
        {
            UserAccount accountObject;
            if (_updateBehaviour != AccountsServiceUpdateBehaviour.DummyAccount)
            {
                accountObject = UserAccount;
            }
            else
            {
                accountObject = DummyUserAccount;
            }

            _eventBus.Dispatch(new CreateInstanceSessionEvent(accountObject.InstanceAccountId, accountObject.MasterSessionId));
        }

        /// <summary>
        /// Sends the whole selected account; its response fills the master id, instance ids and
        /// user name.
        /// </summary>
        public void CreateNewAccount()
        {
            UserAccount accountObject;
            if (_updateBehaviour != AccountsServiceUpdateBehaviour.DummyAccount)
            {
                accountObject = UserAccount;
            }
            else
            {
                accountObject = DummyUserAccount;
            }

            _eventBus.Dispatch(new CreateMobileAccountsEvent(accountObject));
        }

        /// <summary>
        /// Resets only the real account; the dummy account keeps its data.
        /// </summary>
        public void ResetAccountDetails()
        {
            UserAccount.ResetAccountData();
        }

        /// <summary>
        /// Only the new name is sent, and no response handler for name changes is mapped in this
        /// class.
        /// </summary>
        public void ChangeName(string newName)
        {
            _eventBus.Dispatch(new ChangeNameRequest(newName));
        }

        /// <summary>
        /// Always uses the real account's master session and master id, whatever the update
        /// behaviour.
        /// </summary>
        public void LinkAccount(string username, string password, string source)
        {
            _eventBus.Dispatch(new AddAuthenticationMethodToMasterAccountEvent(UserAccount.MasterSessionId, UserAccount.MasterId, null, username, password, source));
        }

        /// <summary>
        /// Track session responses are received but ignored, so success and failure look the same
        /// here.
        /// </summary>
        private void OnTrackSessionResponse(RoboPuppy.Event evt)
        {
        }

        /// <summary>
        /// The cast assumes the context only routes CreateMobileAccountsResponseEvent here; any
        /// other event type would throw InvalidCastException. Account fields are written only on
        /// success, but the completion trigger fires either way.
        /// </summary>
        private void OnCreateMobileAccountResponse(RoboPuppy.Event evt)
        {
            var accountResponse = (CreateMobileAccountsResponseEvent)evt;

            if (!accountResponse.Error)
            {
                UserAccount accountObject;
                if (_updateBehaviour != AccountsServiceUpdateBehaviour.DummyAccount)
                {
                    accountObject = UserAccount;
                }
                else
                {
                    accountObject = DummyUserAccount;
                }

                accountObject.MasterId = accountResponse.ResponseDetails.MasterId;
                accountObject.InstanceAccountId = accountResponse.ResponseDetails.InstanceAccountId;
                accountObject.InstanceId = accountResponse.ResponseDetails.InstanceId;
                accountObject.UserName = accountResponse.ResponseDetails.UserName;
            }

            Accounts.TriggerOnCreateMobileAccountComplete(!accountResponse.Error, accountResponse.Code, accountResponse.ErrorMsg);
        }

        /// <summary>
        /// On success, stores the master session id and master id that
        /// GetMasterIdFromMasterSession, GetInstanceAccountsFromMasterId and CreateInstanceSession
        /// later read. On error the account is left unchanged and the trigger reports failure.
        /// </summary>
        private void OnCreateMasterSessionExResponse(RoboPuppy.Event evt)
        {
            var accountResponse = (CreateMasterSessionExResponseEvent)evt;
            //Set and Propogate the error down the sequence
            if (!accountResponse.Error)
            {
                UserAccount accountObject;
                if (_updateBehaviour != AccountsServiceUpdateBehaviour.DummyAccount)
                {
                    accountObject = UserAccount;
                }
                else
                {
                    accountObject = DummyUserAccount;
                }

                accountObject.MasterSessionId = accountResponse.AccountInfo.MasterSessionId;
                accountObject.MasterId = accountResponse.AccountInfo.MasterId;
          
            }

            Accounts.TriggerOnCreateMasterSessionExRequestCompleted(!accountResponse.Error, accountResponse.Code, accountResponse.ErrorMsg);
        }

        /// <summary>
        /// On success, only MasterId is overwritten; the trigger fires whether or not there was an
        /// error.
        /// </summary>
        private void OnGetMasterIDResponse(RoboPuppy.Event evt)
        {
            var accountResponse = (GetMasterIDResponseEvent)evt;
            //Set and Propogate the error down the sequence
            if (!accountResponse.Error)
            {
                UserAccount accountObject;
                if (_updateBehaviour != AccountsServiceUpdateBehaviour.DummyAccount)
                {
                    accountObject = UserAccount;
                }
                else
                {
                    accountObject = DummyUserAccount;
                }

                accountObject.MasterId = accountResponse.MasterID;
            }

            Accounts.TriggerOnGetMasterIdRequestCompleted(!accountResponse.Error, accountResponse.Code, accountResponse.ErrorMsg);
        }

        /// <summary>
        /// On success, copies the account name and both instance ids. CreateInstanceSession depends
        /// on InstanceAccountId set here.
        /// </summary>
        private void OnGetInstanceAccounts(RoboPuppy.Event evt)
        {
            var accountResponse = (GetInstanceAccountsResponseEvent)evt;
            //Set and Propogate the error down the sequence
            if (!accountResponse.Error)
            {
                UserAccount accountObject;
                if (_updateBehaviour != AccountsServiceUpdateBehaviour.DummyAccount)
                {
                    accountObject = UserAccount;
                }
                else
                {
                    accountObject = DummyUserAccount;
                }

                accountObject.UserName = accountResponse.AccountName;
                accountObject.InstanceAccountId = accountResponse.InstanceAccountId;
                accountObject.InstanceId = accountResponse.InstanceId;
            }

            Accounts.TriggerOnGetInstanceAccountsRequestCompleted(!accountResponse.Error, accountResponse.Code, accountResponse.ErrorMsg);
        }

        /// <summary>
        /// Setting GameSessionId here is what stops TrackSession from dispatching afterwards.
        /// </summary>
        private void OnCreateInstanceSessionResponse(RoboPuppy.Event evt)
        {
            var accountResponse = (CreateInstanceSessionResponseEvent)evt;
            //Set and Propogate the error down the sequence
            if (!accountResponse.Error)
            {
                UserAccount accountObject;
                if (_updateBehaviour != AccountsServiceUpdateBehaviour.DummyAccount)
                {
                    accountObject = UserAccount;
                }
                else
                {
                    accountObject = DummyUserAccount;
                }

                accountObject.GameSessionId = accountResponse.GameSessionId;
            }

            Accounts.TriggerOnCreateInstanceSessionCompleted(!accountResponse.Error, accountResponse.Code, accountResponse.ErrorMsg);
        }

        /// <summary>
        /// No account fields change here; only the success flag, code and message are passed on.
        /// </summary>
        private void OnAddAuthenticationToMasterEventResponse(RoboPuppy.Event evt)
        {
            var accountResponse = (AddAuthenticationMethodToMasterAccountResponseEvent)evt;

            Accounts.TriggerOnAddAuthenticationToMasterIdCompleted(!accountResponse.Error, accountResponse.Code, accountResponse.ErrorMsg);
        }

        /// <summary>
        /// Per-request state shared across the service; it holds only the handler stored by
        /// CreateMasterSessionEx.
        /// </summary>
        private class RequestDetails
        {
            public AccountsResponseHandler handlerToTriggerOnCompletionOrError = null;
        }
    }
}
