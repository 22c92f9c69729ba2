/*
 * Shows a finished building. SetData localizes the district and building names and joins the
 * building's positive modifiers and unit abilities into one text. Unless the district is a
 * watchtower, it also lays out the building's 3D assets as a centred, depth-packed preview no
 * wider than _imageMaxWidth. Awoken must run first, since SetData reads the BuildingScreenMediator
 * it creates.
 */
using System;
using System.Collections.Generic;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Shared.UI;
using UnityEngine;

public class BuildingReadyPopup : MediatedUi, IPopupWidget
{
	[SerializeField] private UILabel _districtName;
	[SerializeField] private UILabel _buildingName;
	[SerializeField] private UILabel _modifiers;
	[SerializeField] private GameObject _imageHolder;
	[SerializeField] private  float _bgHeight;

	private float _imageMaxWidth = 450f;
	private bool _showWatchTower;
	private List<Transform> _buildingAssets;

	private string CreateLocalisableBuilding(string raceId, string upgradeID, string districtId)
	{
		return L10NUtils.Localize(string.Format("{0}_{1}_{2}", raceId, districtId, upgradeID));
	}

	protected override void Awoken()
	{
		_mediator = new BuildingScreenMediator();
	}

	public void SetData(params object[] args)
	{
		BuildingScreenMediator mediator = _mediator as BuildingScreenMediator;
		string buildingId = (string)args[1];
		string districtId = (string)args[2];
		string modifiersText = string.Empty;
		bool isWall = mediator.IsWall(buildingId);
		int wallsModValue = 0;
		int troopCount = 0;

		Dictionary<string, float> upgradeMods = mediator.GetUpgradeMods(districtId, buildingId);
		foreach (KeyValuePair<string, float> pair in upgradeMods)
		{
			if (pair.Value > 0 && mediator.IsTroopCountMod(pair.Key))
			{
				troopCount = (int)pair.Value;
			}
		}
		foreach (KeyValuePair<string, float> pair in upgradeMods)
		{
			if (pair.Value > 0)
			{
				int wallsUpgradeVal = 0;
				if (isWall)
				{
					// On walls the figure shown is a difference: the mediator's attack or HP for
					// the troop count minus the stats GetPreviousWallStats returns, e.g. attack
					// 120 against 100 gives 20.
					var wallStats = mediator.GetPreviousWallStats(districtId, buildingId);
					if (mediator.IsTroopCountMod(pair.Key))
					{
						// increasing walls attack value
						troopCount = (int)pair.Value;
						// troopCount is also read before the loop, so GetWallsHP gets it whatever
						// the order of the mods.
						wallsUpgradeVal = mediator.GetWallsAttack(troopCount) - wallStats.AttackVal;
					}
					else
					{
						// increasing walls hp value
						wallsUpgradeVal = mediator.GetWallsHP(troopCount) - wallStats.HPVal;
					}
				}

				// Counts every positive mod, including a wall's troop-count mod, which writes no
				// line; any line after the first counted mod starts with a newline.
				++wallsModValue;

				if (!isWall)
				{
					var key = pair.Key.ToLower();
					if (mediator.IsWorkerMod(key))
					{
						// Worker mods print the mediator's items-per-hour value instead of the mod
						// value; IsWorkerMod gets the lower-cased key, while the label key keeps
						// its case.
						modifiersText += ((wallsModValue == 1 ? string.Empty : "\n") + (string.Format(L10NUtils.Localize(string.Format("{0}_effect_label", pair.Key)), mediator.GetItemsPerHour())).ToUpperDigit());
					}
					else
					{
						// Values up to 1 count as fractions and show as percent, e.g. 0.25 becomes
						// 25, while 3 stays 3.
						modifiersText += ((wallsModValue == 1 ? string.Empty : "\n") + (string.Format(L10NUtils.Localize(string.Format("{0}_effect_label", pair.Key)), pair.Value <= 1f ? pair.Value * 100f : pair.Value)).ToUpperDigit());
					}
				}
				else if (!mediator.IsTroopCountMod(pair.Key))
				{
					modifiersText += ((wallsModValue == 1 ? string.Empty : "\n") + (string.Format(L10NUtils.Localize(string.Format("{0}_effect_label", pair.Key)), wallsUpgradeVal < 1 ? wallsUpgradeVal * 100 : wallsUpgradeVal)).ToUpperDigit());
				}
			}
		}

		var abilities = mediator.GetUpgradeAbilities(districtId, buildingId);
		foreach (var ability in abilities)
		{
			// The separating newline is added only when exactly one mod was counted; each
			// ability's trailing newline comes from the unit name argument.
			if (wallsModValue == 1)
			{
				modifiersText += "\n";
			}
			modifiersText += string.Format(L10NUtils.Localize("building_panel_recruitment_unit"), L10NUtils.Localize("unit_TRINITY_" + ability) + "\n").ToUpperDigit();
		}

		_modifiers.text = modifiersText;
		_districtName.text = L10NUtils.Localize("settlement_district_" + districtId);
		_buildingName.text = CreateLocalisableBuilding(mediator.GetRaceId(), buildingId, districtId);

		// Watchtower districts stop here with no meshes. _buildingAssets stays null so Update
		// skips it, and GetTexturePath returns the watchtower image.
		if (mediator.IsWatchtower(districtId))
		{
			_showWatchTower = true;
			return;
		}

		var root = mediator.GetRootLevelId(buildingId);

		List<Transform> children = new List<Transform>();

		ClientConfig config = ClientSingleton.Instance.UiModel.ClientConfig;

		foreach (AssetConfig asset in config.Upgrades[root].AssetsToShow)
		{
			if (asset.ShowInPopup)
			{
				ClientSingleton.Instance.SettlementBuildingsManager.AddAssetToHolder(asset, _imageHolder, true);
			}
		}


		// To move elements closer we relayer elements on Z axix. 
		// And then we scale to fit all elements with respect to maxWidth.
		foreach (Transform child in _imageHolder.transform)
		{
			child.gameObject.layer = 0;
			children.Add(child);
		}

		Vector3 sumOfCenters = Vector3.zero;
		float minExtent = float.MaxValue;
		float maxExtent = float.MinValue;

		foreach (Transform child in children)
		{
			// The centre is the local position plus the mesh bounds centre; the horizontal span is
			// x plus or minus the bounds' half-width, e.g. x 100 with half-width 50 spans 50 to
			// 150.
			sumOfCenters += child.localPosition + child.GetComponent<MeshFilter>().sharedMesh.bounds.center;

			float childStartX = child.localPosition.x;
			float childEndX = child.GetComponent<MeshFilter>().sharedMesh.bounds.extents.x;

			if (childStartX + childEndX > maxExtent)
				maxExtent = childStartX + childEndX;

			if (childStartX - childEndX < minExtent)
				minExtent = childStartX - childEndX;
		}

		// Subtracting the average centre puts the group's middle on the holder origin; the span,
		// measured before, is unchanged by a common shift.
		sumOfCenters /= children.Count;

		foreach (Transform child in children)
		{
			child.localPosition -= sumOfCenters;
		}

		// Sorting by z descending and restacking at 0, -0.1, -0.2 and so on keeps the
		// front-to-back order but shrinks the gaps.
		children.Sort((a, b) => -a.localPosition.z.CompareTo(b.localPosition.z));
		for (int i = 0; i < children.Count; ++i)
		{
			children[i].localPosition = new Vector3(children[i].localPosition.x, children[i].localPosition.y, i * -0.1f); // Thats magic of relayering.
		}

		_buildingAssets = children;

		float imageScale = 1f;
		// A span of 900 gives scale 450 / 900 = 0.5; a span of 300 keeps scale 1, so the preview
		// is never enlarged.
		if ((maxExtent - minExtent) > _imageMaxWidth)
		{
			imageScale = _imageMaxWidth / (maxExtent - minExtent);
		}

		_imageHolder.transform.localScale = Vector3.one * imageScale;
	}

	void Update()
	{

		if (_buildingAssets != null)
		{
			foreach (Transform transform in _buildingAssets)
			{
				var mr = transform.GetComponent<MeshRenderer>();
				mr.material.SetColor("_ColorMulty", new Color(1, 1, 1, _districtName.finalAlpha)); //works, because shader supports that property
			}
		}
	}

    public bool           IsImageGrayScale(){ return false; }
    public bool           ShowCloseButton() { return true; }
    public string         GetTexturePath()  { return _showWatchTower ? "atlases/watchtower_popup" : "backdrop"; }
    public float          GetBgHeight()     { return _bgHeight; }
}
