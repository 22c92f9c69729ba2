using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.View.Settlement.Mediators;
using UnityEngine;

/// <summary>
/// The glowing button over a building of a district. It keeps the building's status, the touch
/// holder made for it and the plot overlay it lights; the district shows and hides it.
/// </summary>
[RequireComponent(typeof(TweenGroup))]
public class BuildingOverlayButton : MonoBehaviour
{
	public UIImageButton _button;
	public DistrictMediator.BuildingStatus _status;
	public GameObject _plotOverlay;
	public GameObject _touchObject;
	public List<string> _meshFilter = new List<string>();

	/// <summary>
	/// A building under construction shows the build icon, as does one whose config forces it.
	/// </summary>
	public void SetContents(DistrictMediator.BuildingStatus status, bool forceUpgradeIcon, IDistrictService districtService, ISettlementService settlementService)
	{
		_status = status;
		_button.gameObject.SetActive(forceUpgradeIcon || status.IsUpgrading || !status.IsBuilt);
	}

	public void Hide()
	{
		Destroy(_touchObject);
		Destroy(gameObject);
	}
}
