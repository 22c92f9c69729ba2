/*
 * Sizes a scrolling label's tween by its line count: with n newline characters the tween lasts 4n
 * seconds and the label starts 33n units lower. Three newlines give 12 seconds and y -99.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(TweenPosition), typeof(UILabel))]
public class SetScrollTextSpeed : MonoBehaviour
{
	public float SecondsPerTextLine = 4f;

	public float InitialYOffsetPerLine = 33f;

	private void Start()
	{
		int newlineCount = base.GetComponent<UILabel>().text.Split(new char[]
		{
			'\n'
		}).Length - 1;
		TweenPosition tweenPosition = base.GetComponent<TweenPosition>();
		tweenPosition.duration = this.SecondsPerTextLine * newlineCount;
		base.transform.localPosition = new Vector3(base.transform.localPosition.x, this.InitialYOffsetPerLine * newlineCount * -1f, base.transform.localPosition.z);
	}
}
