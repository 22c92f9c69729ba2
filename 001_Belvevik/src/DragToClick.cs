using UnityEngine;

/// <summary>
/// Turns a drag in one direction on this collider into a click on a target, so a swipe can close a
/// window.
/// </summary>
public class DragToClick : MonoBehaviour
{
	public enum Direction
	{
		DTC_LEFT,
		DTC_RIGHT,
		DTC_UP,
		DTC_DOWN
	}

	private Direction _direction;
	private GameObject _target;

	public void SetDirection(Direction direction)
	{
		_direction = direction;
	}

	public void SetTarget(GameObject target)
	{
		_target = target;
	}

	/// <summary>
	/// A drag mostly along the set direction sends OnClick to the target.
	/// </summary>
	private void OnDrag(Vector2 delta)
	{
		bool along;
		switch (_direction)
		{
			case Direction.DTC_LEFT: along = delta.x < 0f && Mathf.Abs(delta.x) > Mathf.Abs(delta.y); break;
			case Direction.DTC_RIGHT: along = delta.x > 0f && Mathf.Abs(delta.x) > Mathf.Abs(delta.y); break;
			case Direction.DTC_UP: along = delta.y > 0f && Mathf.Abs(delta.y) > Mathf.Abs(delta.x); break;
			default: along = delta.y < 0f && Mathf.Abs(delta.y) > Mathf.Abs(delta.x); break;
		}
		if (along && _target != null)
		{
			UICamera.Notify(_target, "OnClick", null);
		}
	}
}
