/*
 * Shows one queue slot in one of three states. In progress it shows a progress bar, a
 * remaining-time label and a speedup button; ready to collect it shows a collect button with green
 * labels; idle it shows grey placeholder text only. SetData applies the state, id, cost and text
 * from a BuildSlotRowData, while UpdateSlot refreshes only the time, progress and cost of an
 * in-progress row. Locale keys are built from LocaleKey, and the speedup button and its tutorial
 * handler exist only after Awake has spawned them.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.Tutorial;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

namespace Belvevik.Kotr.View.Shared.UI.Queues
{
	public class BuildSlotRow : MonoBehaviour
	{
		[SerializeField]
		private UIPanel _panel;
		[SerializeField]
		private UIDragPanelContents _dragPanelContents;

		[SerializeField]
		private UISprite _iconSprite;
		[SerializeField]
		private UILabel _labelOne;
		[SerializeField]
		private UILabel _labelTwo;

		[SerializeField]
		private SimpleProgressBar _progressBar;
		[SerializeField]
        private UINetworkImageButton _collectButton;
		[SerializeField]
		private UILabel _speedUpButtonLabel;

		[SerializeField]
        private BaseTutorialStateHandler _collectTutorialHandler;

		private BaseTutorialStateHandler _speedupTutorialHandler;
		
		PremiumButton _speedUpButton;

		SlotRowState _state;

		private void Awake()
		{
			// spawn premium button
			_speedUpButton = Utilities.InstantiatePrefab("PremiumbuttonWidget", gameObject, true).GetComponent<PremiumButton>();
			_speedUpButton.transform.localPosition = new Vector3(234f, -30f, 0f);
			_speedUpButton.PremiumButtonType = PremiumButton.ButtonType.Speedup;

			_speedupTutorialHandler = _speedUpButton.GetComponent<BaseTutorialStateHandler>();

			// Starting idle hides the progress bar and both buttons until the first SetData call.
			SetState(SlotRowState.IDLE);
		}

		public string IconName
		{
			set 
			{
				// An empty name hides the icon; a non-empty name shows it again.
				if (string.IsNullOrEmpty(value))
				{
					_iconSprite.gameObject.SetActive(false);
				}
				else
				{
					_iconSprite.gameObject.SetActive(true);
					Utilities.ChangeSprite(_iconSprite, value);
				}
			}
		}

		public string LocaleKey { get; set; }
		public int Id { get; private set; }
		public int CurrentGoldCost { get; private set; }

		public QueueWindow.BuildType ItemType { get; set; }

		/// <summary>
		/// Keys follow "queue_{LocaleKey}_..."; with LocaleKey "build" this returns
		/// "queue_build_time_label".
		/// </summary>
		private string GetTimeKey()
		{
			return string.Format("queue_{0}_time_label", LocaleKey);
		}

		private string GetIdleOneKey()
		{
			return string.Format("queue_{0}_idle_one_label", LocaleKey);
		}

		private string GetIdleTwoKey()
		{
			return string.Format("queue_{0}_idle_two_label", LocaleKey);
		}

		private string GetCollectKey()
		{
			return string.Format("queue_{0}_collect_label", LocaleKey);
		}

		public void SetData(BuildSlotRowData data)
		{
			// The state is set first because the branches below and UpdateSlot both read _state.
			SetState(data.state);

			// Set buttons to idle state 
			if (Id != data.id)
			{
				// The buttons are reset only when the row now shows a different item, so updates
				// for the same id leave their current state alone.
				ClearButtonsOnComplete();
			}

			// OnSpeedupClick in the column reads Id and CurrentGoldCost to report which item was
			// clicked and what it costs.
			Id = data.id;
			CurrentGoldCost = data.speedupCost;

			if (_state == SlotRowState.IN_PROGRESS)
			{
				_labelOne.text = data.title.ToUpperDigit();
				// UpdateSlot fills the second label, the progress bar and the speedup cost for
				// this state.
				UpdateSlot(data);
			}
			else if (_state == SlotRowState.TO_COLLECT)
			{
				_labelOne.text = data.title.ToUpperDigit();
				_labelTwo.text = L10NUtils.Localize(GetCollectKey());
			}
			else
			{
				_labelOne.text = L10NUtils.Localize(GetIdleOneKey());
				_labelTwo.text = L10NUtils.Localize(GetIdleTwoKey());
			}

			// Collect Button tutorial
			_collectTutorialHandler.FieldName = TutorialConstants.QUEUE_COLLECT_BUTTON;
			// Both tutorial handlers are set up again on every call, each tagged with the row's
			// LocaleKey.
			_collectTutorialHandler.AdditionalInfo = LocaleKey;
			_collectTutorialHandler.Value = null;
			_collectTutorialHandler.ReadyToRegister = true;

			// Speedup Button tutorial
			_speedupTutorialHandler.FieldName = TutorialConstants.QUEUE_SPEEDUP_BUTTON;
			_speedupTutorialHandler.AdditionalInfo = LocaleKey; 
			_speedupTutorialHandler.Value = null;
			_speedupTutorialHandler.ReadyToRegister = true;
		}

		public void ClearButtonsOnComplete()
		{
			OnSpeedupEventComplete();
			OnCollectEventComplete();
		}
		
		public void UpdateSlot(BuildSlotRowData data)
		{
			// Does nothing unless the row is in progress, so periodic calls on idle or collect
			// rows change nothing.
			if (_state == SlotRowState.IN_PROGRESS)
			{
				// The localized time key is a format string, and the localized remaining time is
				// put in at {0}.
				_labelTwo.text = string.Format(L10NUtils.Localize(GetTimeKey()), L10NUtils.LocalizeTime(data.timeRemainingMillis));
				_progressBar.Progress = data.progress;
				_speedUpButton.PremiumValue = data.speedupCost;
			}
		}

		public UIEventListener GetCollectEventListener()
		{
			return UIEventListener.Get(_collectButton.gameObject);
		}

		public PremiumButton GetSpeedupEventListener()
		{
			// The button itself is returned, and BuildSlotColumn subscribes to its OnClick.
			return _speedUpButton;
		}

		public void OnCollectEventComplete()
		{
			_collectButton.OnNetworkActivityComplete();
		}
		
		public void OnSpeedupEventComplete()
		{
			_speedUpButton.ResetButton();
		}

		private void SetState(SlotRowState state)
		{
			_state = state;
			// Each control shows only in its own state, so an idle row hides the progress bar and
			// both buttons.
			_progressBar.gameObject.SetActive(_state == SlotRowState.IN_PROGRESS);
			_speedUpButton.gameObject.SetActive(_state == SlotRowState.IN_PROGRESS);
			_collectButton.gameObject.SetActive(_state == SlotRowState.TO_COLLECT);
			if (_state == SlotRowState.TO_COLLECT)
			{
				_labelOne.color = Utilities.KOTR_Green_Color;
				_labelTwo.color = Utilities.KOTR_Green_Color;
			}
			else if (_state == SlotRowState.IN_PROGRESS)
			{
				_labelOne.color = Color.white;
				_labelTwo.color = Utilities.KOTR_Grey_Color;
			}
			else 
			{
				_labelOne.color = Utilities.KOTR_Grey_Color;
				_labelTwo.color = Utilities.KOTR_Grey_Color;
			}
		}

		public void SetParentPanel(UIPanel panel, UIDraggablePanel dragPanel)
		{
			// Cascade clipping lets the parent scroll panel clip this row and its speedup button,
			// and drags on the row are passed to dragPanel.
			_panel.cascadeClipping = true;
			_panel.parentClippingPanel = panel;
			_dragPanelContents.draggablePanel = dragPanel;
			_speedUpButton.SetClippingPanel(panel);
		}
	}
}
