using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.Shared.UI.Widget.API
{
	/// <summary>
	/// Widget with a show and a hide transition. Shown changes at the start of Show and Hide;
	/// InViewTransition stays true until the subclass's transition reports NotifyShowComplete or
	/// NotifyHideComplete; the latter calls the registered hide callbacks.
	/// </summary>
	public abstract class ShowableWidget : MonoBehaviour, IShowable
	{
		private class Registration
		{
			public ShowableWidgetCallback callback;
			public bool removeAfterCall;
		}

		private List<Registration> _hideCompleteCallbacks = new List<Registration>();

		public bool Shown { get; private set; }

		public bool InViewTransition { get; private set; }

		protected virtual void Awake()
		{
		}

		public virtual void Show()
		{
			Shown = true;
			InViewTransition = true;
		}

		public virtual void Hide()
		{
			Shown = false;
			InViewTransition = true;
		}

		public void RegisterHideCompleteCallback(ShowableWidgetCallback callback, bool removeAfterCall)
		{
			_hideCompleteCallbacks.Add(new Registration() { callback = callback, removeAfterCall = removeAfterCall });
		}

		/// <summary>
		/// Scales target to scale over duration seconds, then calls the method named callbackName
		/// on this widget.
		/// </summary>
		protected void ChangeScale(Vector3 scale, string callbackName, GameObject target, float duration)
		{
			target.transform.localScale = scale;
			Invoke(callbackName, duration);
		}

		protected void NotifyShowComplete()
		{
			InViewTransition = false;
		}

		protected void NotifyHideComplete()
		{
			InViewTransition = false;
			CallCallbacks(_hideCompleteCallbacks);
		}

		private void CallCallbacks(List<Registration> registrations)
		{
			foreach (Registration registration in registrations.ToArray())
			{
				if (registration.removeAfterCall)
				{
					registrations.Remove(registration);
				}
				registration.callback(this);
			}
		}
	}
}
