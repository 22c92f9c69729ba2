/*
 * Builds and maintains a vertical column of queue slot rows for one column type, and passes each
 * row's speedup and collect clicks on to callbacks registered from outside. InitSlots rebuilds the
 * column from scratch: it drops the callbacks, clears the rows and child widgets, then creates
 * rows separated by padding and dividers and sets the reposition flag that LateUpdate checks.
 * GetSlot returns a row by index or appends a new one when the index is past the end. Setting
 * SlotType picks the button sprites and the locale key given to rows created afterwards, and a
 * message holder can be shown and then hidden on a timer.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

namespace Belvevik.Kotr.View.Shared.UI.Queues
{
	public class BuildSlotColumn : MonoBehaviour
	{
		/// <summary>
		/// Delay in seconds before the Invoke scheduled by ShowQueueMessageHolder hides the message
		/// again.
		/// </summary>
		private const float QUEUE_TIME_OUT = 1.5f;

		/// <summary>
		/// Both patterns are filled with the lower-cased SlotType name; for BUILD the normal sprite
		/// is "icon_26px_build" and hover and pressed both use "icon_26px_build_highlighted".
		/// </summary>
		public static string ICON_NAME = "icon_26px_{0}";
		public static string BLUE_ICON_NAME = "icon_26px_{0}_highlighted";

		[SerializeField]
		private UIImageButton _button;
		[SerializeField]
		private DigitWidgetContainer _column;
		[SerializeField]
		private UISprite _bg;
		private UIScaleToEnclosure _bgScaler;

		private bool _awaitingReposition;

		public QueueMessageHolder QueueMessageHolder;

		private List<BuildSlotRow> _slots;
		private OnSpeedupSlot _onSpeedupSlot;
		private OnCollectNowSlot _onCollectNowSlot;

		private BuildColumnType _slotType;
		public BuildColumnType SlotType
		{
			get { return _slotType; }
			set 
			{ 
				_slotType = value;
				// The enum member name is lower-cased here, and CreateSlotRow builds each row's
				// LocaleKey the same way.
				string name = Enum.GetName(typeof(BuildColumnType), _slotType).ToLower();
				SetButtonSprites(string.Format(ICON_NAME, name), string.Format(BLUE_ICON_NAME, name), string.Format(BLUE_ICON_NAME, name)); 
			}
		}

		public void ForceReposition()
		{
			_column.ForceReposition(true);
		}

		private void Awake()
		{
			// Going through the property rather than the field applies the button sprites at
			// startup as well.
			SlotType = BuildColumnType.BUILD;
			_slots = new List<BuildSlotRow>();
		}

		private void LateUpdate()
		{
			// Once InitSlots has set this flag, the column is repositioned in every LateUpdate
			// that follows.
			if (_awaitingReposition)
			{
				_column.ForceReposition(true);
			}
		}

		private GameObject CreateDivider()
		{
			Divider divider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
			divider.SizePixelSize(321, 1, false, 321, Divider.FivePointPivot.Center);
			return divider.gameObject;
		}

		private GameObject CreatePadding(int height)
		{
			PaddingWidget padding = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
			padding.PaddingWidthHeight = new Vector2(321, height);
			return padding.gameObject;
		}

		private void OnCollectClick(GameObject go)
		{
			if (_onCollectNowSlot != null)
			{
				// The clicked object is a child of the row, so the row and its Id are read from
				// the parent transform.
				BuildSlotRow row = go.transform.parent.GetComponent<BuildSlotRow>();
				_onCollectNowSlot(row.Id, SlotType);
			}
		}

		private void OnSpeedupClick(GameObject go)
		{
			if (_onSpeedupSlot != null)
			{
				BuildSlotRow row = go.transform.parent.GetComponent<BuildSlotRow>();
				_onSpeedupSlot(row.Id, row.CurrentGoldCost, SlotType);
			}
		}

		private void SetButtonSprites(string normal, string hover, string pressed)
		{
			_button.normalSprite = normal;
			_button.hoverSprite = hover;
			_button.pressedSprite = pressed;
			Utilities.ChangeSprite(_button.target, normal);
		}

		/// <summary>
		/// Any registered callbacks are cleared first, so register them after calling this. For
		/// maxSlots 3 the widgets are row, padding, divider, row, padding, divider, row, padding,
		/// with no divider after the last row; zero leaves an empty column and does not set the
		/// reposition flag.
		/// </summary>
		public void InitSlots(int maxSlots)
		{
			_onSpeedupSlot = null;
			_onCollectNowSlot = null;
			_slots.Clear();
			_column.ClearWidgets(false);
			Utilities.DestroyChildren(_column.gameObject);
			if (maxSlots == 0)
			{
				return;
			}

			List<GameObject> widgets = new List<GameObject>(maxSlots);
			for (int i = 0; i < maxSlots; i++)
			{
				BuildSlotRow slot = CreateSlotRow();
				_slots.Add(slot);
				widgets.Add(slot.gameObject);
				widgets.Add(CreatePadding(9));
				if (i != maxSlots - 1)
				{
					widgets.Add(CreateDivider());
				}
			}
			_column.AddWidgetsInOrder(widgets, true);

			_awaitingReposition = true;
		}

		public BuildSlotRow GetSlot(int index)
		{
			// An index past the end appends exactly one row, however far past it is. For example,
			// with 2 rows GetSlot(5) adds a third row and returns it. The divider comes first so
			// it separates the new row from the previous row's padding.
			if (index >= _slots.Count)
			{
				// Create a new slot!!
				List<GameObject> widgets = new List<GameObject>(3);
				BuildSlotRow row = CreateSlotRow();
				_slots.Add(row);
				widgets.Add(CreateDivider());
				widgets.Add(row.gameObject);
				widgets.Add(CreatePadding(9));
				_column.AddWidgetsInOrder(widgets, true);
				_column.ForceReposition(true);

				return row;
			}

			return _slots[index];
		}

		private BuildSlotRow CreateSlotRow()
		{
			BuildSlotRow row = Utilities.InstantiatePrefab("BuildSlotRow").GetComponent<BuildSlotRow>();
			row.LocaleKey = Enum.GetName(typeof(BuildColumnType), SlotType).ToLower();
			// Removing before adding keeps the handler from being attached twice to the same
			// button.
			row.GetSpeedupEventListener().OnClick -= OnSpeedupClick;
			row.GetSpeedupEventListener().OnClick += OnSpeedupClick;
			row.GetCollectEventListener().onClick -= OnCollectClick;
			row.GetCollectEventListener().onClick += OnCollectClick;
			return row;
		}

		public void RegisterCollectRowClick(OnCollectNowSlot callback)
		{
			// Unregistering first means registering the same callback twice still invokes it only
			// once per click.
			UnregisterCollectRowClick(callback);
			_onCollectNowSlot += callback;
		}

		public void UnregisterCollectRowClick(OnCollectNowSlot callback)
		{
			_onCollectNowSlot -= callback;
		}

		public void RegisterSpeedupRowClick(OnSpeedupSlot callback)
		{
			UnregisterSpeedupRowClick(callback);
			_onSpeedupSlot += callback;
		}

		public void UnregisterSpeedupRowClick(OnSpeedupSlot callback)
		{
			_onSpeedupSlot -= callback;
		}

		public UIEventListener GetButtonEventListener()
		{
			return UIEventListener.Get(_button.gameObject);
		}

		public void ShowQueueMessageHolder(bool oneLine, string text)
		{
			if (this.QueueMessageHolder != null)
			{
				this.QueueMessageHolder.gameObject.SetActive(true);
				this.QueueMessageHolder.Show(oneLine, text);
				// Scheduled by method name, so HideQueueMessageHolder runs QUEUE_TIME_OUT seconds
				// later unless it is called before then.
				Invoke("HideQueueMessageHolder", QUEUE_TIME_OUT);
			}
		}

		public void HideQueueMessageHolder()
		{
			// CancelInvoke has been seen crashing sporadically, so it is wrapped within a try catch block and those exceptions are logged
			try
			{
				// check to make sure HideQueueMessageHolder is actually invoked
				// not doing so could crash with system exception if you call CancelInvoke with the name of an invoked method that hasn't been invoked yet
				if (IsInvoking("HideQueueMessageHolder"))
				{
					CancelInvoke("HideQueueMessageHolder");
				}
			}
			catch (Exception e)
			{
				Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("Exception occurred from CancelInvoke HideQueueMessageHolder (msg: {0})", e.Message));
			}
			// This runs both from the timed Invoke and from direct calls, and it deactivates the
			// holder in either case.
			if (this.QueueMessageHolder != null)
			{
				this.QueueMessageHolder.gameObject.SetActive(false);
			}
		}
	}
}
