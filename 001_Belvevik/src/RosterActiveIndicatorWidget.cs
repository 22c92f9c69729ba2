using UnityEngine;
using System.Collections.Generic;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Row of roster slot lights with a count label: numActive of numSlots lit.
/// </summary>
public class RosterActiveIndicatorWidget : MonoBehaviour
{
	[SerializeField]
	private UILabel _countLabel;
	[SerializeField]
	private List<UISprite> _slotLights = new List<UISprite>();

	public void Init(int numSlots, int numActive)
	{
		_countLabel.text = string.Format("{0}/{1}", L10NUtils.LocalizeNumber(numActive), L10NUtils.LocalizeNumber(numSlots));
		for (int i = 0; i < _slotLights.Count; i++)
		{
			_slotLights[i].gameObject.SetActive(i < numSlots);
			_slotLights[i].alpha = i < numActive ? 1f : 0.35f;
		}
	}
}
