using UnityEngine;

/// <summary>
/// The pan and zoom of the settlement scene. Menus can ask that the next tap on the background
/// does not dismiss them, and the workers overlay pans back to the settlement's centre.
/// </summary>
public class SettlementTouchCapture : PanZoom
{
	private bool _ignoreNextDismissal;

	public void IgnoreNextDismissal()
	{
		_ignoreNextDismissal = true;
	}

	public void PanToCenter()
	{
		PanToPosition(Vector2.zero);
	}

	/// <summary>
	/// The press after IgnoreNextDismissal is dropped, so it cannot count as a tap on the
	/// background.
	/// </summary>
	protected override void OnPress(bool pressed)
	{
		if (pressed && _ignoreNextDismissal)
		{
			_ignoreNextDismissal = false;
			_possibleTap = false;
			return;
		}
		base.OnPress(pressed);
	}
}
