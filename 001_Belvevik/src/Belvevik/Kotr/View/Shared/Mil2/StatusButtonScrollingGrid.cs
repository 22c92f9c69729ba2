/*
 * Shows status buttons in a clipped strip that scrolls sideways, with left and right arrow
 * buttons. Add and Remove reparent buttons under the grid and only set a flag. LateUpdate then
 * lays out the grid and resets the drag panel once per frame, so several changes in one frame cost
 * one layout. Arrow clicks and scrollbar drags snap the panel one cell at a time. After each snap,
 * button colliders are turned on or off depending on whether the button lies inside the clipped
 * area.
 */
using UnityEngine;
using System;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	public class StatusButtonScrollingGrid : MonoBehaviour, IStatusButtonScrollingGrid
	{
		[SerializeField]
		private UIImageButton _leftArrow;
		[SerializeField]
		private UIImageButton _rightArrow;
		[SerializeField]
		private UIGrid _grid;
		[SerializeField]
		private UIDraggablePanel _dragPanel;
		[SerializeField]
		private UIScrollBar _scrollbar;
		[SerializeField]
		private GameObject _gridHolder;
		[SerializeField]
		private UISprite _scalingBg;
	
		/// <summary>
		/// Set by Add and Remove, and cleared by LateUpdate once the grid has been laid out again.
		/// </summary>
		private bool _refresh;

		/// <summary>
		/// Lower bound for the clip width in SetGridWidth.
		/// </summary>
		private static float DEFAULT_WIDTH = 400f;

		private void Awake()
		{
			UIEventListener.Get(_leftArrow.gameObject).onClick += OnLeftClick;
			UIEventListener.Get(_rightArrow.gameObject).onClick += OnRightClick;
			if( _scrollbar!=null )
			{
				_scrollbar.onDragFinished += ScrollDragFinsihed;
			}
			_refresh = false;
			// Colliders are refreshed only when a snap finishes, not after Add or SetGridWidth.
			_dragPanel.onSnapFinished += EnableDisableBoxColliders;
		}

		private void UpdateButtonState( UIImageButton button, bool enable )
		{
			button.target.spriteName = enable ? button.normalSprite : button.disabledSprite;
			button.gameObject.GetComponent<BoxCollider>().enabled = enable;
		}

		private void EnableDisableBoxColliders( int childIndexSnappedTo )
		{
			Vector4 clipRange = this._dragPanel.GetComponent<UIPanel>().clipRange;
			// Turns the centre-based clip range into a rect: clip (200, 0, 400, 100) gives x 0, y
			// 50, width 400, height 100.
			Rect displayArea = new Rect( clipRange.x - (clipRange.z*0.5f), clipRange.y+(clipRange.w*0.5f), clipRange.z, clipRange.w );
			for ( int i = 0; i < Count; i++ )
			{
				StatusButton button = Get(i);

				// The test point is shifted 10 to the right and by the rect's own y. So vertically
				// a button passes when its local y is between 0 and the clip height. With the rect
				// above, a button at x 380 tests 390 and stays clickable; one at x 390 tests 400,
				// which falls on the exclusive right edge, so it is switched off.
				bool showButton = displayArea.Contains( button.transform.localPosition + new Vector3( 10, displayArea.y, 0 ) );
				button.EnableCollider( showButton );

				// A button scrolled out of view also hides any commander action tab inside it.
				if( !showButton )
				{
					CommanderActionTab commander = button.gameObject.GetComponentInChildren<CommanderActionTab>();
					if( commander != null )
					{
						commander.Hide();
					}
				}
			}
		}

		private void LateUpdate()
		{
			if( _refresh )
			{
				_refresh = false;

				_grid.repositionNow = true;
				_grid.Reposition();

                _dragPanel.ResetPosition();
			}
		}


		public void SetGridWidth( float width, Vector2 offset, bool showBackground, Vector2 backgroundSize )
		{
			if( showBackground && _scalingBg != null )
			{
				_scalingBg.width = Convert.ToInt32(backgroundSize.x);
				_scalingBg.height = Convert.ToInt32(backgroundSize.y);
			}

			if( offset != Vector2.zero )
			{
				_leftArrow.transform.localPosition = new Vector3(_leftArrow.transform.localPosition.x + offset.x, _leftArrow.transform.localPosition.y + offset.y, _leftArrow.transform.localPosition.z);
				_gridHolder.transform.localPosition = new Vector3(_gridHolder.transform.localPosition.x + offset.x, _gridHolder.transform.localPosition.y + offset.y, _gridHolder.transform.localPosition.z);
			}

			if( _scalingBg != null )
			{
				_scalingBg.enabled = showBackground;
			}
			
			if( _dragPanel.horizontalScrollBar != null )
			{
				_dragPanel.horizontalScrollBar.background.width = Convert.ToInt32(width);
			}

			// The background and scrollbar widths above use the width as passed; only the clip
			// range is floored at 400. For example, width 300 gives clip centre 200 and width 400,
			// so the clip spans 0 to 400 in panel space.
			width = Mathf.Max( DEFAULT_WIDTH, width );

			float x = width * 0.5f;
			float y = _dragPanel.panel.clipRange.y;
			float z = _dragPanel.panel.clipRange.w;
			_dragPanel.panel.clipRange = new Vector4(x, y, width, z);

			float px = _rightArrow.gameObject.transform.localPosition.y;
			float pz = _rightArrow.gameObject.transform.localPosition.z;

			// Puts the right arrow past the clip's right edge, measured from the grid holder,
			// which the offset step above has already moved.
			_rightArrow.gameObject.transform.localPosition = new Vector3(_gridHolder.transform.localPosition.x + width + offset.x, px + offset.y, pz);
		}

		public void Add( StatusButton button )
		{
			button.GetDragPanelContents().draggablePanel = _dragPanel;

			UIPanel panel = button.gameObject.GetComponent<UIPanel>();
			if( panel != null )
			{
				panel.cascadeClipping = true;
				panel.parentClippingPanel = _dragPanel.gameObject.GetComponent<UIPanel>();
			}

			button.transform.parent = _grid.transform;
			button.transform.localPosition = Vector3.zero;
			button.transform.localScale = Vector3.one;

			// Layout waits until LateUpdate, so Count changes at once but positions are updated
			// only at the end of the frame.
			_refresh = true;
		}
		
		public void Remove( StatusButton button )
		{
			_grid.repositionNow = true;
			_dragPanel.ResetPosition();
			
			// Detaching removes the button from Count and Get at once; the button object itself is
			// not destroyed.
			button.transform.parent = null;
			
			_refresh = true;
		}
		
		public StatusButton Get( int index )
		{
			// The index follows the grid's child order; a child without a StatusButton returns
			// null.
			return _grid.transform.GetChild(index).gameObject.GetComponent<StatusButton>();
		}

		public int Count
		{
			get
			{
				return _grid.transform.childCount;
			}
		}

		public void EnableArrowButtons( bool enable )
		{
			_leftArrow.gameObject.SetActive(enable);
			_rightArrow.gameObject.SetActive(enable);
		}
		
		private void OnLeftClick( GameObject go )
		{
			if( !_dragPanel.atBeginning )
			{
				_dragPanel.SnapToGridPrevious();
			}
			
			// The scrollbar is refreshed even when the panel is already at the first cell.
			_dragPanel.UpdateScrollbars( false );
		}
		
		private void ScrollDragFinsihed()
		{
			// Every finished scrollbar drag moves to the next cell unless the panel is already at
			// the end.
			if( !_dragPanel.atEnd )
			{
				_dragPanel.SnapToGridNext();
			}
			_dragPanel.UpdateScrollbars( false );
		}
		
		private void OnRightClick( GameObject go )
		{
			if( !_dragPanel.atEnd )
			{
				_dragPanel.SnapToGridNext();
			}
			
			_dragPanel.UpdateScrollbars( false );
		}
		
		public void SetMaxNumCommanders( int maxCommanders )
		{

		}
		
		public void SetNumCommandersRostered( int numCommandersRostered )
		{
		}
	}
}
