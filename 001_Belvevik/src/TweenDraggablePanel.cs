using UnityEngine;

/// <summary>
/// Tweens the clipping of the object's panel: its centre and its size (x and y are used).
/// </summary>
public class TweenDraggablePanel : UITweener
{
	public Vector3 fromCenter;
	public Vector3 toCenter;
	public Vector3 fromSize;
	public Vector3 toSize;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		Vector3 center = Vector3.Lerp(fromCenter, toCenter, factor);
		Vector3 size = Vector3.Lerp(fromSize, toSize, factor);
		GetComponent<UIPanel>().clipRange = new Vector4(center.x, center.y, size.x, size.y);
	}
}
