/*
 * Shows a message in either a one-line or a two-line layout; exactly one group is active, and only
 * that group's label text is changed.
 */
using UnityEngine;

public class QueueMessageHolder : MonoBehaviour
{
	[SerializeField]
	private UILabel _oneLineLabel;
	[SerializeField]
	private GameObject _oneLineGroup;
	[SerializeField]
	private UILabel _twoLineLabel;
	[SerializeField]
	private GameObject _twoLineGroup;

	public void Show(bool oneLine, string text)
	{
		_oneLineGroup.SetActive(oneLine);
		_twoLineGroup.SetActive(!oneLine);
		if (oneLine)
		{
			_oneLineLabel.text = text;
		}
		else
		{
			_twoLineLabel.text = text;
		}
	}
}
