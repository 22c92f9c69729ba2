/*
 * Moves a footer panel under the scene's BottomAnchor object on start, then slides it in or out
 * through the panel's TweenGroup and records whether it was last shown or hidden.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale; // for L10N
using Belvevik.StateManager.API;
using Belvevik.Shared.UI;

public class BottomFooter : MonoBehaviour
{	
	//------------------
	// View Properties (Unity)
    //------------------
	public UnityEngine.Transform _bottomAnchor;
	public UnityEngine.Transform _footerPanel;

	//------------------
	// Internal Properties
    //------------------
	protected TweenGroup _tweenGroup;
	protected bool _footerHidden = true; // Footer starts off hidden
	protected bool _isVisible = true;
	
	//------------------
	// Methods
    //------------------
	public void SetVisisble(bool visible) { _isVisible = visible; }
	/// <summary>
	/// Reports the state left by the last Show or Hide call; before either has run it returns
	/// false.
	/// </summary>
	public bool IsVisisble() { return !_footerHidden; }

	protected virtual void Start ()
	{
		_footerPanel.transform.parent = GameObject.Find("BottomAnchor").transform;
		_footerPanel.transform.localPosition = new Vector3(0,-500,600);
		_footerPanel.transform.localScale = new Vector3(1,1,1);
		
		_tweenGroup = _footerPanel.GetComponent<TweenGroup>();
	}

	/// <summary>
	/// Needs Start to have run first, because _tweenGroup is only fetched there.
	/// </summary>
	public void Show() {
		_tweenGroup.Play(true);
		_footerHidden = false;
	}

	public void Hide() {
		_tweenGroup.Play(false);
		// Set right after starting the tween, so IsVisisble reports hidden while the panel is
		// still animating out.
		_footerHidden = true;
	}
}
