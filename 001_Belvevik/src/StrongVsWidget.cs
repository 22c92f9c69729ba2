/*
 * Animates four horizontal stat bars, each with a delta segment showing a gain or a loss. SetStats
 * stores the data and starts a coroutine only when the data differ from what is stored and the
 * object is active. If the object is inactive, the data are kept and OnEnable replays the
 * animation later. The coroutine grows every bar by one step per frame until it reaches its scaled
 * length.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Belvevik.Shared.Utility;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;

public class StrongVsWidget : MediatedUi
{
	private const int STAT_COUNT = 4;
	private const int MAX_STAT = 1000;

	[SerializeField]
	private List<UISprite> _bars;
	[SerializeField]
	private List<UISprite> _deltas;
	
	[SerializeField]
	private bool _isSmall;

	private StrongVsStats _currentData;

	private int STEP_PIXELS
	{
		get
		{
			// Bar growth step in pixels; BAR_MAX_SIZE divided by this gives the number of frames
			// the animation runs, 32 when large and 29 when small.
			return _isSmall ? 3 : 5;
		}
	}

	private int BAR_MAX_SIZE
	{
		get
		{
			return _isSmall ? 87 : 160;
		}
	}

	private IEnumerator SetAllImpl(StrongVsStats stats)
	{

		for (int i = 0; i < STAT_COUNT; i++)
		{
			_bars[i].width = STEP_PIXELS;
			_deltas[i].enabled = false;	
		}

		// Bars start at one step wide and stay that way for a frame before they grow.
		yield return null;
		for (int t = 0; t < BAR_MAX_SIZE / STEP_PIXELS; t++)
		{
			for (int i = 0; i < STAT_COUNT; i++)
			{
				// Stat, stat plus delta and the size of the delta are each scaled from 0 to
				// MAX_STAT into a count of steps.
				int totalBars = (int)Utilities.LinearMap(stats.stats[i] + stats.deltas[i], 0, MAX_STAT, 0, BAR_MAX_SIZE / STEP_PIXELS);
				int statBars = (int)Utilities.LinearMap(stats.stats[i], 0, MAX_STAT, 0, BAR_MAX_SIZE / STEP_PIXELS);
				int deltaBars = (int)Utilities.LinearMap( Mathf.Abs(stats.deltas[i]), 0, MAX_STAT, 0, BAR_MAX_SIZE / STEP_PIXELS);

				// Brings the delta in line with the scaled total: if truncation gives totalBars
				// 23, statBars 16 and deltaBars 8, the delta is cut to 7, so bar plus delta
				// matches the total.
				if (stats.deltas[i] < 0)
				{
					if (totalBars > statBars - deltaBars)
					{
						deltaBars = statBars - totalBars;
					}
				}
				else if (totalBars < statBars + deltaBars)
				{
					deltaBars = totalBars - statBars;
				}

				// The bar grows toward statBars but is never narrower than one step.
				_bars[i].width = Mathf.Max(1,Mathf.Min(t, statBars)) * STEP_PIXELS;
				_deltas[i].enabled = deltaBars == 0 ? false : true;

				int deltaWidth = Mathf.Min(t, deltaBars) * STEP_PIXELS;
				if (stats.deltas[i] > 0)
				{
					_deltas[i].color = new Color(0, 1, 0, 1);
					// A gain is capped so that bar plus delta fits within BAR_MAX_SIZE.
					deltaWidth = Mathf.Clamp(deltaWidth, deltaWidth, BAR_MAX_SIZE - _bars[i].width);
				}
				else
				{
					_deltas[i].color = Utilities.KOTR_Grey_Color;
					deltaWidth = Mathf.Clamp(deltaWidth, 0, _bars[i].width);
				}

				// A gain is drawn to the right of the bar's end; a loss overlaps the bar's tail.
				int deltaPos = stats.deltas[i] > 0 ? _bars[i].width : _bars[i].width - deltaWidth;
				_deltas[i].transform.localPosition = new Vector3(deltaPos, 0, _deltas[i].transform.localPosition.z);
				_deltas[i].width = deltaWidth;
			}
			yield return null;
		}
	}

	public void SetStats( StrongVsStats stats )
	{
		if( stats != null )
		{
			// Starts the animation only for new or changed data, so repeated calls with equal
			// stats leave the bars alone.
			if( this.gameObject.activeInHierarchy == true )
			{
				if( _currentData == null )
				{
					_currentData = stats;
					StartCoroutine( SetAllImpl(stats) );
				}
				else if( stats.Equals(_currentData) == false )
				{
					_currentData = stats;
					StartCoroutine( SetAllImpl(stats) );
				}
			}
			else
			{
				_currentData = stats;
			}
		}
	}

	public void SetCommanderData( CommanderData data )
	{
		// Dereferences the commander's army slots, so data and its Commander and Army must be
		// non-null.
		SetStats(MilitaryService.GetStrongVsStats( data.Commander.Army.TroopSlots));	
	}

	public void SetTroopData( int troopId)
	{
		SetStats(StrongVsStats.FromUnitSpec( MilitaryService.GetUnitSpec( troopId ) ) );
	}

	private void OnEnable()
	{
		if( _currentData != null )
		{
			StartCoroutine(SetAllImpl(_currentData));
		}
	}
}
