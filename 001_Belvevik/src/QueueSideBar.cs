/*
 * Drives a side bar that shows three queue widgets, for building, recruiting and research. SetData
 * pushes the counts and collect flags into the widgets. ShowSideBar and HideSideBar play the same
 * tween group in opposite directions, and hiding also raises OnSideBarHide. Awake has to run first
 * because it caches the tween group and wires the click listener to HideSideBar. QueueItemStarted
 * and QueueItemFinished send each widget a short localized message, which the widget hides on a
 * timer.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;

public class QueueSideBar : MonoBehaviour
{
    
	public enum QueueType{
		Builders,
		Recruiters,
		Researchers
	}

    public delegate void OnSideBarHideDelegate();

    [SerializeField]
	private QueueWidgetItem _builders;

    [SerializeField]
	private QueueWidgetItem _recruiters;

    [SerializeField]
	private QueueWidgetItem _researchers;

    /// <summary>
    /// Raised after the hide tween starts, whether the hide came from a click or a direct call; it
    /// can be null.
    /// </summary>
    public OnSideBarHideDelegate OnSideBarHide;

    [SerializeField]
    private UIEventListener _eventListener;

    private TweenGroup _tweenGroup;

	void Awake(){
	    // Taken from this same GameObject, so the side bar needs a TweenGroup component beside it
	    // or the show and hide calls will fail.
	    _tweenGroup = GetComponent<TweenGroup>();
        _eventListener.onClick += HideSideBar;
	}
	
    public void SetData(int buildQueueItems, bool builderCollect, int recruitQueueItems, bool recruiterCollect, int researchQueueItems, bool researchCollect)
    {
        // Each ShowComplete is set before the matching Text, because the Text setter reads
        // ShowComplete to choose the green bubble or the normal one.
        _builders.ShowComplete = builderCollect;
        _builders.Text = buildQueueItems;
        _recruiters.ShowComplete = recruiterCollect;
        _recruiters.Text = recruitQueueItems;
        _researchers.ShowComplete = researchCollect;
        _researchers.Text = researchQueueItems;		
	}

    public void ShowNotification(string notificationText, QueueType type)
    {
    }

	public void ShowSideBar(){
        // Play(false) shows the bar and Play(true) hides it, so the argument only gives the tween
        // direction.
        _tweenGroup.Play(false);
	}

	/// <summary>
	/// Takes a GameObject so it fits the listener's onClick signature; the argument is not used.
	/// </summary>
	public void HideSideBar(GameObject go){
        _tweenGroup.Play(true);

        if (OnSideBarHide != null)
        {
            OnSideBarHide();
        }
	}

	public void QueueItemStarted(QueueType type){
		switch(type){
		    case QueueType.Builders:
		        // Messages for a start pass true for oneLine, and messages for a finish pass
		        // false.
		        _builders.ShowQueueMessageHolder(true, L10NUtils.Localize("queue_building_started"));
			    break;
		
		    case QueueType.Recruiters:
                _recruiters.ShowQueueMessageHolder(true, L10NUtils.Localize("queue_recruitment_started"));
			    break;
				
			case QueueType.Researchers:
			    _researchers.ShowQueueMessageHolder(true, L10NUtils.Localize("queue_research_started"));
			    break;
		}
	}

	public void QueueItemFinished(QueueType type){
		switch(type){
		    case QueueType.Builders:
		        _builders.ShowQueueMessageHolder(false, L10NUtils.Localize("queue_building_finished"));
			    break;
		
		    case QueueType.Recruiters:
				_recruiters.ShowQueueMessageHolder(false, L10NUtils.Localize("queue_recruitment_finished"));
			    break;
				
			case QueueType.Researchers:
				_researchers.ShowQueueMessageHolder(false, L10NUtils.Localize("queue_research_finished"));
			    break;
		}
	}
}
