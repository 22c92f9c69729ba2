/*
 * Wraps a network image button and a countdown label. Callers get the button or its event listener
 * to hook up clicks, and pass in the remaining time in milliseconds, which is shown as localized
 * text. They call NotifyNetworkActivityComplete once the request started by a click has finished.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	public class TimeButton : MonoBehaviour
	{
		[SerializeField]
		private UINetworkImageButton _button;
		[SerializeField]
		private UILabel _timeLabel;
		[SerializeField]
		private BaseTutorialStateHandler _tutorialHandler;

		public BaseTutorialStateHandler TutorialHandler
		{
			get
			{
				return _tutorialHandler;
			}
		}

		public UINetworkImageButton GetButton()
		{
			return _button;
		}

		public void SetTimeRemaining( long millis )
		{
			_timeLabel.text = L10NUtils.LocalizeTime(millis);
		}

		public UIEventListener GetEventListener()
		{
			// Returns null if the button object has no UIEventListener attached.
			return _button.gameObject.GetComponent<UIEventListener>();
		}
		
		public void SetButtonText( string text)
		{
			_button._label.text = text;
		}

		public void NotifyNetworkActivityComplete()
		{
			_button.OnNetworkActivityComplete();
		}

		public void SetEnabled( bool enabled )
		{
			// Button and label are always shown or hidden together.
			_button.gameObject.SetActive( enabled );
			_timeLabel.gameObject.SetActive( enabled );
		}
	}
}
