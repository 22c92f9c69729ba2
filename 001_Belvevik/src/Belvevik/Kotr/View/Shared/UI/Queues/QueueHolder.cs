/*
 * Links the queue side bar to the queue window. When the side bar finishes hiding, the window is
 * created through the UI state manager; when the state manager reports that window hidden, the
 * side bar is shown again. QueueHolderMediator listens for queue context events, tells the holder
 * which kind of queue item started and then triggers a periodic update. The IUIManaged methods
 * have empty bodies.
 */
using System;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.View.Shared.UI;
using Belvevik.Shared.UI;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client.Events;
using UnityEngine;

namespace Belvevik.Kotr.View.Shared.UI.Queues
{
	public class QueueHolder : MediatedUi, IUIManaged
	{
		[SerializeField]
		private QueueSideBar _sideBar;

		private QueueWindow _queueWindow;

		private IUIStateManager _stateManager;

		/// <summary>
        /// Initialization method called from our parent MediatedUi class
        /// Do not put initialization code in an Awake()!
        /// </summary>
        protected override void Awoken()
        {
			_stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;
			_mediator = new QueueHolderMediator(this);
			UpdateInterval = 0.1f;
        }

		private void Start() 
		{
			// Removing before adding keeps each handler attached once, and OnDestroy removes both
			// again.
			_sideBar.OnSideBarHide -= ShowWindow;
			_sideBar.OnSideBarHide += ShowWindow;
            UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHidden;
            UIStateManagerEvents.OnUIHiddenDelegate += OnUIHidden;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			_sideBar.OnSideBarHide -= ShowWindow;
            UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHidden;
		}

		public void InitUI(params object[] args)
		{
		
		}
		
		public void ShowUI(OnAnimationCompleted callback)
		{

		}
		
		public void HideUI(OnAnimationCompleted callback)
		{
		}

		private void OnUIHidden(string resourceId, string onTopResourceId)
        {
            // Only the queue window being hidden brings the side bar back; other resource ids are
            // ignored.
            if (resourceId.Equals("QueueWindow"))
			{
				_sideBar.ShowSideBar();
			}
        }

		public void ShowWindow()
		{
			// A window is created only when none is on the stack yet, so repeated side bar hides
			// do not stack windows.
			if (_stateManager.GetFromStack("QueueWindow") == null)
			{
				_queueWindow = _stateManager.InstantiateUI("QueueWindow").GetComponent<QueueWindow>();
				_stateManager.ShowUI(_queueWindow.gameObject);
			}
		}

		public void ShowQueue()
		{
			_sideBar.HideSideBar(null);
		}

		public void ShowQueue(BuildColumnType type)
		{
			ShowQueue();
			// _queueWindow is assigned in ShowWindow, which runs on the side bar's OnSideBarHide
			// event.
			_queueWindow.PopulateWithQueueFull(type);
		}

		public void HideQueue()
		{
			// Does nothing when no window is tracked, and it drops the reference so a later call
			// does nothing as well.
			if (_queueWindow != null)
			{
				_queueWindow.HideQueue();
				_queueWindow = null;
				_sideBar.ShowSideBar();
			}
		}

		public void QueueItemStarted(QueueSideBar.QueueType type)
		{
		}

		public void QueueItemFinished(QueueSideBar.QueueType type)
		{
			_sideBar.QueueItemFinished(type);
		}

		public void SetSideBarData(int buildQueueItems, bool builderCollect, int recruitQueueItems, bool recruiterCollect, int researchQueueItems, bool researchCollect)
		{
			_sideBar.SetData(buildQueueItems, builderCollect, recruitQueueItems, recruiterCollect, researchQueueItems, researchCollect);
		}
	}

	/// <summary>
	/// Maps context event names to handlers for the holder and refreshes the cached queue data
	/// whenever the model updates.
	/// </summary>
	public class QueueHolderMediator : BaseMediator
	{
		public delegate void QueueWindowHidden();

		private QueueHolder _ui;
		private QueueData _queueData;

		public QueueWindowHidden OnQueueWindowHidden;

		public QueueHolderMediator(QueueHolder ui)
		{
			_ui = ui;
			_queueData = SettlementService.GetQueueData();
			
			RegisterEvents();
		}

		public override void RegisterEvents()
		{
			base.RegisterEvents();

			// Events whose names start with "s_" go through QueueItemStarted, and the rest go
			// straight to a periodic update.
			AddContextHandler("s_upg",				QueueItemStarted);
			AddContextHandler("c_upg",				UpdateNow);
			AddContextHandler("s_w_rec",			QueueItemStarted);
			AddContextHandler("worker_spawn",		UpdateNow);
			AddContextHandler("s_t_rec",			QueueItemStarted);
			AddContextHandler("s_res",				QueueItemStarted);
			AddContextHandler("military_spawn",		UpdateNow);
		}
		
		private void UpdateNow(Belvevik.RoboPuppy.Event evt)
		{
			PeriodicUpdate();
		}
		
		private void QueueItemStarted(Belvevik.RoboPuppy.Event evt)
		{
			// The category is chosen by response type, and anything that is neither an upgrade nor
			// a recruitment response counts as research, as with "s_res".
			if (evt is UpgradeStartedResponse)
			{
				_ui.QueueItemStarted(QueueSideBar.QueueType.Builders);
			}
			else if (evt is TroopRecruitmentStartedResponse || evt is WorkerRecruitmentStartedResponse)
			{
				_ui.QueueItemStarted(QueueSideBar.QueueType.Recruiters);
			}
			else
			{
				_ui.QueueItemStarted(QueueSideBar.QueueType.Researchers);
			}
			
			// After the side bar has been told the category, the same update runs as for the other
			// events.
			UpdateNow(evt);
		}
		
		protected override void ModelUpdated()
		{
			_queueData = SettlementService.GetQueueData();
		}
	}
}
