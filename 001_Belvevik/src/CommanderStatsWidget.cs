/*
 * Fills a fixed pool of paired label and value UILabels, one row per troop bonus, and hides the
 * rows that are left over. The background sprite and box collider are then resized to reach just
 * past the last shown row. SetAll reports whether the row count matches the previous call, using
 * the count kept in prevNumActive between calls. Two private helpers format a stat and its
 * modifier with localized patterns chosen by the modifier's sign.
 */
using System.Collections.Generic;
using UnityEngine;

using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;

/**
 * @brief Shows a series of stat bonuses below troop/commander.  List can be dynamic so they will resize
 * Use in conjunction to the stats widget.
 */
public class CommanderStatsWidget : MonoBehaviour
{
	///////////////////////////////////////////////////////////////////////////
	// CONSTANTS
	///////////////////////////////////////////////////////////////////////////

	const float BOTTOM_PAD = 15.0f;

	///////////////////////////////////////////////////////////////////////////
	// INTERNALS
	///////////////////////////////////////////////////////////////////////////

	/**
	 * @brief Previously number active when config was set.
	 */
    int prevNumActive = 0;


	///////////////////////////////////////////////////////////////////////////
	// INTERNALS
	///////////////////////////////////////////////////////////////////////////

	[SerializeField]
    List<UILabel> _labels = null;

	/// <summary>
	/// Matched to _labels by index; both lists need at least one entry and at least as many entries
	/// as there are bonuses passed to SetAll.
	/// </summary>
	[SerializeField]
    List<UILabel> _values = null;

	[SerializeField]
    GameObject _background = null;

	[SerializeField]
    BoxCollider _collider = null;
	

	///////////////////////////////////////////////////////////////////////////
	// PUBLIC
	///////////////////////////////////////////////////////////////////////////

	private void SetNormalStatValue(UILabel label, int statValue, int statModifier)
	{
		// A zero modifier uses the one-argument pattern; otherwise the value and the signed
		// modifier go to the add or minus pattern, so the minus pattern receives a negative
		// number.
		if (statModifier == 0)
		{
			label.text = string.Format(L10NUtils.Localize("stats_value_normal"), statValue) ;
		}
		else if (statModifier > 0)
		{
			label.text = string.Format(L10NUtils.Localize("stats_value_normal_add"), statValue, statModifier);
		}
		else 
		{
			label.text = string.Format(L10NUtils.Localize("stats_value_normal_minus"), statValue, statModifier);
		}
	}

	/// <summary>
	/// Same sign-based choice as SetNormalStatValue, but with the "fixed" pattern keys.
	/// </summary>
	private void SetFixedStatValue(UILabel label, int statValue, int statModifier)
	{
		if (statModifier == 0)
		{
			label.text = string.Format(L10NUtils.Localize("stats_value_fixed"), statValue) ;
		}
		else if (statModifier > 0)
		{
			label.text = string.Format(L10NUtils.Localize("stats_value_fixed_add"), statValue, statModifier);
		}
		else 
		{
			label.text = string.Format(L10NUtils.Localize("stats_value_fixed_minus"), statValue, statModifier);
		}
	}

    public void EnableBackground(bool enabled)
	{
		_background.SetActive(enabled);
	}

    public bool SetAll(List<TroopBonus> bonuses)
    {
        int cur = 0;
        bool same = false;
		
        foreach (TroopBonus troopBonus in bonuses)
        {
			// The multiplier is scaled to a truncated percentage: 0.25 gives "+25%" in green, -0.1
			// gives "-10%" in red, and 0 gives "0%" in green with no plus sign.
			int displayBonus = (int)(troopBonus.Multiplier * 100);
			
			_labels[cur].gameObject.SetActive(true);
			_values[cur].gameObject.SetActive(true);
			_labels[cur].text = GetUnitName(troopBonus.UnitId).ToUpperDigit();
			_values[cur].text = (displayBonus > 0 ? "+" : string.Empty) + displayBonus + "%";
			_values[cur].color = displayBonus >= 0 ? Utilities.KOTR_Green_Color : Utilities.KOTR_Red_Color;
			
			cur++;
        }

        // Sizing is measured from the last bonus row (the first row when there are none).
        int last = Mathf.Max(cur - 1, 0);
        Vector2 size = _labels[last].font.CalculatePrintedSize(_labels[last].text, true, UIFont.SymbolStyle.None);
        // Height is the last row's depth below the widget origin plus its printed text height plus
        // padding, and the background adds padding again; e.g. y = -60 and text height 20 give h =
        // 95 and background = 110.
        float h = -_labels[last].gameObject.transform.localPosition.y + size.y + BOTTOM_PAD;
        float background = h + BOTTOM_PAD;
		 
        _background.GetComponent<UISprite>().height = (int)Utilities.Round(background);
        // The collider is 210 wide and centered at x 105 and half its height downward, so it spans
        // from the widget origin down over the background.
        _collider.size = new Vector3(210.0f, (float)Utilities.Round(background), 1.0f);
        _collider.center = new Vector3(105.0f, -(float)(Utilities.Round(background) / 2.0d), -3.0f);

        // The count is compared against prevNumActive, then stored for the next call.
        if (cur == prevNumActive)
        {
            same = true;
        }
        prevNumActive = cur;

        // Hides every row from the first unused index to the end of _labels, applying the same
        // index to _values.
        for (; cur < _labels.Count; cur++)
        {
			_labels[cur].gameObject.SetActive(false);
			_values[cur].gameObject.SetActive(false);
        }
		return same;
    }

    string GetUnitName(int id)
    {
        // For example, id 3 looks up "unit_TRINITY_UNIT_short_3".
        return L10NUtils.Localize("unit_TRINITY_UNIT_short_" + id);
    }
}
