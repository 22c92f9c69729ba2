/*
 * Presents an upgrade before it is built. SetData fills in the names, description, build time,
 * modifier lines, prerequisite state and cost, then builds a centred, depth-packed 3D preview of
 * the root level's assets unless the district is a watchtower. The build button either calls the
 * delegate passed to SetData or queues the upgrade through DistrictService. Update re-checks cost
 * against current resources, builder slots and mesh alpha every frame, so all of these follow
 * changes while the screen is open. The info button beside a missing prerequisite reloads the
 * screen for that prerequisite through a coroutine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Model;
using UnityEngine;

public class BuildingScreen : MediatedUi, IPopupWidget
{
	/// <summary>
	/// Called with the building and district ids on a build click; when none is set, OnClickBuild
	/// queues the upgrade itself.
	/// </summary>
	public delegate void HandleBuildButtonClicked(string buildingID, string districtID);
	
	private HandleBuildButtonClicked _handleDelegate;

	[SerializeField] private UILabel _districtName;
	[SerializeField] private UILabel _buildingName;
	[SerializeField] private UILabel _branchName;
	[SerializeField] private UILabel _modifiers;
	[SerializeField] private UILabel _description;
	[SerializeField] private UILabel _timeLeft;
	[SerializeField] private UILabel _buttonLabel;
	[SerializeField] private UILabel _alreadyBuildLabel;
	[SerializeField] private UIEventListener _buildButton;
	[SerializeField] private GameObject _imageHolder;
	[SerializeField] private GameObject _infoButtonHolder;
	[SerializeField] private float _bgHeight;
	[SerializeField] private BaseTutorialStateHandler _tutorialHandler;
	[SerializeField] private PrefabInstantiator _viewQueuesHolder;
	[SerializeField] private PrefabInstantiator _resourcesHolder;
	[SerializeField] private GameObject _buildButtonGroup;

	private float _imageMaxWidth = 450f;
	private bool _showWatchTower;
	private ResourcesWidget _resourcesWidget;
	private List<Transform> _buildingAssets;
	private ViewQueuesButton _viewQueuesButton;
	private string _raceId;
	private string _buildingID = string.Empty;
	private string _districtID = string.Empty;
	/// <summary>
	/// Prerequisite upgrade id from DistrictService, or empty; ShowPreReqBuilding reopens the
	/// screen for it.
	/// </summary>
	private string _reqBuilding = string.Empty;

	private string CreateLocalisableBuilding(string upgradeID, string districtId)
	{
		// The key joins _raceId, district and upgrade id with underscores, so SetData must set
		// _raceId before calling it; the description key adds "_desc".
		return L10NUtils.Localize(string.Format("{0}_{1}_{2}", _raceId, districtId, upgradeID));
	}

	private string CreateLocalisableBuildingDescription(string upgradeID, string districtId)
	{
		return L10NUtils.Localize(string.Format("{0}_{1}_{2}_desc", _raceId, districtId, upgradeID));
	}

	protected override void OnDestroy()
	{
		// Unhooks OnClickBuild so the button's listener no longer calls into this screen once it
		// is destroyed.
		_buildButton.onClick -= OnClickBuild;
		base.OnDestroy();
	}

	private void OnClickBuild(GameObject go)
	{
		// The parent object is hidden first, whichever path follows.
		ClientSingleton.Instance.UIStateManager.HideUI(transform.parent.gameObject);

		if (_handleDelegate != null)
		{
			_handleDelegate(_buildingID, _districtID);
		}
		else
		{
			// Without a delegate, the upgrade is queued only when the queued job count differs
			// from the builder count: 2 builders with 1 job queues it, while 2 with 2 does
			// nothing.
			if(SettlementService.GetQueueData().NumBuilders != SettlementService.GetQueueData().BuilderQueue.Count)
				DistrictService.UpgradeDistrict(_districtID, _buildingID);
		}
	}

	protected override void Awoken()
	{
		_mediator = new BuildingScreenMediator();
		_resourcesWidget = _resourcesHolder.InstantiatePrefab<ResourcesWidget>();
		_resourcesWidget.SetTitle(string.Empty);
		// The cost grid holds up to five resources per row and is repositioned on its next update.
		_resourcesWidget.GetComponentInChildren<UIGrid>().maxPerLine = 5;
		_resourcesWidget.GetComponentInChildren<UIGrid>().repositionNow = true;
		// Registers the build button for the tutorial under a fixed field name; SetData later sets
		// AdditionalInfo to the building id.
		_tutorialHandler.FieldName = "tut_building_screen_build_button";
		_tutorialHandler.Value = null;
		_tutorialHandler.ReadyToRegister = true;
		_viewQueuesButton = _viewQueuesHolder.InstantiatePrefab<ViewQueuesButton>();
		_viewQueuesButton.LocalizedLabelText = L10NUtils.Localize("view_queues_builders_description");
		_viewQueuesButton.gameObject.SetActive(false);
	}

	void Update()
	{		
		// Cost and affordability are rebuilt every frame, so the build button enables as soon as
		// current resources cover the upgrade.
		IUpgradeQuery upgrade = (_mediator as BuildingScreenMediator).GetUpgrade(_districtID, _buildingID);
		ResourceBundle cost = new ResourceBundle(upgrade.SilverCost, upgrade.FoodCost, upgrade.StoneCost, upgrade.TimberCost, upgrade.OreCost, 0);		
		
		_resourcesWidget.SetState(true);
		_resourcesWidget.SetCosts(cost, false);
		
		bool canAfford = _resourcesWidget.UpdateCanAfford((_mediator as BuildingScreenMediator).GetCurrentResources());
		
		_buildButton.GetComponent<UIImageButton>().enabled = canAfford;

		if (_buildingAssets != null)
		{
			foreach (Transform transform in _buildingAssets)
			{
				if (transform != null)
				{
					var mr = transform.GetComponent<MeshRenderer>();
					// The district label's finalAlpha drives the meshes' alpha so they fade with
					// the widgets; the null check skips children destroyed by
					// ShowPreReqBuildingImpl.
					mr.material.SetColor("_ColorMulty", new Color(1, 1, 1, _districtName.finalAlpha)); //works, because shader supports that property
				}
			}
		}

		SetupButtonState();
	}

	private System.Collections.IEnumerator ShowPreReqBuildingImpl()
	{
		// Destroy takes effect at the end of the frame, so the one-frame wait below lets the old
		// meshes leave the holder before SetData collects its children again.
		foreach (Transform t in _imageHolder.transform)
		{
			Destroy(t.gameObject);
		}
		// this is a safety measure in case something is already occupying 
		// the gameobject as it might prevent the next set data call
		yield return null;
		// Reopens the screen for the prerequisite, keeping the district and the click delegate.
		SetData(null, _reqBuilding, _districtID, _handleDelegate);
	}

	private void ShowPreReqBuilding(GameObject go)
	{
		StartCoroutine(ShowPreReqBuildingImpl());
	}


	/// <summary>
	/// args[1] is the building id, args[2] the district id and args[3] the click delegate or null;
	/// args[0] is not read.
	/// </summary>
	public void SetData(params object[] args)
	{
		BuildingScreenMediator mediator = _mediator as BuildingScreenMediator;

		_buildingID = (string)args[1];
		_districtID = (string)args[2];
		_handleDelegate = (HandleBuildButtonClicked)args[3];
		_tutorialHandler.AdditionalInfo = _buildingID;
		_buildButton.gameObject.SetActive(_handleDelegate != null);
		// Removing before adding keeps exactly one OnClickBuild subscription however often SetData
		// runs, since removing an absent handler does nothing.
		_buildButton.onClick -= OnClickBuild;
		_buildButton.onClick += OnClickBuild;

		_raceId = mediator.GetRaceId();
		string modifiersText = string.Empty;
		int wallsModValue = 0;
		bool isWall = mediator.IsWall(_buildingID);
		
		Dictionary<string, float> upgradeMods = mediator.GetUpgradeMods(_districtID, _buildingID);
		SetupButtonState();
		int troopCount = 0;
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
					// On walls the figure is the mediator's attack or HP for the troop count minus
					// the district's current wall stats, e.g. HP 500 against 400 gives 100.
					var wallStats = mediator.GetCurrentWallStats(_districtID);
					if (mediator.IsTroopCountMod(pair.Key))
					{
						// increasing walls attack value
						troopCount = (int)pair.Value;
						wallsUpgradeVal = mediator.GetWallsAttack(troopCount) - wallStats.AttackVal;
					}
					else
					{
						// increasing walls hp value
						wallsUpgradeVal = mediator.GetWallsHP(troopCount) - wallStats.HPVal;
					}
				}

				// The first counted mod also sets _branchName to its effect line, or to the wall
				// troop title on walls; later steps overwrite it.
				if (++wallsModValue == 1)
				{
					if (!isWall)
					{
						// At the moment we have only one worker mod most of the time.
						// The reason for the else is that the flags for worker mods are just not matching
						// the keys, so this is affecting only graphical representation, ignore.
						if (mediator.IsWorkerMod(pair.Key))
						{
							_branchName.text = (string.Format(L10NUtils.Localize(string.Format("{0}_effect_label", pair.Key)), mediator.GetItemsPerHour())).ToUpperDigit();
						}
						else
						{
							_branchName.text = (string.Format(L10NUtils.Localize(string.Format("{0}_effect_label", pair.Key)), pair.Value <= 1f ? pair.Value * 100f : pair.Value)).ToUpperDigit();
						}
					}
					else
					{
						_branchName.text = L10NUtils.Localize("wall_troop_count_title").ToUpper();
					}
				}

				if (!isWall)
				{
					// At the moment we have only one worker mod most of the time.
					// The reason for the else is that the flags for worker mods are just not matching
					// the keys, so this is affecting only graphical representation, ignore.
					if (mediator.IsWorkerMod(pair.Key))
					{
						modifiersText += ((wallsModValue == 1 ? string.Empty : "\n") + (string.Format(L10NUtils.Localize(string.Format("{0}_effect_label", pair.Key)), mediator.GetItemsPerHour())).ToUpperDigit());
					}
					else
					{
						// Values up to 1 are multiplied by 100, e.g. 0.5 becomes 50, and larger
						// values are shown as they are.
						modifiersText += ((wallsModValue == 1 ? string.Empty : "\n") + (string.Format(L10NUtils.Localize(string.Format("{0}_effect_label", pair.Key)), pair.Value <= 1f ? pair.Value * 100f : pair.Value)).ToUpperDigit());
					}
				}
				else if (!mediator.IsTroopCountMod(pair.Key))
				{
					modifiersText += ((wallsModValue == 1 ? string.Empty : "\n") + (string.Format(L10NUtils.Localize(string.Format("{0}_effect_label", pair.Key)), wallsUpgradeVal <= 1f ? wallsUpgradeVal * 100f : wallsUpgradeVal)).ToUpperDigit());
				}
				else
				{
					// A wall's troop-count mod writes no line, so undoing its count keeps the next
					// written line from getting a leading newline; mods troop then HP give one HP
					// line with no newline.
					--wallsModValue;
				}
			}
		}

		var abilities = mediator.GetUpgradeAbilities(_districtID, _buildingID);
		foreach (var ability in abilities)
		{
			// Each ability line ends with the newline passed inside the unit argument. A separator
			// is added only when exactly one line precedes it, and _branchName ends up holding the
			// last ability.
			string abilityInfo = string.Format(L10NUtils.Localize("building_panel_recruitment_unit"), L10NUtils.Localize("unit_TRINITY_" + ability) + "\n").ToUpperDigit();
			if (wallsModValue == 1)
			{
				modifiersText += "\n";
			}
			modifiersText += abilityInfo;
			_branchName.text = abilityInfo;
		}

		// Unsubscribed on every call and resubscribed only for a missing prerequisite, so the info
		// button holds at most one handler.
		_infoButtonHolder.GetComponent<UIEventListener>().onClick -= ShowPreReqBuilding;
		_reqBuilding = DistrictService.GetUpgradePrereq(_districtID, _buildingID);
		// Whatever the loops put in _branchName is replaced here: by a grey requires line if the
		// prerequisite is built, a red one if not, or an empty string when there is no
		// prerequisite.
		if (!string.IsNullOrEmpty(_reqBuilding))
		{
			bool hasReq = DistrictService.HasUpgrade(_districtID, _reqBuilding);
			_branchName.color = hasReq ? Belvevik.Shared.Utility.Utilities.KOTR_Grey_Color : Belvevik.Shared.Utility.Utilities.KOTR_Red_Color;
			_branchName.text = string.Format(L10NUtils.Localize("building_panel_requires_prefix"), CreateLocalisableBuilding(_reqBuilding, _districtID));
			_infoButtonHolder.SetActive(!hasReq);
			if (!hasReq)
			{
				_infoButtonHolder.GetComponent<UIEventListener>().onClick += ShowPreReqBuilding;
				// The info button goes to x = 225 plus half the printed text width, e.g. text 180
				// wide gives 315, so longer text pushes it right.
				float width = 225f;
				Vector2 printedSize = _branchName.font.CalculatePrintedSize(_branchName.text, true, UIFont.SymbolStyle.None);
				float x = width + printedSize.x * 0.5f;
				_infoButtonHolder.transform.localPosition = new Vector3(x, _infoButtonHolder.transform.localPosition.y, _infoButtonHolder.transform.localPosition.z);
			}
		}
		else
		{
			_branchName.text = string.Empty;
		}

		_modifiers.text = modifiersText;
		_districtName.text = L10NUtils.Localize("settlement_district_" + _districtID);
		_buildingName.text = CreateLocalisableBuilding(_buildingID, _districtID);
		_description.text = CreateLocalisableBuildingDescription(_buildingID, _districtID);		
		_timeLeft.text = L10NUtils.LocalizeTimeToTwoDegrees((_mediator as BuildingScreenMediator).GetUpgrade(_districtID, _buildingID).BuildTime);

		IUpgradeQuery upgrade = (_mediator as BuildingScreenMediator).GetUpgrade(_districtID, _buildingID);
		ResourceBundle cost = new ResourceBundle(upgrade.SilverCost, upgrade.FoodCost, upgrade.StoneCost, upgrade.TimberCost, upgrade.OreCost, 0);
		
		_resourcesWidget.SetState(true);
		_resourcesWidget.SetCosts(cost, false);
		
		bool canAfford = _resourcesWidget.UpdateCanAfford((_mediator as BuildingScreenMediator).GetCurrentResources());
		
		_buildButton.GetComponent<UIImageButton>().enabled = canAfford;

		bool hasPreReq = false;
		// When there is a prerequisite, an already built upgrade shows the already-built label and
		// a missing prerequisite shows the requires label; either hides the build button. With no
		// prerequisite the button stays shown.
		if (!string.IsNullOrEmpty(_reqBuilding))
		{
			if (!DistrictService.HasUpgrade(_districtID, _buildingID))
			{
				if (!DistrictService.HasUpgrade(_districtID, _reqBuilding))
				{
					hasPreReq = true;
					_alreadyBuildLabel.text = L10NUtils.Localize("building_panel_requires");
				}
			}
			else
			{
				hasPreReq = true;
				_alreadyBuildLabel.text = L10NUtils.Localize("building_panel_error_static_alreadybuilt_label");
			}
		}

		_buildButton.gameObject.SetActive(!hasPreReq);
		_alreadyBuildLabel.gameObject.SetActive(!_buildButton.gameObject.activeSelf);

		// Watchtowers stop before any mesh is added, and GetTexturePath then returns the
		// watchtower image.
		if (mediator.IsWatchtower(_districtID))
		{
			_showWatchTower = true;
			return;
		}

		var root = mediator.GetRootLevelId(_buildingID);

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
			// Every holder child is taken, including any added before this call, and put on layer
			// 0, Unity's Default layer.
			child.gameObject.layer = 0;
			children.Add(child);
		}
		
		Vector3 sumOfCenters = Vector3.zero;
		float minExtent = float.MaxValue;
		float maxExtent = float.MinValue;

		foreach (Transform child in children)
		{
			// The centre is the local position plus the mesh bounds centre; the span is x plus or
			// minus the bounds' half-width, e.g. x 100 with half-width 50 spans 50 to 150.
			sumOfCenters += child.localPosition + child.GetComponent<MeshFilter>().sharedMesh.bounds.center;
			
			float childStartX = child.localPosition.x;
			float childEndX = child.GetComponent<MeshFilter>().sharedMesh.bounds.extents.x;

			if (childStartX + childEndX > maxExtent)
				maxExtent = childStartX + childEndX;

			if (childStartX - childEndX < minExtent)
				minExtent = childStartX - childEndX;
		}

		// Subtracting the average centre moves the group's middle onto the holder origin; the span
		// measured before is unaffected by a common shift.
		sumOfCenters /= children.Count;

		foreach (Transform child in children)
		{
			child.localPosition -= sumOfCenters;
		}
		
		// Sorting by z descending and restacking at 0, -0.1, -0.2 and so on keeps the
		// front-to-back order with smaller gaps.
		children.Sort((a, b) => -a.localPosition.z.CompareTo(b.localPosition.z));
		for (int i = 0; i < children.Count; ++i)
		{
			children[i].localPosition = new Vector3(children[i].localPosition.x, children[i].localPosition.y, i * -0.1f); // Thats magic of relayering.
		}

		_buildingAssets = children;

		float imageScale = 1f;
		// A span of 900 gives scale 450 / 900 = 0.5; narrower groups keep scale 1.
		if((maxExtent - minExtent) > _imageMaxWidth)
		{
			imageScale = _imageMaxWidth / (maxExtent - minExtent);
		}

		_imageHolder.transform.localScale = Vector3.one * imageScale;
	}

	private void SetupButtonState()
	{
		if (_mediator != null)
		{
			// With no free builder slot, the build group is swapped for the view-queues button,
			// which can collect whenever any collect slot is ready.
			int freeSlots = (_mediator as BuildingScreenMediator).GetFreeSlotsCount();
			int collectSlots = (_mediator as BuildingScreenMediator).GetCollectSlotsCount();
			
			_viewQueuesButton.gameObject.SetActive(freeSlots == 0);
			_buildButtonGroup.SetActive(freeSlots > 0);
			_viewQueuesButton.CanCollect = collectSlots > 0;
		}
	}

    public bool           IsImageGrayScale(){ return false; }
    public bool           ShowCloseButton() { return true; }
    public string         GetTexturePath()  { return _showWatchTower ? "buildingCards/watchtower_popup" : "backdrop"; }
    public float          GetBgHeight()     { return _bgHeight; }
}
