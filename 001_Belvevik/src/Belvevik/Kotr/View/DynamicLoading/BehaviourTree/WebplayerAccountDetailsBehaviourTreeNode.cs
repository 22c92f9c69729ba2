/*
 * Account detection for the web player. On its first tick it runs JavaScript in the host page that
 * sends the page's SSO session id, or an empty string, back to a named GameObject method. It then
 * polls the blackboard each tick until that result is marked complete. The session id is stored on
 * the mediator's account info, and whether it is empty decides the new-versus-returning flags and
 * the metrics state. After that it marks the account selected and succeeds on every later tick.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class WebplayerAccountDetailsBehaviourTreeNode : WaitForAccountDetailsBehaviourTreeNode
    {
        private string _webMessageTargetGOName;
        private string _webMessageTargetMethodName;

        public WebplayerAccountDetailsBehaviourTreeNode(DynamicLoadingNGUIMediator manager, string targetGO, string targetMethod, float socialTimeout) : base(manager, socialTimeout)
        {
            _webMessageTargetGOName = targetGO;
            _webMessageTargetMethodName = targetMethod;
        }

        private void RetrieveWebBrowserSession()
        {
            // Finds the player object by id when the page's unityObject supports it, otherwise
            // through u.getUnity(); an undefined session id sends '' instead, so the callback
            // fires in both cases.
            string js = "var uo;\n" +
                        "if (unityObject.getObjectById == undefined) { uo = u.getUnity(); } else { uo = unityObject.getObjectById('unityPlayer'); }\n" +
                        "if(typeof(digit_sso) != 'undefined' && typeof(digit_sso.session_id) != 'undefined'){uo.SendMessage('"+_webMessageTargetGOName+"', '"+_webMessageTargetMethodName+"', digit_sso.session_id);}else{" +
                        "uo.SendMessage('"+_webMessageTargetGOName+"', '"+_webMessageTargetMethodName+"', '');}";

            UnityEngine.Application.ExternalEval(js);
        }

        public void UserMasterSessionId(string masterSessionId)
        {
            _manager.AccountInfo.MasterSessionId = masterSessionId;

            // An empty id counts as a new account; a non-empty one marks a returning user and also
            // skips the interactive stage.
            if (string.IsNullOrEmpty(masterSessionId))
            {
                _manager.SetBlackboardValue("load_has_master_session", null, false);

                ClientSingleton.Instance.MetricsManager.SetFTEStatus(MetricsManager.FTEState.NewAccount);
            }
            else
            {
                _manager.SetBlackboardValue("load_has_master_session", null, true);

                ClientSingleton.Instance.MetricsManager.SetFTEStatus(MetricsManager.FTEState.ReturningUser);

                _manager.SetBlackboardValue("skip_interactive_stage", null, true);
                _manager.SetBlackboardValue("load_interactive_done", null, true);
                _manager.SetBlackboardValue("load_is_existing_account", null, true);
            }

            // Setting this stops InnerUpdate from polling, so later ticks go straight to success.
            _AccountDetectionDone = true;
        }

        protected override BehaviourState InnerUpdate()
        {
            if (!_AccountDetectionInProgress)
            {
                // Guards the JavaScript call so it runs once per node instance; InnerReset does
                // not clear it.
                _AccountDetectionInProgress = true;

                _manager.SetBlackboardValue("load_show_new_if_no_master_session", null, false);
                RetrieveWebBrowserSession();
            }

            if (!_AccountDetectionDone)
            {
                // Until the completion key is true, the node keeps reporting running.
                bool completed = (bool)_manager.GetValueFromBlackboard("web_session_id_complete", null);
                if (completed)
                {
                    string value = (string)_manager.GetValueFromBlackboard("web_session_id_value", null);
                    UserMasterSessionId(value);
                }
                else
                {
                    return BehaviourState.BTN_RUNNING;
                }
            }

            _manager.SetBlackboardValue("load_account_selected", null, true);

            return BehaviourState.BTN_SUCCESS;
        }

        protected override void InnerReset()
        {
        }
    }
}
