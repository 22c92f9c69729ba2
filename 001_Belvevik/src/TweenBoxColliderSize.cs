using UnityEngine;

/// <summary>
/// Tweens the size of the object's box collider, so a touch area can follow a panel that grows.
/// </summary>
public class TweenBoxColliderSize : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		GetComponent<BoxCollider>().size = Vector3.Lerp(from, to, factor);
	}
}
