/*
 * Shows one unit type as a column that switches between a recruit mode and an assignment mode,
 * with image, name, strengths, stats, quantity input, cost and a troop state button. Init must run
 * first to instantiate the child widgets and hook their events. SetData then fills them from a
 * RecruitColumnData and picks the button mode from the lock state, free queue slots and
 * affordability. The quantity input drives the cost and recruitment time, and the recruit button
 * passes the unit id and chosen amount to the data's OnRecruitClick.
 */
using UnityEngine;
using System;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Events;
using Belvevik.StateManager.Client;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Services;
using Resources = Belvevik.Kotr.Model.Resources;

public class RecruitColumn : MonoBehaviour, IDigitScrollWidget
{
	public delegate void OnRecruitClick(int unitId, int amount);
	
	/// <summary>
	/// Passed as the first element of SetData's array. Resources is the current stock, used both
	/// for the affordability display and for the maximum recruitable amount.
	/// </summary>
	public class RecruitColumnData
	{
		public UnitSpec UnitSpec;
		public UnitInfo UnitInfo;
		public Resources Resources;
		public string RequiredBuildingName;
		public string RequiredBuildingId;
		public int RequiredCommanderLevel;
		public int RemainingTroopCap;
		public bool TroopCapReached;
		public UIAtlas TroopAtlas;
		public OnRecruitClick OnRecruitClick;
		public RadioButton ShowStats;

		public int assignedCount;
		public int reserveCount;

		/// <summary>
		/// A freeSlotsCount of zero switches the button to QUEUE_FULL, and a positive
		/// collectSlotsCount then lets the queue view collect.
		/// </summary>
		public int freeSlotsCount;
		public int collectSlotsCount;
	}

	public enum Mode
	{
		RECRUIT,
		ASSIGNMENT
	}

	private UnitSpec _unitSpec;
	private Resources _resources;
	private OnRecruitClick _onRecruitClick;

	private Mode _mode;
	private TutorialStateHandlerNumberInput _numberTutorialHandler;
	private BaseTutorialStateHandler _recruitTutorialHandler;

    [SerializeField]
    private PrefabInstantiator _troopStats;
    [SerializeField]
    private PrefabInstantiator _strongVsWidget;
    [SerializeField]
    private PrefabInstantiator _titleWidget;
	[SerializeField]
	private PrefabInstantiator _troopButton;
	[SerializeField]
	private PrefabInstantiator _numberInputWidget;
	[SerializeField]
	private PrefabInstantiator _costWidget;
	[SerializeField]
	private PrefabInstantiator _recruitRequiresCommanderWidget;

	// assignment
	[SerializeField] private PrefabInstantiator _assignReserveHolder;
	[SerializeField] private PrefabInstantiator _assignRequiresCommanderHolder;

	[SerializeField] private UITexture _troopImage;
	
	[SerializeField] private GameObject _lwrAssignGroup;
	[SerializeField] private GameObject _lwrRecruitGroup;

	[SerializeField] private GameObject _uprNormalView;				// image, name + weakness
	[SerializeField] private GameObject _uprNormalRecruitView;		// has additional required commader widget
	[SerializeField] private GameObject _uprStatsView;				// troop stats

	// forward the child object's event listeners to the info button
	[SerializeField] UIForwardEvents _normalInfoClick;
	[SerializeField] UIForwardEvents _statsInfoClick;

	[SerializeField] private Shader _normalShader;
	[SerializeField] private Shader _lockedShader;

    private StrongVsWidget _strongVs;
    private StatsInfo _statsInfo;
    private NameInfoWidget _nameInfoWidget;

	private Belvevik.Kotr.View.Shared.Mil2.TroopStateButton _troopStateButton;
	
	private NumberInput _numberInput;
	private ResourcesWidget _cost;
	private RequiresCommanderLevelWidget _requireCommander;

	private bool _statsEnabled;
	public int UnitId = -6;

	private int _index= -1;
	private RecruitColumnData _troopData;

	private TroopAssignReserveWidget _assignReserveWidget;
	private RequiresCommanderLevelWidget _assignRequireCommander;

	

	public Mode CurrentMode
	{
		get
		{
			return _mode;
		}
		set
		{
			_mode = value;
			UpdateMode();
		}
	}

	/// <summary>
	/// The lower area follows the mode. The upper area shows stats when they are enabled, otherwise
	/// the normal view, plus the commander-requirement view only in recruit mode.
	/// </summary>
	void
	UpdateMode()

	{
		_lwrAssignGroup.SetActive(_mode == Mode.ASSIGNMENT);
		_lwrRecruitGroup.SetActive(_mode == Mode.RECRUIT);
		_uprNormalView.SetActive(!_statsEnabled);
		_uprNormalRecruitView.SetActive(!_statsEnabled && _mode == Mode.RECRUIT);
		_uprStatsView.SetActive(_statsEnabled);
	}

    /// <summary>
    /// Refreshes the recruit widget and recomputes the cost for the current amount in the same way
    /// as SetCosts. Any exception raised inside is caught and discarded.
    /// </summary>
    public void NotifyNetworkActivityComplete()
    {
        try
        {
            // ontroopstallbutton
            _troopStateButton.GetRecruitWidget().NotifyNetworkActivityComplete();

            // onresourceupdate
            if (_unitSpec != null)
            {
				ResourceBundle rbCost = new ResourceBundle(_numberInput.CurrentValue * _unitSpec.SilverCost,
					_numberInput.CurrentValue * _unitSpec.FoodCost,
					0,
					_numberInput.CurrentValue * _unitSpec.TimberCost,
					_numberInput.CurrentValue * _unitSpec.OreCost,
					0);
                
                // enabled here is this component's Behaviour.enabled property.
                _cost.SetState(enabled);
                _cost.UpdateCanAfford(_resources);
                _cost.SetCosts(rbCost, false);
            }
        }
        catch (Exception)
        {
        }
    }

	/// <summary>
	/// Must run before SetData and before any mode change, since both use the widgets created here.
	/// The handlers below read fields when they fire, so they follow whatever SetData stored later.
	/// </summary>
	public void
	Init()

	{
		_strongVs = _strongVsWidget.InstantiatePrefab<StrongVsWidget>();
		_statsInfo = _troopStats.InstantiatePrefab<StatsInfo>();
		_statsInfo.ShowSize = true;
		_nameInfoWidget = _titleWidget.InstantiatePrefab<NameInfoWidget>();
		_troopStateButton = _troopButton.InstantiatePrefab<Belvevik.Kotr.View.Shared.Mil2.TroopStateButton>();

		_numberInput = _numberInputWidget.InstantiatePrefab<NumberInput>();
		_cost = _costWidget.InstantiatePrefab<ResourcesWidget>();
		_requireCommander = _recruitRequiresCommanderWidget.InstantiatePrefab<RequiresCommanderLevelWidget>();

		_troopStateButton.GetRecruitWidget().SetButtonText(L10NUtils.Localize("military_screen_recruit"));
		
		_troopStateButton.GetRecruitWidget().GetEventListener().onClick += delegate(GameObject go) {
			if(_onRecruitClick != null)
			{
				_onRecruitClick(UnitId, _numberInput.CurrentValue);
			}
		};

		_normalInfoClick.target = _nameInfoWidget.InfoButtonListener.gameObject;
		_statsInfoClick.target = _nameInfoWidget.InfoButtonListener.gameObject;

		// Opens the popup only after SetData has stored column data, passing the popup name, the
		// unit spec and the unlocked flag.
		_nameInfoWidget.InfoButtonListener.onClick += delegate(GameObject go) {
			if(_troopData != null)
			{
				ControllerData uiData = new ControllerData();
				uiData.TypeOfUI = UITypes.PANEL;
				uiData.Animated = true;
				GameObject uiGo = ClientSingleton.Instance.UIStateManager.InstantiateUI("PopupWindow", uiData, new object[]{"TroopInfoPopup", _unitSpec, _troopData.UnitInfo.Unlocked});
				ClientSingleton.Instance.UIStateManager.ShowUI(uiGo);
			}
		};

		// Each change reprices the cost for the new amount and shows the total time as
		// RecruitmentTime times the amount, e.g. 30 per unit for 5 units gives 150. It relies on
		// _unitSpec having been set by SetData.
		_numberInput.AddValueChangedCallback(delegate(int val) {
			SetCosts(val, true);
			_troopStateButton.GetRecruitWidget().SetTimeRemaining(_unitSpec.RecruitmentTime * val);
		});

		_numberTutorialHandler = _numberInput.TutorialHandler;
		_numberTutorialHandler.FieldName = "tut_recruit_number";
		_recruitTutorialHandler = _troopStateButton.GetRecruitWidget().TutorialHandler;
		_recruitTutorialHandler.FieldName = "tut_recruit_recruit_button";

		_assignReserveWidget = _assignReserveHolder.InstantiatePrefab<TroopAssignReserveWidget>();
		_assignRequireCommander = _assignRequiresCommanderHolder.InstantiatePrefab<RequiresCommanderLevelWidget>();

		CurrentMode = Mode.RECRUIT;
	}

	public void ToggleStatsView(bool enabled)
	{
		_statsEnabled = enabled;
		UpdateMode();
	}

	/// <summary>
	/// Expects a RecruitColumnData at data[0] whose UnitSpec, UnitInfo, TroopAtlas and ShowStats
	/// are set.
	/// </summary>
	public void SetData(object[] data)
	{
		_troopData = (RecruitColumnData)data[0];
		_onRecruitClick = _troopData.OnRecruitClick;
		_resources = _troopData.Resources;
		_unitSpec = _troopData.UnitSpec;
		UnitId = _unitSpec.Id;

		ToggleStatsView(_troopData.ShowStats.isChecked);

        _strongVs.SetTroopData(_unitSpec.Id);
		_statsInfo.SetAllTroops(_unitSpec.BattleStats);

		_nameInfoWidget.Init(("unit_TRINITY_UNIT_short_" + _unitSpec.Id).Localize(), _troopData.UnitSpec.EnumType);

		_troopStateButton.TroopMode = _troopData.UnitInfo.Unlocked ? Belvevik.Kotr.View.Shared.Mil2.TroopStateButton.Mode.RECRUIT
			: Belvevik.Kotr.View.Shared.Mil2.TroopStateButton.Mode.REQUIRES_BUILDING;

		_requireCommander.SetRequiredCommanderLevel(_troopData.RequiredCommanderLevel);
		_assignRequireCommander.SetRequiredCommanderLevel(_troopData.RequiredCommanderLevel);

		_assignReserveWidget.Init(_troopData.assignedCount, _troopData.reserveCount);

		
		_troopImage.shader = _troopData.UnitInfo.Unlocked ? _normalShader : _lockedShader;
		_troopImage.mainTexture	= _troopData.TroopAtlas.spriteMaterial.mainTexture;
		_troopImage.alphaTexture = _troopData.TroopAtlas.spriteMaterial.GetTexture("_AlphaTex");
		string bustName = "troop_bust_" + UnitId;
		UIAtlas.Sprite spriteReference = _troopData.TroopAtlas.GetSprite(bustName);
		if(spriteReference != null)
		{
			_troopImage.uvRect = spriteReference.outer;
			// The scale multiplies the sprite's outer rect by the atlas texture size, e.g. an
			// outer width of 0.25 on a 1024-wide texture gives 256. With no matching sprite,
			// uvRect and scale keep their previous values.
			_troopImage.transform.localScale = new Vector3(spriteReference.outer.width * _troopData.TroopAtlas.texture.width,
			                                               spriteReference.outer.height * _troopData.TroopAtlas.texture.height,
			                                               1.0f);
		}

		
		_cost.SetFlags(true, true, false, true, true);


		// Locked units keep REQUIRES_BUILDING and take the else branch. Unlocked ones start as
		// RECRUIT and may become QUEUE_FULL or CANT_AFFORD below.
		if(_troopStateButton.TroopMode != Belvevik.Kotr.View.Shared.Mil2.TroopStateButton.Mode.REQUIRES_BUILDING )
		{
			if(_troopStateButton.TroopMode == Belvevik.Kotr.View.Shared.Mil2.TroopStateButton.Mode.RECRUIT)
			{
				// if button is normal and no free queues, switch to queue full
				if(_troopData.freeSlotsCount == 0)
				{
					_troopStateButton.TroopMode = Belvevik.Kotr.View.Shared.Mil2.TroopStateButton.Mode.QUEUE_FULL;
					_troopStateButton.GetViewQueuesButton().CanCollect = _troopData.collectSlotsCount > 0;
				}
			}

			// if the button mode is still normal after the possible previous queue full, do the following checks
			if(_troopStateButton.TroopMode == Belvevik.Kotr.View.Shared.Mil2.TroopStateButton.Mode.RECRUIT)
			{
				int maxRecruitableNum = GetMaxRecruitable(_unitSpec, _resources);

				if(maxRecruitableNum <= 0)
				{
					// you can't afford any of these troops, put 1 value in red and put a dull recruit button
					SetCosts(1, true);
					_numberInput.Setup(1, 0, 1, 1);
					_numberInput.EnableInteraction(false);
					_troopStateButton.TroopMode = Belvevik.Kotr.View.Shared.Mil2.TroopStateButton.Mode.CANT_AFFORD;
				}
				else
				{
					_numberInput.EnableInteraction(true);
					
					int maxVal = _numberInput.GetMaxValue();
					// A current value of zero or less becomes 1 and is then capped by the maximum,
					// so 10 entered with a maximum of 4 becomes 4.
					int currentVal = (_numberInput.CurrentValue <= 0 ? 1: _numberInput.CurrentValue);
					currentVal = Mathf.Min(maxRecruitableNum, currentVal);

					// Setup runs only when the input's maximum differs, so an unchanged limit
					// leaves the input as it is.
					if( maxVal != maxRecruitableNum)
					{
						_numberInput.Setup(currentVal, maxRecruitableNum, maxRecruitableNum, 1);
					}

					SetCosts(currentVal, true);

					_troopStateButton.GetRecruitWidget().SetEnabled(true);
				}
				// Runs for both the CANT_AFFORD and the affordable path, using the input's value
				// after any Setup above.
				_troopStateButton.GetRecruitWidget().SetTimeRemaining(_unitSpec.RecruitmentTime * _numberInput.CurrentValue);
			}
		}
		else
		{
			// Locked units show the cost of one unit in the disabled state, a fixed
			// non-interactive input and the building that unlocks them.
			SetCosts(1, false);
			_numberInput.Setup(1, 0, 1, 1);
			_numberInput.EnableInteraction(false);
			_troopStateButton.GetRecruitWidget().SetEnabled(false);

			_troopStateButton.GetRequirementWidget().SetData(_troopData.RequiredBuildingName, _troopData.RequiredBuildingId);
		}

		// The tutorial handlers are marked ready only after being tagged with this column's unit
		// id.
		_numberTutorialHandler.AdditionalInfo = UnitId;
		_numberTutorialHandler.ReadyToRegister = true;

		_recruitTutorialHandler.AdditionalInfo = UnitId;
		_recruitTutorialHandler.ReadyToRegister = true;

	}
	
	/// <summary>
	/// Refreshes only the resources and the stats toggle. The toggle is read from the data stored
	/// by the last SetData, and costs and limits are not recalculated here.
	/// </summary>
	public void UpdateData(object[] data)
	{
		RecruitColumnData columnData = (RecruitColumnData)data[0];
		_resources = columnData.Resources;
		ToggleStatsView(_troopData.ShowStats != null && _troopData.ShowStats.isChecked);
	}

	public int Index
	{
		get
		{
			return _index;
		}
	    set
	    {
	        _index = value;
	    }
	}

	/// <summary>
	/// Takes the smallest stock-to-cost ratio over the resources with a positive cost, truncated to
	/// an int. Example: 500 silver at 120 each gives 4 and 90 food at 30 each gives 3, so the
	/// result is 3. A unit with no positive cost returns 1000.
	/// </summary>
	private int GetMaxRecruitable(UnitSpec unitSpec, Resources currentResources)
	{
		double maxNumber = double.PositiveInfinity;
		if(unitSpec.SilverCost > 0)
		{
			maxNumber = Math.Min(currentResources.Silver/unitSpec.SilverCost, maxNumber);	
		}
		if(unitSpec.TimberCost > 0)
		{
			maxNumber = Math.Min(currentResources.Timber/unitSpec.TimberCost, maxNumber);	
		}
		if(unitSpec.FoodCost > 0)
		{
			maxNumber = Math.Min(currentResources.Food/unitSpec.FoodCost, maxNumber);	
		}
		if(unitSpec.OreCost > 0)
		{
			maxNumber = Math.Min(currentResources.Ore/unitSpec.OreCost, maxNumber);	
		}
		

		if(double.IsInfinity(maxNumber))
		{
            return 1000;
		}
		return (int)maxNumber;
	}

	/// <summary>
	/// Each resource cost scales linearly with amount, e.g. 3 units at 120 silver show 360. enabled
	/// sets the widget state, and affordability is checked against _resources.
	/// </summary>
	private void SetCosts(int amount, bool enabled)
	{
			ResourceBundle rbCost = new ResourceBundle(amount * _unitSpec.SilverCost,
				amount * _unitSpec.FoodCost,
				0,
				amount * _unitSpec.TimberCost,
				amount * _unitSpec.OreCost,
				0);
		
		
			_cost.SetState(enabled);
			_cost.UpdateCanAfford(_resources);

			_cost.SetCosts(rbCost, false);
	}
	
}
