/*
 * Fills a column of stat labels (attack, armour, speed, carry, size) from AttackStats in one of
 * two ways. SetAllTroops writes the localized base value and any bonus, picking the format by the
 * bonus's sign. SetAllArmy writes only the totals and colours each one against an older set of
 * stats. Both first call Init, which applies the ShowSize flag and asks both grids to lay out
 * again.
 */
using UnityEngine;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

using Belvevik.Kotr.Services;

using Belvevik.Kotr.Model;


public class StatsInfo : MonoBehaviour
{
	[SerializeField]
	private UILabel _attack;
	[SerializeField]
	private UILabel _armour;
	[SerializeField]
	private UILabel _speed;
	[SerializeField]
	private UILabel _carry;
	[SerializeField]
	private UILabel _size;
	[SerializeField]
	private UILabel _sizeLabel;
	[SerializeField]
	private UIGrid _labelGrid;
	[SerializeField]
	private UIGrid _valueGrid;

	public enum Mode
	{
		TROOPS,
		ARMY
	}

	public bool ShowSize{get;set;}
	public bool ShowSpeedMax{get;set;}

	private void Awake()
	{
		// Defaults set here; callers must set the flags after Awake for their values to take
		// effect. They are read again on each SetAll call.
		ShowSize = true;
		ShowSpeedMax = true;
	}

	private void SetNormalStatValue( UILabel label, int statValue, int statModifier )
	{
		// A zero modifier uses a format with the value only; a positive or negative one picks a
		// two-argument format. The negative modifier is passed in with its sign.
		if( statModifier == 0 )
		{
			label.text = string.Format(L10NUtils.Localize("stats_value_normal"), L10NUtils.LocalizeNumber(statValue));
		}
		else if( statModifier > 0 )
		{
			label.text = string.Format(L10NUtils.Localize("stats_value_normal_add"), L10NUtils.LocalizeNumber(statValue), L10NUtils.LocalizeNumber(statModifier));
		}
		else
		{
			label.text = string.Format(L10NUtils.Localize("stats_value_normal_minus"), L10NUtils.LocalizeNumber(statValue), L10NUtils.LocalizeNumber(statModifier));
		}
	}

	/// <summary>
	/// Same sign-based choice as SetNormalStatValue, but with the fixed-value format keys.
	/// </summary>
	private void SetFixedStatValue( UILabel label, int statValue, int statModifier )
	{
		if( statModifier == 0 )
		{
			label.text = string.Format(L10NUtils.Localize("stats_value_fixed"), L10NUtils.LocalizeNumber(statValue));
		}
		else if( statModifier > 0 )
		{
			label.text = string.Format(L10NUtils.Localize("stats_value_fixed_add"), L10NUtils.LocalizeNumber(statValue), L10NUtils.LocalizeNumber(statModifier));
		}
		else
		{
			label.text = string.Format(L10NUtils.Localize("stats_value_fixed_minus"), L10NUtils.LocalizeNumber(statValue), L10NUtils.LocalizeNumber(statModifier));
		}
	}

	private void Init()
	{
		// The size value and its caption are hidden together. The grid repositioning below then
		// closes the gap they leave.
		_size.gameObject.SetActive(ShowSize);
		_sizeLabel.gameObject.SetActive(ShowSize);

		_labelGrid.repositionNow = true;
		_valueGrid.repositionNow = true;
	}

	public void SetAllTroops( AttackStats stats )
	{
		Init();
		
		// With null stats the labels keep their previous text, but Init still runs.
		if( stats != null )
		{
			SetNormalStatValue(_attack, stats.Attack, stats.AttackBonus);
			SetNormalStatValue(_armour, stats.Armour, stats.ArmourBonus);
			SetNormalStatValue(_carry, stats.Carry, stats.CarryBonus);
			SetNormalStatValue(_size, stats.Size, 0);
			// With ShowSpeedMax set, speed uses the fixed-value formats; otherwise it uses the
			// normal ones.
			if(ShowSpeedMax)
			{
				SetFixedStatValue(_speed, stats.Speed, stats.SpeedBonus);
			}
			else
			{
				SetNormalStatValue(_speed, stats.Speed, stats.SpeedBonus);
			}
		}
	}

	private void SetArmyLabel(UILabel label, int statValue, int statModifier, int oldStatValue, int oldStatModifier)
	{
		int total = statValue + statModifier;
		int oldTotal = oldStatValue + oldStatModifier;
		// Compares totals: new 50 + 10 = 60 against old 55 + 0 = 55 shows 60 in green; an equal
		// total stays white.
		label.color = total > oldTotal ? Utilities.KOTR_Green_Color : total < oldTotal ? Utilities.KOTR_Red_Color : Color.white;
		label.text = L10NUtils.LocalizeNumber(total);
	}

	public void SetAllArmy( AttackStats newStats, AttackStats oldStats )
	{
		Init();

		// Both sets of stats are needed for the comparison; if either is null, no label is
		// changed.
		if( newStats != null && oldStats != null )
		{
			SetArmyLabel(_attack, newStats.Attack, newStats.AttackBonus, oldStats.Attack, oldStats.AttackBonus);
			SetArmyLabel(_armour, newStats.Armour, newStats.ArmourBonus, oldStats.Armour, oldStats.ArmourBonus);
			SetArmyLabel(_carry, newStats.Carry, newStats.CarryBonus, oldStats.Carry, oldStats.CarryBonus);
			SetArmyLabel(_size, newStats.Size, 0, oldStats.Size, 0);
			SetArmyLabel(_speed, newStats.Speed, newStats.SpeedBonus, oldStats.Speed, oldStats.SpeedBonus);
		}
	}
}
