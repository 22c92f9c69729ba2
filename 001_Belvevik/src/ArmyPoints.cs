using UnityEngine;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Army points bar: used points over the commander's maximum, with a second bar for the change a
/// pending edit would make (or the injured share while the army is injured).
/// </summary>
public class ArmyPoints : MonoBehaviour
{
	public enum ArmyPointsState
	{
		USED,
		AVAILABLE,
		APS_STEADY,
		APS_INCREASING,
		APS_DECREASING,
		APS_INJURED
	}

	[SerializeField]
	private UILabel _pointsLabel;
	[SerializeField]
	private SimpleProgressBar _pointsBar;
	[SerializeField]
	private SimpleProgressBar _changeBar;
	[SerializeField]
	private UIEventListener _eventListener;
	[SerializeField]
	private BoxCollider _collider;

	public ArmyPointsState State { get; private set; }

	public UIEventListener GetEventListener()
	{
		return _eventListener;
	}

	public void DisableButton()
	{
		_collider.enabled = false;
	}

	/// <summary>
	/// USED shows the points in use, AVAILABLE the points left, both out of maxPoints.
	/// </summary>
	public void SetData(ArmyPointsState state, int points, int maxPoints)
	{
		State = state;
		int shown = state == ArmyPointsState.AVAILABLE ? maxPoints - points : points;
		_pointsLabel.text = string.Format("{0}/{1}", L10NUtils.LocalizeNumber(shown), L10NUtils.LocalizeNumber(maxPoints));
		_pointsBar.Progress = maxPoints <= 0 ? 0f : Mathf.Clamp01((float)points / maxPoints);
		_changeBar.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows oldPoints with the change bar at perc of the maximum: the injured share, or the edit's
	/// delta. A pending edit shows its new total, modifiedPoints, in the label.
	/// </summary>
	public void SetData(ArmyPointsState state, int oldPoints, int maxPoints, float perc, int modifiedPoints = -1)
	{
		State = state;
		int shown = state == ArmyPointsState.APS_INJURED || modifiedPoints < 0 ? oldPoints : modifiedPoints;
		_pointsLabel.text = string.Format("{0}/{1}", L10NUtils.LocalizeNumber(shown), L10NUtils.LocalizeNumber(maxPoints));
		_pointsBar.Progress = maxPoints <= 0 ? 0f : Mathf.Clamp01((float)Mathf.Min(oldPoints, shown) / maxPoints);
		_changeBar.gameObject.SetActive(state != ArmyPointsState.APS_STEADY);
		_changeBar.Progress = Mathf.Clamp01(perc);
	}
}
