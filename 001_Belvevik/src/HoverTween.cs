/*
 * Plays a tween group forward on hover-in or press-over and backward on exit, each trigger gated
 * by its own flag and skipped without a group.
 */
using UnityEngine;
using Belvevik.Shared.Utility;

public class HoverTween : MonoBehaviour {
    public TweenGroup _tweenGroup;
    public bool ActivePressedOver;
    public bool ActiveOnHover = true;

    private void OnHover(bool isOver) {
        if( ActiveOnHover && _tweenGroup!= null ) {
            _tweenGroup.Play( isOver );
        }
    }
    
    private void PressedOver(bool isOver) {
		if ( ActivePressedOver && _tweenGroup != null ) {
		    _tweenGroup.Play( isOver );
		}
    }
}
