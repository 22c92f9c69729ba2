using UnityEngine;

/// <summary>
/// Tweens the centre of the object's box collider, so a touch area can follow a panel that grows.
/// </summary>
public class TweenBoxColliderCenter : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		GetComponent<BoxCollider>().center = Vector3.Lerp(from, to, factor);
	}
}
