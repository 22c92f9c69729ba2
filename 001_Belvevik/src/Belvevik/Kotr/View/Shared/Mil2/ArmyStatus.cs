/*
 * Shows the selected commander's state in one panel: title, state label, target icon, assignment
 * text, progress bars, time or amount text, a hint, a view-on-map button and a speed-up button. A
 * mediator created in InitWidgetMediator fills the panel through the Set...Data methods. Each of
 * these calls SetState to choose which parts are visible, then writes its values. The icon
 * switches between the map, commander and sigil atlases according to the kind of target. Setting
 * SelectedCommanderId to a positive id asks the mediator for an update, and any other id clears
 * the panel through Deselect.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Shared.Mil2;
using System;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	public class ArmyStatus : MediatedUi, IMediatedWidget 
	{
		[SerializeField] private UILabel            _title;
		[SerializeField] private UILabel            _commanderStateLabel;
		[SerializeField] private GameObject         _iconHolder;
		[SerializeField] private UISprite           _icon;
		[SerializeField] private UILabel            _assignmentLabel;
		[SerializeField] private UISprite           _divider;
		[SerializeField] private SimpleProgressBar  _armyProgressBar;
		[SerializeField] private SimpleProgressBar  _resourcesProgressBar;
		[SerializeField] private UILabel            _progressLabel;
		[SerializeField] private UILabel            _infoLabel;
		[SerializeField] private UIImageButton      _viewButton;
		[SerializeField] private UIAtlas            _mapAtlas;
		[SerializeField] private UIAtlas            _commanderAtlas;

		/// <summary>
		/// Created from a prefab in Awake rather than assigned in the inspector, so it is null
		/// until Awake runs.
		/// </summary>
		private PremiumButton _speedUpButton;
	    /// <summary>
	    /// -1 means nothing is selected, and any value of 0 or less makes the setter deselect the
	    /// panel.
	    /// </summary>
	    private int _commanderId = -1;
	    /// <summary>
	    /// Holds the sigil owner's id only while travelling toward another player; PVE and
	    /// resource-tile targets reset it to empty.
	    /// </summary>
	    private string _iconUserId;

        private SigilManager        _sigilManager;

	    private IUIStateManager _stateManager;

	    /// <summary>
	    /// These postfixes fill the {0} of ICON_PREFIX, so the timber district gives
	    /// icon_28px_timber.
	    /// </summary>
	    private static readonly string TIMBER_POSTFIX           = "timber";
	    private static readonly string ORE_POSTFIX              = "ore";
	    private static readonly string FOOD_POSTFIX             = "food";
	    private static readonly string STONE_POSTFIX            = "stone";
	    private static readonly string KEEP_POSTFIX             = "keep";
	    private static readonly string ICON_PREFIX              = "icon_28px_{0}";


	    public int SelectedCommanderId
	    {
	        get { return _commanderId; }
	        // The id is stored in every case. A positive id refreshes at once only if a mediator
	        // exists; otherwise the panel is deselected, even for a valid id.
	        set
	        {
	            _commanderId = value;

	            if (_commanderId > 0 && _mediator != null)
	            {
	                _mediator.PeriodicUpdate();
	            }
	            else
	            {
	                Deselect();
	            }
	        }
	    }

		/// <summary>
		/// Must run before selection has any effect, because the SelectedCommanderId setter
		/// refreshes only when _mediator is set. The mediator then updates the panel every second.
		/// </summary>
		public void InitWidgetMediator()
		{
			_mediator = new Mediators.ArmyStatusMediator(this);
			_mediator.RegisterEvents();

			UpdateInterval = 1f;
		}

		public void DestroyWidgetMediator()
		{
			RemoveMediator();
		}

		protected override void Awake()
		{
			// The speed-up button must exist before Deselect below, which hides it together with
			// the rest of the panel.
			_speedUpButton = Utilities.InstantiatePrefab("PremiumbuttonWidget", this.gameObject).GetComponent<PremiumButton>();
			_speedUpButton.transform.localPosition = new Vector3(385, -27, -5);
		    _speedUpButton.PremiumButtonType = PremiumButton.ButtonType.Speedup;

            base.Awake();

            Deselect();

            _sigilManager = ClientSingleton.Instance.SigilManager;
            _stateManager = ClientSingleton.Instance.UIStateManager;

            UIEventListener.Get(_viewButton.gameObject).onClick += OnViewClick;
        }

	    /// <summary>
	    /// Builds a path key from the commander id and the state name, so commander 7 while
	    /// ATTACKING gives "7_ATTACKING". The map then tracks along that path from the commander's
	    /// nearest travel point, and the topmost screen is closed.
	    /// </summary>
	    private void OnViewClick(GameObject go)
	    {
	        var commander = CommanderService.GetCommander(_commanderId).Commander;
	        
	        string path = string.Format("{0}_{1}", _commanderId, Enum.GetName(typeof(CommanderState), commander.State));

            ClientSingleton.TrackOnPath(path, commander.NearestTravelingPoint());
            _stateManager.HideTopmostOnBgClick();
	    }

	    public void SpeedupComplete()
	    {
	       _speedUpButton.ResetButton();
	    }

	    public void Reset()
		{
			_speedUpButton.ResetButton();
		}

        /// <summary>
        /// Crest and sigil icons are drawn at quarter scale, while commander-atlas icons are drawn
        /// at full scale.
        /// </summary>
        private void SwitchCrestsAtlas()
		{
			_icon.atlas = _mapAtlas;
			_iconHolder.transform.localScale = new Vector3(0.25f, 0.25f, 1);
		}

		private void SwitchCommandersAtlas()
		{
			_icon.atlas = _commanderAtlas;
			_iconHolder.transform.localScale = Vector3.one;
		}

		private void SwitchSigilAtlas()
		{
			_icon.atlas = _sigilManager.GetAtlas();
			_iconHolder.transform.localScale = new Vector3(0.25f, 0.25f, 1);
		}

		/// <summary>
		/// Picks the icon by battleType. "PVE" shows the orc flag from the map atlas.
		/// "RESOURCE_TILE" shows icon_28px_ plus the lower-cased tileType name from the commander
		/// atlas. Any other value shows the target player's sigil. In the first two cases the sigil
		/// owner is set to null.
		/// </summary>
		public void SetTravellingData(string targetName, string sigil, float progress, long timeRemainingMillis, string userId, string battleType, ResourceTypes tileType)
		{
			SetState(CommanderState.ATTACKING);

		    _iconUserId = String.Empty;

            if (battleType.Equals("PVE"))
            {
                _icon.GetComponent<SigilSpriteController>().SetupSigilOwner(null, null);
                SwitchCrestsAtlas();
                Utilities.ChangeSprite(_icon, "orc_flag");
            }
		    else if (battleType.Equals("RESOURCE_TILE"))
            {

                _icon.GetComponent<SigilSpriteController>().SetupSigilOwner(null, null);
            
                string resourceTileName = tileType.ToString().ToLower();
                
                SwitchCommandersAtlas();
                Utilities.ChangeSprite(_icon, string.Format(ICON_PREFIX, resourceTileName));
            }
            else
            {
                SwitchSigilAtlas();

                _iconUserId = userId;

                _icon.GetComponent<SigilSpriteController>().SetupSigilOwner(userId, targetName);
            }

            _assignmentLabel.text = targetName;

			_armyProgressBar.Progress = progress;
			// Travel uses a blue fill on white, unlike healing (white on red) and returning (white
			// on white).
			_armyProgressBar.SetSpriteColor(Utilities.KOTR_Blue_Color);
			_armyProgressBar.SetBackgroundColor(Color.white);

			// Left blank when no time remains.
			_progressLabel.text = ShowTime(timeRemainingMillis);

			_infoLabel.text = L10NUtils.Localize("commander_states_attacking_warning");
			_infoLabel.color = Utilities.KOTR_Grey_Color;
		}

		/// <summary>
		/// Only the icon and the assignment label are written here. SetState(DEFENDING) hides both
		/// progress bars, the progress label, the info label and the divider, so those need no
		/// values.
		/// </summary>
		public void SetDefendingData(string districtId)
		{
			SetState(CommanderState.DEFENDING);

			SwitchCommandersAtlas();
			Utilities.ChangeSprite(_icon, string.Format(ICON_PREFIX, GetIconPostfix(districtId)));
			// The localization key is built from the raw district id, while the icon uses the
			// mapped postfix.
			_assignmentLabel.text = L10NUtils.Localize(string.Format("commander_states_district_{0}", districtId));
		}

		/// <summary>
		/// The label shows the localized collected amount against the capacity, for example 1200 of
		/// 5000 as "1200 / 5000" in localized digits. The bar takes carryProgress as given and does
		/// not derive it from the two counts.
		/// </summary>
		public void SetGatheringData(int resourcesCollectedCount, int carryCapacity, ResourceTypes tileType, float carryProgress)
		{
			SetState(CommanderState.GATHERING);
			
			string resourceTileName = tileType.ToString().ToLower();
			_assignmentLabel.text = L10NUtils.Localize(string.Format("conquerable_tile_{0}", resourceTileName));

			SwitchCommandersAtlas();
			Utilities.ChangeSprite(_icon, string.Format(ICON_PREFIX, resourceTileName));
			_progressLabel.text = string.Format("{0} / {1}", L10NUtils.LocalizeNumber(resourcesCollectedCount), L10NUtils.LocalizeNumber(carryCapacity));
			_resourcesProgressBar.Progress = carryProgress;
			_infoLabel.text = L10NUtils.Localize("commander_states_gathering_warning");
			_infoLabel.color = Utilities.KOTR_Grey_Color;
		}

		public void SetHealingData(float progress, long timeRemainingMillis, int speedupCost)
		{
			// The bar drains as progress rises: progress 0.25 shows 0.75, and any progress above 1
			// clamps to 0.
			_armyProgressBar.Progress = Mathf.Clamp01(1 - progress);
			_armyProgressBar.SetSpriteColor(Color.white);
			_armyProgressBar.SetBackgroundColor(Utilities.KOTR_Red_Color);

			_progressLabel.text = ShowTime(timeRemainingMillis);

			_speedUpButton.PremiumValue = speedupCost;

			_infoLabel.text = L10NUtils.Localize("commander_states_healing_warning");
			_infoLabel.color = Utilities.KOTR_Red_Color;

			// Removing before adding keeps a single heal handler across repeated updates, and
			// detaching the return handler sends clicks only to healing.
			_speedUpButton.OnClick -= HealSpeedupButtonClicked;
            _speedUpButton.OnClick += HealSpeedupButtonClicked;
		    _speedUpButton.OnClick -= ReturnSpeedupButtonClicked;

            // HEALING is the only state in which SetState shows the speed-up button.
            SetState(CommanderState.HEALING);
		}

		/// <summary>
		/// Uses the same icon rule as SetTravellingData, except that the sigil owner comes from
		/// targetUserID and _iconUserId is left unchanged.
		/// </summary>
		public void SetReturningData(string targetName, string targetUserID, float progress, long timeRemainingMillis, int speedupCost, string battleType, ResourceTypes tileType)
		{
			SetState(CommanderState.RETURNING);

            if (battleType.Equals("PVE"))
            {
                _icon.GetComponent<SigilSpriteController>().SetupSigilOwner(null, null);
                SwitchCrestsAtlas();
                Utilities.ChangeSprite(_icon, "orc_flag");
            }
            else if (battleType.Equals("RESOURCE_TILE"))
            {
                string resourceTileName = tileType.ToString().ToLower();
                
                _icon.GetComponent<SigilSpriteController>().SetupSigilOwner(null, null);
                SwitchCommandersAtlas();
                Utilities.ChangeSprite(_icon, string.Format(ICON_PREFIX, resourceTileName));
                    
            }
            else
            {
                SwitchSigilAtlas();
                _icon.GetComponent<SigilSpriteController>().SetupSigilOwner(targetUserID, targetName);
            }

            _assignmentLabel.text = targetName;
			_armyProgressBar.Progress = progress;

			_progressLabel.text = ShowTime(timeRemainingMillis);

			_armyProgressBar.SetSpriteColor(Color.white);
			_armyProgressBar.SetBackgroundColor(Color.white);

			_speedUpButton.PremiumValue = speedupCost;

			_infoLabel.text = L10NUtils.Localize("commander_states_returning_warning");
			_infoLabel.color = Utilities.KOTR_Grey_Color;

			// Swaps the click handler from healing to returning, removing first so that repeated
			// calls attach it once.
			_speedUpButton.OnClick -= ReturnSpeedupButtonClicked;
            _speedUpButton.OnClick += ReturnSpeedupButtonClicked;
			_speedUpButton.OnClick -= HealSpeedupButtonClicked;
		}

		/// <summary>
		/// Checks premium currency against the commander's HealSpeedUpCost from CommanderService,
		/// but pays the button's PremiumValue in gold. If the player cannot afford it, the button
		/// is reset and the get-gold alert is shown.
		/// </summary>
		private void HealSpeedupButtonClicked(GameObject go)
		{
			if (SettlementService.GetCurrentResources().PremiumCurrency >= CommanderService.GetCommander(_commanderId).HealSpeedUpCost)
			{
				CommanderService.SpeedupHealCommander(_commanderId, _speedUpButton.PremiumValue, Context.Events.SPEEDUP_CURRENCY.GOLD);
			}
			else
			{
				_speedUpButton.ResetButton();
				Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("get_gold_title"), L10NUtils.Localize("get_gold_body"));
			}
		}

		private void ReturnSpeedupButtonClicked(GameObject go)
		{
		}

        /// <summary>
        /// Leaves only the title visible. Called from Awake and from the SelectedCommanderId setter
        /// whenever the id is not positive.
        /// </summary>
        public void Deselect()
		{
			_title.gameObject.SetActive(true);
			_commanderStateLabel.gameObject.SetActive(false);
			_icon.gameObject.SetActive(false);
			_assignmentLabel.gameObject.SetActive(false);
			_divider.gameObject.SetActive(false);
			_armyProgressBar.gameObject.SetActive(false);
			_resourcesProgressBar.gameObject.SetActive(false);
			_progressLabel.gameObject.SetActive(false);
			_infoLabel.gameObject.SetActive(false);
			_viewButton.gameObject.SetActive(false);

			_speedUpButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Icon is hidden for IDLE, HEALING and INJURED, and the assignment label is also hidden
		/// for HOLDING. Divider is hidden for IDLE, INJURED and DEFENDING. Army bar is shown for
		/// ATTACKING, RETURNING and HEALING, the resource bar only for GATHERING, and the progress
		/// and info labels for those four states. View button is shown for ATTACKING, GATHERING and
		/// HOLDING, and speed-up only for HEALING.
		/// </summary>
		public void SetState(CommanderState state)
		{
			_title.gameObject.SetActive(true);
			_commanderStateLabel.gameObject.SetActive(true);
			SetTitleLabel(state);

			_icon.gameObject.SetActive(state != CommanderState.IDLE && state != CommanderState.HEALING && state != CommanderState.INJURED);
			_assignmentLabel.gameObject.SetActive(state != CommanderState.IDLE && state != CommanderState.HEALING && state != CommanderState.INJURED && state != CommanderState.HOLDING);
			_divider.gameObject.SetActive(state != CommanderState.IDLE && state != CommanderState.INJURED && state != CommanderState.DEFENDING);
			_armyProgressBar.gameObject.SetActive(state == CommanderState.ATTACKING || state == CommanderState.RETURNING || state == CommanderState.HEALING);
			_resourcesProgressBar.gameObject.SetActive(state == CommanderState.GATHERING);
			_progressLabel.gameObject.SetActive(state == CommanderState.ATTACKING || state == CommanderState.RETURNING || state == CommanderState.HEALING || state == CommanderState.GATHERING);
			_infoLabel.gameObject.SetActive(state == CommanderState.ATTACKING || state == CommanderState.RETURNING || state == CommanderState.GATHERING || state == CommanderState.HEALING);
			_viewButton.gameObject.SetActive(state == CommanderState.ATTACKING || state == CommanderState.GATHERING || state == CommanderState.HOLDING);

			_speedUpButton.gameObject.SetActive(state == CommanderState.HEALING);
		}

		/// <summary>
		/// Any id other than the four production districts, whether the keep or an unknown id,
		/// falls back to the keep icon.
		/// </summary>
		private string GetIconPostfix(string districtId)
		{
			if (districtId.Equals(Utilities.DISTRICT_TIMBER_PRODUCTION))
				return TIMBER_POSTFIX;

			if (districtId.Equals(Utilities.DISTRICT_STONE_PRODUCTION))
				return STONE_POSTFIX;

			if (districtId.Equals(Utilities.DISTRICT_ORE_PRODUCTION))
				return ORE_POSTFIX;

			if (districtId.Equals(Utilities.DISTRICT_FOOD_PRODUCTION))
				return FOOD_POSTFIX;

			return KEEP_POSTFIX;
		}

		/// <summary>
		/// Zero or negative remaining milliseconds show nothing instead of a zero time.
		/// </summary>
		private string ShowTime(long time)
		{
			if (time <= 0)
				return string.Empty;
			else
				return L10NUtils.LocalizeTime(time);
		}

		/// <summary>
		/// The key uses the enum member name, so HEALING gives commander_states_label_HEALING.
		/// </summary>
		private void SetTitleLabel(CommanderState state)
		{
			_commanderStateLabel.text = L10NUtils.Localize(string.Format("commander_states_label_{0}", Enum.GetName(typeof(CommanderState), state)));
		}
	}
}
