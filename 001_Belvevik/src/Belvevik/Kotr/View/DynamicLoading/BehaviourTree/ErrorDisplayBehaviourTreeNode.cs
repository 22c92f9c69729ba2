/*
 * A behaviour-tree node that reads the current load error area, type, subtype and message from the
 * mediator's blackboard and passes them to the mediator's error UI. It sends them only when the
 * area or type differs from the last values it sent. Every update reports success.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using static Belvevik.Kotr.Events.Startup;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree {
    public class ErrorDisplayBehaviourTreeNode : IBehaviourTreeNode {
        private DynamicLoadingNGUIMediator _manager;

        private DynamicLoadingNGUIMediator.LoadLoginErrorArea _area;
        private DownloadIssueType _issue;
        private int _subErrorIssue;
        private string _errorMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belvevik.Kotr.View.DynamicLoading.BehaviourTree.ErrorDisplayBehaviourTreeNode"/> class.
        /// </summary>
        /// <param name="manager">Manager.</param>
        public ErrorDisplayBehaviourTreeNode( DynamicLoadingNGUIMediator manager ) {
            this._manager = manager;
        }

        /// <see cref="Belvevik.Kotr.Utility.BehaviourTree.IBehaviourTreeNode"/>
        public BehaviourState Update() {
            DynamicLoadingNGUIMediator.LoadLoginErrorArea area = (DynamicLoadingNGUIMediator.LoadLoginErrorArea)this._manager.GetValueFromBlackboard( "load_error_area", null );
            DownloadIssueType     issue = (DownloadIssueType)this._manager.GetValueFromBlackboard( "load_error_type", null );

            // A change in subtype or message alone does not refresh the UI, because only area and
            // type are compared with the cached pair.
            if( _area != area || _issue != issue ) {
                _area = area;
                _issue = issue;
                // The unboxing cast requires the blackboard entry to hold an int.
                _subErrorIssue = (int)this._manager.GetValueFromBlackboard( "load_error_subtype", null );
                _errorMessage = (string)this._manager.GetValueFromBlackboard( "load_error_message", null );
                this._manager.SetUIErrorValues( _area, _issue, _subErrorIssue, _errorMessage );
            }

            return BehaviourState.BTN_SUCCESS;
        }

        /// <summary>
        /// Restores the cached pair to none and no_error, so an error still on the blackboard is
        /// sent again on the next update.
        /// </summary>
        public void ResetState() {
            _area = DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_NONE;
            _issue = DownloadIssueType.no_error;
        }
    }
}
