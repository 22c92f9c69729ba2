/*
 * Switches between a pair of expand and contract buttons and forwards clicks to public delegates.
 * Either button toggles the stored state and then calls StatsButtonDelegate; the info button calls
 * InfoButtonDelegate.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Services;

public class StatsButtonsAndInfoButton : MonoBehaviour
{
	[SerializeField]
	private UIImageButton _expandButton;
	[SerializeField]
	private UIImageButton _contractButton;
	[SerializeField]
	private UIImageButton _infoButton;
	public UIEventListener.VoidDelegate InfoButtonDelegate;
	public UIEventListener.VoidDelegate StatsButtonDelegate;

	private bool _expanded;

	/// <summary>
	/// Exactly one of the two buttons is active, so whichever is visible is the action the next
	/// click will perform.
	/// </summary>
	public void SetExpanded( bool expanded )
	{
		_expanded = expanded;
		_expandButton.gameObject.SetActive( expanded == false );
		_contractButton.gameObject.SetActive( expanded == true );
	}

	private void Start()
	{
		UIEventListener.Get(_expandButton.gameObject).onClick += this.ChangeStateClicked;
		UIEventListener.Get(_contractButton.gameObject).onClick += this.ChangeStateClicked;
		UIEventListener.Get(_infoButton.gameObject).onClick += this.InfoButtonClicked;
	}
	
	private void InfoButtonClicked( GameObject go )
	{
		if ( InfoButtonDelegate != null )
		{
			InfoButtonDelegate(go);
		}
	}

	private void ChangeStateClicked( GameObject go )
	{
		// The state is flipped before the delegate runs, so the delegate sees the buttons already
		// switched.
		this.SetExpanded(!_expanded);
		if ( StatsButtonDelegate != null )
		{
			StatsButtonDelegate(go);
		}
	}
}
