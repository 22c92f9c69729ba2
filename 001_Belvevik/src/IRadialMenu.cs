/*
 * Declares a radial menu contract together with its callback types and the five states it moves
 * through. A menu is set up with an id and a centre icon, and it exposes its segments and footer.
 * It can appear, be dismissed, select a segment, or switch interaction on or off with an optional
 * spinner. Callers hook in through a state listener and three handler setters.
 */
using System.Collections.Generic;

public delegate void OnRadialAppeared();
public delegate void OnRadialDismissed();
public delegate void OnStateChanged(RadialState state);
public delegate void OnProgressResetComplete();
public delegate void OnMenuPressed();  

public enum RadialState : int 
{
	kDismissed = 0,
	kAppearing,
	kDismissing,
	kAppearedNoSegmentSelected,
	kAppearedSegmentSelected
}

public interface IRadialMenu 
{
    string              MenuId { get; }
    void                SetupMenu(string menuId, string centerIconSpriteName);
	List<RadialSegment> GetSegments();

    void                SetState(RadialState state);
	RadialState         GetState();

	void                SelectSegment(RadialSegment segment);
    void                EnableInteraction(bool enable, bool showSpinner);
	bool                IsVisible();

	void                Appear();
	void                Dismiss();
	void                DismissPopout();
	bool                IsPopoutActive();

	void                AddStateListener(OnStateChanged listener, bool preRemove = true);
	IRadialFooter       GetFooter();

	void				SetMenuPressedHandler( OnMenuPressed handler );
	void				SetRadialAppearedHandler( OnRadialAppeared handler );
	void				SetRadialDismissedHandler( OnRadialDismissed handler );
}
