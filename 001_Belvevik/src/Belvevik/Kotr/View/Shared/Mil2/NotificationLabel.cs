/*
 * Shows a notification count badge made of a label with the total and one of two sprites, picked
 * by whether any items are unread. Setting Type swaps the art on both sprites. SetCount decides
 * which sprite, and whether the label, is visible.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	/// <summary>
	/// NotificationLabel.cs
	/// </summary>
	public class NotificationLabel : MonoBehaviour 
	{
		public enum LabelType
		{
			Normal, Unread
		}

		public UISprite _unreadSprite;
		public UISprite _normalSprite;
		public UILabel _label;
		LabelType _type;

		public LabelType Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
				if(_type == LabelType.Normal)
				{
					Utilities.ChangeSprite(_unreadSprite, "notification_red");
					Utilities.ChangeSprite(_normalSprite, "notification_red");
				}
				else if(_type == LabelType.Unread)
				{
					Utilities.ChangeSprite(_unreadSprite, "notification_green");
					Utilities.ChangeSprite(_normalSprite, "notification_grey");
				}
			}
		}

		public void SetCount(int totalCount, int unreadCount)
		{
			// With (3, 0) the normal sprite and the label "3" show, and with (0, 0) everything is
			// hidden. Any unread count shows the unread sprite instead, while the label still
			// shows the total.
			bool hasAny = totalCount > 0 || unreadCount > 0;
			_unreadSprite.gameObject.SetActive(hasAny && unreadCount > 0);
			_normalSprite.gameObject.SetActive(hasAny && unreadCount == 0);

			_label.text = L10NUtils.LocalizeNumber(totalCount);
			_label.gameObject.SetActive(hasAny);
		}

		public void SetCount(int totalCount)
		{
			SetCount(totalCount, 0);
		}
	}
}
