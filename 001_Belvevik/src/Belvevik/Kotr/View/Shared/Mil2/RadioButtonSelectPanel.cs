/*
 * Drives a collapsible panel of radio buttons, each paired with a name, an inner UI object and an
 * optional notification marker. Checking a button shows its inner object and expands the panel
 * through a tween. Unchecking with nothing else on collapses it. ExpandState runs Minimized,
 * Expanding, Expanded, Minimizing and back to Minimized, and the tween's finish handlers complete
 * each move. Every state assignment is reported to the registered listeners, and markers are shown
 * when minimized and hidden on expand.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.StateManager.API;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	public class RadioButtonSelectPanel : MonoBehaviour
	{
		public delegate void OnStateChange(State newExpandState);

		public enum State
		{
			Minimized,
			Minimizing,
			Expanding,
			Expanded
		}

		[SerializeField] private List<RadioButtonAndUI> _buttons;
		[SerializeField] private GameObject	_backgroundMinimized;
		[SerializeField] private GameObject	_expandedPanel;
		[SerializeField] private TweenGroup	_appearTweenGroup;

		string _innerPanelName;

		OnStateChange _onStateChange;
		State _expandState;

		public State ExpandState
		{
			get
			{
				return _expandState;
			}
			// Notifies the listeners on every assignment, even when the value does not change.
			protected set
			{
				_expandState = value;
				if(_onStateChange != null)
				{
					_onStateChange(_expandState);
				}
			}
		}

		public void InitUI (params object[] args)
		{

		}
		
		public void ShowUI (OnAnimationCompleted callback)
		{			
			ExpandUI(callback);
		}
		
		public void HideUI (OnAnimationCompleted callback)
		{
			CollapseUI(callback);
		}

		/// <summary>
		/// Removing ModeChange before adding it keeps at most one subscription per button.
		/// </summary>
		void Start()
		{
			ExpandState = State.Minimized;

			foreach (RadioButtonAndUI rbau in _buttons)
			{
				rbau.button.onStateChange -= ModeChange;
				rbau.button.onStateChange += ModeChange;
				if(rbau.notificationLabel != null)
					rbau.notificationLabel.SetActive(true);

				if (rbau.uiObject != null)
				{
					rbau.uiObject.SetActive(false);
				}
			}
		}



		/// <summary>
		/// Binds to the first entry whose name matches and stops there; a name with no match is
		/// ignored.
		/// </summary>
		public void SetInnerPanel(string name, GameObject innerPanelGo, GameObject notificationGo)
		{
			foreach (RadioButtonAndUI rbau in _buttons)
			{
				if(rbau.name.Equals(name))
				{
					rbau.uiObject = innerPanelGo;
					rbau.notificationLabel = notificationGo;
					break;
				}
			}
		}


		public void SetButtonActive(string name, bool active)
		{
			foreach (RadioButtonAndUI rbau in _buttons)
			{
				if(rbau.name.Equals(name))
				{
					rbau.InUse = active;
				}
			}
		}

		/// <summary>
		/// Removing first means a delegate registered twice is still called only once per change.
		/// </summary>
		public void RegisterStateChange(OnStateChange callback)
		{
			_onStateChange -= callback;
			_onStateChange += callback;
		}

		public string GetCurrentPanelName()
		{
			return _innerPanelName;
		}
		
		public void Appear()
		{
			ExpandUI(null);
		}
		
		public void Collapse()
		{
			CollapseUI(null);
		}

		public void OnCollapseButtonPressed()
		{
			foreach (RadioButtonAndUI rbau in _buttons)
			{
				if(rbau.button.isChecked)
				{
					rbau.button.isChecked = false;
				}
			}
		}

		public void ExpandButton(string name)
		{
			foreach(RadioButtonAndUI rbau in _buttons)
			{
				if(rbau.name.Equals(name))
				{
					rbau.button.isChecked = true;
				}
			}
		}

		
		
		/// <summary>
		/// Does nothing while already minimizing or minimized. Clearing onFinished drops the expand
		/// handler and any earlier caller callback, so when the reverse tween ends only
		/// MinimizeFinished and this call's callback run. The callback is rebound to the tween
		/// group's delegate type with CreateDelegate, so its method must fit that signature or
		/// CreateDelegate throws.
		/// </summary>
		void CollapseUI(OnAnimationCompleted callback)
		{
			if(ExpandState != State.Minimizing && ExpandState != State.Minimized)
			{
				ExpandState = State.Minimizing;
				_appearTweenGroup.onFinished = null;
				_appearTweenGroup.onFinished -= MinimizeFinished;
				_appearTweenGroup.onFinished += MinimizeFinished;
				if(callback != null)
				{
					_appearTweenGroup.onFinished += (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
				}
				_appearTweenGroup.Play(false);
			}
		}
		
		/// <summary>
		/// Completes the collapse by swapping to the minimized background, unchecking every button
		/// and showing the markers again.
		/// </summary>
		void MinimizeFinished(MonoBehaviour tweengroup)
		{
			ExpandState = State.Minimized;
			_expandedPanel.SetActive(false);
			_backgroundMinimized.SetActive(true);

			foreach (RadioButtonAndUI rbau in _buttons)
			{
				rbau.button.isChecked = false;
				if(rbau.notificationLabel != null)
					rbau.notificationLabel.SetActive(true);
			}
		}
		
		/// <summary>
		/// Does nothing while expanding or expanded, but a collapse still in progress is reversed,
		/// because Minimizing does not block it. The expanded panel is activated before the tween
		/// plays forward, so it is visible during the animation.
		/// </summary>
		void ExpandUI(OnAnimationCompleted callback)
		{
			if(ExpandState != State.Expanding && ExpandState != State.Expanded)
			{
				_backgroundMinimized.SetActive(false);
				_expandedPanel.SetActive(true);
				
				ExpandState = State.Expanding;
				_appearTweenGroup.onFinished = null;
				_appearTweenGroup.onFinished -= ExpandFinished;
				_appearTweenGroup.onFinished += ExpandFinished;
				if(callback != null)
				{
					_appearTweenGroup.onFinished += (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
				}
				_appearTweenGroup.Play(true);

				foreach (RadioButtonAndUI rbau in _buttons)
				{
					if(rbau.notificationLabel != null)
						rbau.notificationLabel.SetActive(false);
				}
			}
		}
		
		void ExpandFinished(MonoBehaviour tweengroup)
		{
			ExpandState = State.Expanded;
		}

		void CollapseButtonPressed (GameObject go)
		{
			foreach (RadioButtonAndUI rbau in _buttons)
			{
				rbau.button.isChecked = false;
			}
		}
		
		/// <summary>
		/// Handles a check change on any button. When a button turns on, only its inner object is
		/// shown, its name becomes the current panel name and the panel expands. A button turning
		/// off matches no entry, so every inner object is hidden and the panel collapses.
		/// </summary>
		void ModeChange(bool on, RadioButton button)
		{
			bool viewingSomething = false;

			foreach (RadioButtonAndUI rbau in _buttons)
			{
				if(on && rbau.button.Equals(button))
				{
					if(rbau.uiObject != null)
					{
						rbau.uiObject.SetActive(true);
					}
					viewingSomething = true;
					_innerPanelName = rbau.name;
					Appear();
				}
				else if(rbau.uiObject != null)
				{
					rbau.uiObject.SetActive(false);
				}
			}

			if(!viewingSomething)
			{
				Collapse();
			}
		}
	}

	[System.Serializable]
	public class RadioButtonAndUI
	{
		public string name;
		public RadioButton button;
		public GameObject uiObject;
		public GameObject notificationLabel;

		private bool _inUse;

		/// <summary>
		/// Setting InUse also shows or hides the button's GameObject.
		/// </summary>
		public bool InUse
		{
			get
			{
				return _inUse;
			}
			set
			{
				_inUse = value;
				button.gameObject.SetActive(value);
			}
		}
	}
}
