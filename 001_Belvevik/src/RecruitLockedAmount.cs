/*
 * Sets its label on start to the localized recruit amount text formatted with 1.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

public class RecruitLockedAmount : MonoBehaviour
{

	[SerializeField]
	private UILabel _label;

	// Use this for initialization
	void Start ()
	{
		_label.text = string.Format(L10NUtils.Localize("recruit_amount_label"), 1);
	
	}
}
