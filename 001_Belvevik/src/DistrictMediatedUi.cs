using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.View.Settlement.UI.API;

// mediator/view class for a district that uses fullscreen radial mediators
public abstract class DistrictMediatedUi : MediatedUi
{
	// delegates used by RadialMenuPopup to notify the UI Mediator when animations complete
	public delegate void FullScreenMenuDisplayed();
	public delegate void FullScreenMenuDismissed();

	public string _DistrictId;
	public string _DistrictIcon;

    // buildings in this district!
	private List<DistrictMediator.BuildingStatus> _buildings;
	
	public FullScreenMenuDisplayed _fullScreenMenuDisplayedHandler;
	public FullScreenMenuDismissed _fullScreenMenuDismissedHandler;

	private UIPanel _overlayIconsHolder;
	private UnityEngine.Object _activeCard;	// the active Card popup that we are displaying?
	private DistrictMediator.BuildingStatus _activeStatus; // status of the building we are viewing in the card popup?
	protected bool _overlayActive;	// flags indicating whether the buildings are displayed as they normally are
	private GameObject _visualsHolder; // The thing that holds all the possible meshes?
	private bool _tutorialActive;	// whether or not we are in the middle of a tutorial?
	
	public List<BuildingOverlayButton> _buildingButtons = new List<BuildingOverlayButton>();
	
	// name of building button prefab
	public string _buttonPrefab = "BuildingOverlayButton";
	
	// name of building card prefab
	public string _buildingCardPrefab = "BuildingCardFull";
	
	// a downcast of the application-wide state mgr instance
	protected IUIStateManager _stateManager;
	
	protected SettlementTouchCapture stc;
	protected float halfSettlementWidth;
	protected float halfSettlementHeight;

	public bool IsDistrictActivated()
	{
		return _overlayActive;
	}
	
	public abstract IDistrictMenu GetMenu();
	public abstract string GetDistrictPanelId();
	protected abstract string GetMenuId();
	protected abstract void MenuLoaded(GameObject menuObject);
	public bool DistrictActive { get; set; }
	public BelvevikPackedTexture.BelvevikAtlasGroup NewSettlementAtlases { get; protected set; }
	
	// need these to recenter the districts on the pan/zoom group?
	public void SetSettlementBounds(float width, float height)
	{
		halfSettlementWidth = width;
		halfSettlementHeight = height;
	}
	
	public void SetOverlayHolder(UIPanel overlayHolder)
	{
		_overlayIconsHolder = overlayHolder;
	}

	// Use this for initialization
	protected void Start()
	{
		// used to easily keep track of icon "root" sizes
		GameObject tempBgTouch = GameObject.FindWithTag("BackgroundTouch");
		stc = tempBgTouch.GetComponent<SettlementTouchCapture>();
		Utilities.Assert(stc != null);

		// setup the menu; we don't know what class it is so abstract it out
		GameObject menuObject = Utilities.InstantiatePrefab(this.GetMenuId());
		menuObject.transform.parent = this.transform;
		menuObject.transform.localPosition = Vector3.zero;
		menuObject.transform.localScale = Vector3.one;
		MenuLoaded(menuObject);
		GetMenu().SetMenuPressedHandler(this.HandleMenuClick);
		GetMenu().SetMenuDismissedHandler(this.HandleMenuDismissed);
		
		_stateManager = (IUIStateManager)ClientSingleton.Instance.UIStateManager;

		// update the position of the menu button
		DistrictConfig districtConfig = UiModel.GetDistrictByName(_DistrictId);
		Utilities.Assert(districtConfig != null);

		// We'll make this assumption, too, that there is a one to one mapping (it'll probably fail catastrophically elsewhere if it isn't)
		UpgradeConfig upgradeConfig = null;
		try
		{
			// The dictionary indexer throws when the key is missing; the catch only logs, and
			// upgradeConfig stays null for the assert below.
			upgradeConfig = UiModel.ClientConfig.Upgrades[districtConfig.FlagBuilding];
		}
		catch(System.Collections.Generic.KeyNotFoundException)
		{
			Logger.LogUi(LogLevel.ERROR, string.Format("DistrictMediatedUi: Cannot find upgradeConf in client config for district flag building {0}", districtConfig.FlagBuilding));
		}

		Utilities.Assert(upgradeConfig != null);
		// Assumes AssetsToShow has at least one entry; an empty list throws here.
		AssetConfig ac = upgradeConfig.AssetsToShow[0];
		// The menu anchor is centred on the first asset of the flag building, shifted into
		// pan/zoom-group space with Y flipped, since asset Y grows downward. For example TopLeftX
		// 100, Width 40 and half-width 500 give X -380.
		Vector3 lp = new Vector3(ac.TopLeftX + (ac.Width / 2) - stc._halfPanZoomGroupWidth, ((ac.TopLeftY + ac.Height / 2) - stc._halfPanZoomGroupHeight) * -1, 0);
		transform.localPosition = lp;

		NewSettlementAtlases = ClientSingleton.Instance.SettlementBuildingsManager.NewSettlementAtlases;

		List<DistrictMediator.BuildingStatus> buildings = ((DistrictMediator)_mediator).GetBuildingInfo();
		
		// Set before the buttons are built so that UpdateCards and RefreshOverlays are allowed to
		// run from now on.
		_overlayActive = true;

		// make the little buttons for each building
		foreach(DistrictMediator.BuildingStatus building in buildings)
		{
			UpgradeConfig upgradeConf = null;
			// Unlike the lookup above, this indexer is not caught, so a building without a
			// root-level upgrade config throws and the rest of the buttons are never made.
			upgradeConf = UiModel.ClientConfig.Upgrades[DistrictService.GetRootLevelId(building.ID)];
			Utilities.Assert(upgradeConf != null);
			float x = halfSettlementWidth - upgradeConf.IconPositionX;
			float y = halfSettlementHeight - upgradeConf.IconPositionY;
			// Icon position is measured from the settlement's half size, so X is negated and Y
			// kept as is. The Z of 300 puts the button at a fixed depth in the overlay panel.
			building.position = new Vector3(-x, y, 300.0f);
			CreateNewOverlayButton(building, upgradeConf.ForceUpgradeIcon);
		}
	}

	/// <summary>
	/// Reconciles the overlay buttons with the mediator's building list. Existing buttons are
	/// updated by ID, new buildings get new buttons, and buttons whose building has gone are
	/// tweened out and removed. Does nothing until Start has run.
	/// </summary>
	public void UpdateCards()
	{
		if (!_overlayActive)
			return;

		List<DistrictMediator.BuildingStatus> buildings = ((DistrictMediator)_mediator).GetBuildingInfo();
		// Copy of the current buttons; any still in it after matching have no building and are
		// dropped at the end.
		List<BuildingOverlayButton> survivors = new List<BuildingOverlayButton>(_buildingButtons.Count);
		survivors.AddRange(_buildingButtons);

		foreach (DistrictMediator.BuildingStatus building in buildings)
		{
			UpgradeConfig upgradeConf = UiModel.ClientConfig.Upgrades[DistrictService.GetRootLevelId(building.ID)];
			bool created = false;
			foreach (BuildingOverlayButton bom in _buildingButtons)
			{
				if (bom._status.ID == building.ID)
				{
					bom.SetContents(building, upgradeConf.ForceUpgradeIcon, DistrictService, SettlementService);
					created = true;
					FindAndAssignOverlayAssets(bom, bom._status.ID);
					// A button that matched a building is taken out of survivors so it is kept.
					survivors.Remove(bom);
				}
			}
			if (!created)
			{
				float x = halfSettlementWidth - upgradeConf.IconPositionX;
				float y = halfSettlementHeight - upgradeConf.IconPositionY;
				building.position = new Vector3(-x, y, 300.0f);
				CreateNewOverlayButton(building, upgradeConf.ForceUpgradeIcon);
			}
		}

		// Points the open card at the refreshed status object for the same building ID, so it does
		// not keep a stale one.
		if (_activeStatus != null && _activeCard != null)
		{
			string building = _activeStatus.ID;
			foreach (BuildingOverlayButton bom in _buildingButtons)
			{
				if (bom._status.ID == building)
				{
					_activeStatus = bom._status;
				}
			}
		}

		foreach (BuildingOverlayButton bom in survivors)
		{
			bom.GetComponent<TweenGroup>().Play(false);
			// Unhooked before hiding so a removed button can no longer open the building screen.
			UIEventListener.Get(bom._button.gameObject).onClick -= OnClickBuildingButton;
			bom.Hide();
			_buildingButtons.Remove(bom);
		}

		survivors.Clear();
	}
	
	// the PopupMenu lets us know when fullscreen menu stuff is finished
	protected void OnFullScreenMenuShowComplete()
	{
		if (_fullScreenMenuDisplayedHandler != null)
		{
			_fullScreenMenuDisplayedHandler();
		}
	}
	
	protected void OnFullScreenMenuHideComplete()
	{
		if (_fullScreenMenuDismissedHandler != null)
		{
			_fullScreenMenuDismissedHandler();
		}
	}

	protected void DisablePan(bool disable)
	{
	}

	private void BuildingCardFullClosed(GameObject buildingCardFull)
	{
		_activeCard = null;
		_activeStatus = null;
	}

	/// <summary>
	/// Reached from the overlay button and from every forwarded mesh collider. Each of these
	/// carries a BuildingMeshContext that points back to its button, and obj must have one.
	/// </summary>
	public void OnClickBuildingButton(GameObject obj)
	{
		BuildingOverlayButton bom = obj.GetComponent<BuildingMeshContext>()._button;

		ControllerData buildScreenController = new ControllerData();
		buildScreenController.TypeOfUI = UITypes.POPUP;
		buildScreenController.Animated = true;

		GameObject buildScreen = _stateManager.InstantiateUI("PopupWindow", buildScreenController, "BuildingScreen", bom._status.ID,  _DistrictId, new BuildingScreen.HandleBuildButtonClicked(OnUpgrade));
		_stateManager.ShowUI(buildScreen);
	}
	
	// this is really upgrade-specific now
	private void OnUpgrade(string buildingID, string districtID) 
	{
		// The upgrade is sent only while some builder is free, meaning the builder count differs
		// from the queue length. The queue window opens either way.
		if(SettlementService.GetQueueData().NumBuilders != SettlementService.GetQueueData().BuilderQueue.Count)
		{
			((DistrictMediator)_mediator).SendUpgradeEvent(districtID, buildingID);
		}
		
		// The IsShowing check keeps a second queue window from being stacked.
		if(!_stateManager.IsShowing("QueueWindow"))
		{
			GameObject  queueUIInstance         = _stateManager.InstantiateUI("QueueWindow");
			_stateManager.ShowUI(queueUIInstance);
		}
	}

	private void CreateNewOverlayButton(DistrictMediator.BuildingStatus building, bool forceUpgradeIcon)
	{
		// Create that button that glows that marks a building!
		BuildingOverlayButton bom = ((GameObject)Instantiate(Resources.Load(_buttonPrefab))).GetComponent<BuildingOverlayButton>();

		// The cast to Component is needed to reach gameObject on the UIPanel holder.
		bom.transform.parent = ((Component)_overlayIconsHolder).gameObject.transform;
		bom.transform.localPosition = building.position;
		bom.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		bom.GetComponent<TweenGroup>().Play(true);

		GameObject holder = new GameObject("holder " + building.ID);
		string rootLevelId = DistrictService.GetRootLevelId(building.ID);
		UpgradeConfig upgradeConfig = UiModel.ClientConfig.Upgrades[rootLevelId];

		// This loop puts together a silhouette of the upgrade in question.  Stacks the mesh layers and has the level 1
		// building (and maybe the icon, too).
		bom._plotOverlay = null;
		foreach (AssetConfig asset in upgradeConfig.PlotAssets)
		{
			ClientSingleton.Instance.SettlementBuildingsManager.AddAssetToHolder(asset, holder, true, false);
		}

		PanZoom zoomRef = (PanZoom)_stateManager.SceneComponents["CameraController"];

		// Make the meshes touchable by propogating the event to the PanZoom PopupMenu.
		List<GameObject> meshColliders = new List<GameObject>();
		// One collider is made per plot-asset mesh, so tapping the silhouette opens the building
		// screen. UIForwardEvents also passes every input to the camera PanZoom, which keeps pan
		// and zoom working over buildings.
		foreach (Transform transform in holder.transform)
		{
			GameObject go = new GameObject("Collider");
			MeshCollider mc = go.AddComponent<MeshCollider>();
			mc.sharedMesh = transform.gameObject.GetComponent<MeshFilter>().mesh;
			UIForwardEvents uif = go.AddComponent<UIForwardEvents>();
			uif.onHover = true;
			uif.onPress = true;
			uif.onClick = true;
			uif.onDoubleClick = true;
			uif.onSelect = true;
			uif.onDrag = true;
			uif.onDrop = true;
			uif.onInput = true;
			uif.onSubmit = true;
			uif.onScroll = true;
			uif.target = (zoomRef).gameObject;
			BuildingMeshContext bmc = go.AddComponent<BuildingMeshContext>();
			bmc._button = bom;
			UIEventListener.Get(go).onClick += OnClickBuildingButton;
			// The colliders are gathered first and reparented in the loop below. Adding children
			// to holder while iterating its transform would change the collection being
			// enumerated.
			go.transform.localPosition = transform.localPosition;
			meshColliders.Add(go);
		}

		foreach (GameObject go in meshColliders)
		{
			Vector3 position = go.transform.localPosition;
			// Z of -20 keeps the colliders in front of the meshes, so they receive the raycast.
			position.z = -20;
			go.transform.parent = holder.transform;
			go.transform.localPosition = position;
		}

		foreach (AssetConfig ac in upgradeConfig.AssetsToShow)
		{
			// This loop puts together stacked meshes that rest on top of the mesh holder silhouette that is assembled above.
			// Also used to create the icons to tap on the flags.

			GameObject go = null;
			MeshFilter mf = null;
			Vector3 scale = Vector3.one;

			// Empty plots and ownership icons for indicating who owns a district can succeed here.
			if (rootLevelId == building.ID && !forceUpgradeIcon)
			{
				if (upgradeConfig.PlotAssets.Count == 0)
				{
					GameObject instance = (GameObject)Instantiate(Resources.Load("EmptyPlot"));
					instance.layer = LayerMask.NameToLayer("District");
					go = instance;
					Mesh mesh = instance.GetComponent<MeshFilter>().mesh;
					mf = go.GetComponent<MeshFilter>();
					mf.mesh = mesh;
					// The EmptyPlot quad is scaled to its texture size in pixels.
					scale = new Vector3(mf.renderer.material.mainTexture.width, mf.renderer.material.mainTexture.height, 1);
					bom._plotOverlay = holder;
				}
			}

			else // This is (basically) the GetMeshForLayer.
			{
				// Main use for this is to indicate place holders for buildings that are waiting to be built (constructed).
				go = new GameObject();
				string assetPath = string.Format("meshes/{0}", ac.MeshName);
				Mesh dMesh = (Mesh)Instantiate(ClientSingleton.Instance.AssetBundleManager.LoadAsset(assetPath, typeof(Mesh)));

				Vector2[] uvs = dMesh.uv;

				BelvevikPackedTexture.BelvevikPackedAtlas atlas;
				if (ac.Clips.Length == 0)
				{
					atlas = NewSettlementAtlases.GetAtlasWith(ac.AssetName);
					BelvevikPackedTexture.BelvevikPackedAtlasImage img = atlas.ImageMap[ac.AssetName];
					// Remaps the mesh UVs into the packed atlas: scale by the image's size in the
					// atlas, then add its offset. For example u 0.5, width 0.25 and offset 0.5
					// give 0.625.
					for (int vertIndex = 0; vertIndex < uvs.Length; ++vertIndex)
					{
						uvs[vertIndex].x = uvs[vertIndex].x * img.Width;
						uvs[vertIndex].y = uvs[vertIndex].y * img.Height;
						uvs[vertIndex] = uvs[vertIndex] + img.UVOffset;
					}
				}
				else
				{
					// For animated clips the atlas is looked up from the first frame and the UVs
					// are left as they are.
					atlas = NewSettlementAtlases.GetAtlasWith(ac.Clips[0].Frames[0]);
				}

				dMesh.uv = uvs;
				mf = go.AddComponent<MeshFilter>();
				mf.mesh = dMesh;

				if (ac.ShowInPopup)
				{
					bom._meshFilter.Add(ac.LayerName);
				}
			}

			if (go == null || mf == null)
			{
				continue;
			}

			go.transform.parent = holder.transform;
			go.transform.localScale = scale;
			go.transform.localPosition = new Vector3((halfSettlementWidth - ac.TopLeftX) * -1, halfSettlementHeight - ac.TopLeftY - ac.Height, 0);
			// Empty plots sit at the icon position with a small negative Z, so they draw just in
			// front of the other layers.
			if (rootLevelId == building.ID && !forceUpgradeIcon)
			{
				go.transform.localPosition = new Vector3((halfSettlementWidth - upgradeConfig.IconPositionX) * -1, halfSettlementHeight - upgradeConfig.IconPositionY, -0.05f);
			}

			GameObject child = new GameObject();
			child.name = "Building touch";
			MeshCollider col = child.AddComponent<MeshCollider>();
			col.sharedMesh = mf.mesh;
			child.SetActive(ac.ShowInPopup);
			UIForwardEvents fe = ((Component)col).gameObject.AddComponent<UIForwardEvents>();
			fe.onHover = true;
			fe.onPress = true;
			fe.onClick = true;
			fe.onDoubleClick = true;
			fe.onSelect = true;
			fe.onDrag = true;
			fe.onDrop = true;
			fe.onInput = true;
			fe.onSubmit = true;
			fe.onScroll = true;
			fe.target = (zoomRef).gameObject;
			BuildingMeshContext bmc = child.AddComponent<BuildingMeshContext>();
			bmc._button = bom;
			UIEventListener.Get(child).onClick += OnClickBuildingButton;
			// Only root-level buildings keep the texture-sized scale on the touch collider.
			if (rootLevelId != building.ID)
			{
				scale = Vector3.one;
			}

			child.transform.parent = holder.transform;
			child.transform.localScale = scale;
			child.transform.localPosition = new Vector3((halfSettlementWidth - ac.TopLeftX) * -1, halfSettlementHeight - ac.TopLeftY - ac.Height, 0);
			if (rootLevelId == building.ID && !forceUpgradeIcon)
			{
				child.transform.localPosition = new Vector3((halfSettlementWidth - upgradeConfig.IconPositionX) * -1, halfSettlementHeight - upgradeConfig.IconPositionY, -0.05f);
			}
		}
		// Assumes an object named OverlayIcons exists in the scene; if it does not, Find returns
		// null and this line throws.
		holder.transform.parent = GameObject.Find("OverlayIcons").transform;
		holder.transform.localScale = Vector3.one;
		holder.transform.localPosition = new Vector3(0, 0, 438 /* this is the parent depth at time of writing plus 2 for some reason*/);

		if (_visualsHolder == null)
		{
			_visualsHolder = GameObject.Find("Visuals Holder");
		}
		// Runs after the holder is built, so a _plotOverlay set for an empty plot is not
		// overwritten by the scene lookup.
		FindAndAssignOverlayAssets(bom, rootLevelId);
		bom._touchObject = holder;
		bom.SetContents(building, forceUpgradeIcon, DistrictService, SettlementService);
		UIEventListener.Get(bom._button.gameObject).onClick += OnClickBuildingButton;

		_buildingButtons.Add(bom);
	}

	private void FindAndAssignOverlayAssets(BuildingOverlayButton buildingButton, string id)
	{
		if (_visualsHolder == null)
		{
			_visualsHolder = GameObject.Find("Visuals Holder");
		}

		// Looks up a scene object named after the exact ID first, then after its root-level ID. It
		// only fills in a missing _plotOverlay.
		if (buildingButton._plotOverlay == null && _visualsHolder != null && !string.IsNullOrEmpty(id))
		{
			Transform trans = _visualsHolder.transform.Find(id);
			if (trans != null)
			{ buildingButton._plotOverlay = trans.gameObject; }

			if (buildingButton._plotOverlay == null)
			{
				trans = _visualsHolder.transform.Find(DistrictService.GetRootLevelId(id));
				if (trans != null)
				{ buildingButton._plotOverlay = trans.gameObject; }
			}
		}
	}

	// calls when the district panel becomes visible
	public void OnDistrictShow()
	{
	}

	public void OnNetworkRequestComplete(string districtID, string upgradeID)
	{
		if (_activeCard)
		{
			GameObject card = _stateManager.GetFromStack(_buildingCardPrefab);
			if (card != null)
			{
				_stateManager.HideUI(card);
			}
		}
	}

	// calls when the district panel is closed
	public void OnDistrictHide()
	{
	}

	public void RefreshOverlays()
	{
		if (!_overlayActive)
			return;

		OnDistrictHide();
		OnDistrictShow();
	}

	// these two method allows subclasses to attach event handlers
	private OnDistrictMenuDisplayed _menuDisplayedCallback;
	private OnDistrictMenuDismissed _menuDismissedCallback;

	/// <summary>
	/// Removing the listener before adding it keeps it from being registered twice when added
	/// again.
	/// </summary>
	public void AddMenuDisplayedListener(OnDistrictMenuDisplayed listener)
	{
		_menuDisplayedCallback -= listener;
		_menuDisplayedCallback += listener;
	}

	public void AddMenuDismissedListener(OnDistrictMenuDismissed listener)
	{
		_menuDismissedCallback -= listener;
		_menuDismissedCallback += listener;
	}

	// delegates
	public delegate void OnDistrictMenuDisplayed(string DistrictId);
	public delegate void OnDistrictMenuDismissed();

	// these can be overriden by subclasses that need specific behesvior; DistrictMediatedUi can t handle everything
	protected virtual void HandleMenuClick() { }
	protected virtual void HandleMenuDismissed() { }

	public virtual void SetMenuShown(bool status)
	{
		// show/hide the menu
		GetMenu().SetShown(status);

		DisablePan(status);

		// The panel is only made once per show and only released once per hide, so repeated calls
		// with the same status do nothing.
		if (status && _districtPanelObject == null)
		{
			// no panel exists yet, so display it and get a ref to it
			_districtPanelObject = _stateManager.InstantiateUI(this.GetDistrictPanelId(), this._DistrictId);
			_stateManager.ShowUI(_districtPanelObject);
			this.DistrictActive = true;
		}
		else if (!status && _districtPanelObject != null)
		{
			// there is a panel and we are removing it
			_stateManager.HideUI(_districtPanelObject);
			_districtPanelObject = null;
			this.DistrictActive = false;
		}
	}
	
	private GameObject _districtPanelObject;
}
