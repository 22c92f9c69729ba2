/*
 * Drives the leaderboard header: four category tabs, realm and global scope buttons, a description
 * label and a countdown label. Init and the tab clicks keep _currentLeaderboard and the
 * description in step. While IgnoreInput is set, tab clicks are undone by restoring the radio
 * buttons from the stored state. SetTimeRemaining starts a countdown that Update decreases every
 * frame; for the economy and kills boards it fires onNoTimeRemaining once when the countdown
 * reaches zero.
 */
using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using LeaderboardType = Belvevik.Kotr.Api.LeaderboardType;

public class LeaderboardSelectWidget : MonoBehaviour
{
	public bool IgnoreInput { get; set; }
	
	[SerializeField] private UIEventListener _realmButton;
	[SerializeField] private UIEventListener _globalButton;
	[SerializeField] private UIEventListener _battleButton;
	[SerializeField] private UIEventListener _militaryButton;
	[SerializeField] private UIEventListener _economyButton;
	[SerializeField] private UIEventListener _killsButton;
	[SerializeField] private UILabel _descriptionLabel;
	[SerializeField] private UILabel _timeLabel;
	
	/// <summary>
	/// Fired with this widget's GameObject when the countdown reaches zero on the economy or kills
	/// board.
	/// </summary>
	public UIEventListener.VoidDelegate onNoTimeRemaining = null;

	private LeaderboardType _currentLeaderboard;
	private RealmGlobalWidget.Mode _scope;
	private long _timeRemaining;
	
	private bool _coolingDown;
	/// <summary>
	/// Ensures the zero-time callback fires only once per SetTimeRemaining call.
	/// </summary>
	private bool _noTimeNotified;
	
	private void Awake()
	{
		// Only the four tabs are wired here; the realm and global buttons are handled by whoever
		// takes their listeners from the getters below.
		_battleButton.onClick -= OnBattleClick;
		_battleButton.onClick += OnBattleClick;
		
		_militaryButton.onClick -= OnMilitaryClick;
		_militaryButton.onClick += OnMilitaryClick;
		
		_economyButton.onClick -= OnEconomyClick;
		_economyButton.onClick += OnEconomyClick;
		
		_killsButton.onClick -= OnKillsClick;
		_killsButton.onClick += OnKillsClick;
	}

	private void Update()
	{
		// Seconds are converted to whole milliseconds and truncated; for example, a 0.0166 s frame
		// subtracts 16.
		int deltaTime = (int)(Time.deltaTime * 1000);
		
		_timeRemaining -= deltaTime;
		
		// Avoid negative
		_timeRemaining = System.Math.Max(_timeRemaining, 0L);

		_timeLabel.text = L10NUtils.LocalizeTime(_timeRemaining);

		// If no handler is set the flag stays false, so a handler assigned later still fires.
		if(_timeRemaining == 0 && onNoTimeRemaining != null && !_noTimeNotified)
		{
			if(_currentLeaderboard == LeaderboardType.ECONOMY || _currentLeaderboard == LeaderboardType.KILLS)
			{
				_noTimeNotified = true;
				onNoTimeRemaining(gameObject);
			}
		}
	}

	public bool IsRealmSelected
	{
		// These properties read the radio button state itself, not _currentLeaderboard.
		get { return _realmButton.gameObject.GetComponent<RadioButton>().isChecked; }
	}
	
	public bool IsGlobalSelected
	{
		get { return _globalButton.gameObject.GetComponent<RadioButton>().isChecked; }
	}

	public bool IsBattleTabSelected
	{
		get { return _battleButton.gameObject.GetComponent<RadioButton>().isChecked; }
	}

	public bool IsMilitaryTabSelected
	{
		get { return _militaryButton.gameObject.GetComponent<RadioButton>().isChecked; }
	}

	public bool IsEconomyTabSelected
	{
		get { return _economyButton.gameObject.GetComponent<RadioButton>().isChecked; }
	}

	public bool IsKillsTabSelected
	{
		get { return _killsButton.gameObject.GetComponent<RadioButton>().isChecked; }
	}
	
	public void SelectBattleTab()
	{
		_battleButton.gameObject.GetComponent<RadioButton>().isChecked = true;
	}
	
	public void Init(LeaderboardType selectedLeaderboard, RealmGlobalWidget.Mode selectedScope)
	{
		IgnoreInput = false;
		_currentLeaderboard = selectedLeaderboard;
		_scope = selectedScope;

		UpdateDescriptionText();
		// The countdown is shown only for the economy and kills boards.
		_timeLabel.gameObject.SetActive(_currentLeaderboard == LeaderboardType.ECONOMY || _currentLeaderboard == LeaderboardType.KILLS);
		UpdateCurrentTab();
	}
	
	private void UpdateDescriptionText()
	{
		// The cooldown text is formatted with colour start and end markers in slots {0} to {3}.
		if(_coolingDown && (_currentLeaderboard == LeaderboardType.ECONOMY || _currentLeaderboard == LeaderboardType.KILLS))
		{
			_descriptionLabel.text = string.Format(L10NUtils.Localize("leaderboards_screen_cooldown_description"),
				Utilities.COLOR_KOTR_Red, Utilities.COLOR_End, Utilities.COLOR_Grey, Utilities.COLOR_End
			);
		}
		else
		{
			// The key is built from the enum name; for example, MILITARY gives
			// "leaderboards_screen_description_MILITARY".
			_descriptionLabel.text = L10NUtils.Localize(string.Format("leaderboards_screen_description_{0}", _currentLeaderboard.ToString()));
		}
	}
	
	/// <summary>
	/// Sets every radio button from the stored state, so only the stored tab and scope end up
	/// checked.
	/// </summary>
	private void UpdateCurrentTab()
	{
		_battleButton.GetComponent<RadioButton>().isChecked = _currentLeaderboard == LeaderboardType.BATTLE_RATING;
		_militaryButton.GetComponent<RadioButton>().isChecked = _currentLeaderboard == LeaderboardType.MILITARY;
		_economyButton.GetComponent<RadioButton>().isChecked = _currentLeaderboard == LeaderboardType.ECONOMY;
		_killsButton.GetComponent<RadioButton>().isChecked = _currentLeaderboard == LeaderboardType.KILLS;
		
		_realmButton.GetComponent<RadioButton>().isChecked = _scope == RealmGlobalWidget.Mode.REALM;
		_globalButton.GetComponent<RadioButton>().isChecked = _scope == RealmGlobalWidget.Mode.GLOBAL;
	}
	
	#region Tabs and Buttons
	
	private void OnBattleClick(GameObject go)
	{
		if (IgnoreInput)
		{
			// Restores the radio buttons so the ignored click leaves no visible change.
			UpdateCurrentTab();
		}
		else
		{
			_currentLeaderboard = LeaderboardType.BATTLE_RATING;
			UpdateDescriptionText();
		}
	}

	private void OnMilitaryClick(GameObject go)
	{
		if (IgnoreInput)
		{
			UpdateCurrentTab();
		}
		else
		{
			_currentLeaderboard = LeaderboardType.MILITARY;
			UpdateDescriptionText();
		}
	}
	
	private void OnEconomyClick(GameObject go)
	{
		if (IgnoreInput)
		{
			UpdateCurrentTab();
		}
		else
		{
			_currentLeaderboard = LeaderboardType.ECONOMY;
			UpdateDescriptionText();
		}
	}
	
	private void OnKillsClick(GameObject go)
	{
		if (IgnoreInput)
		{
			UpdateCurrentTab();
		}
		else
		{
			_currentLeaderboard = LeaderboardType.KILLS;
			UpdateDescriptionText();
		}
	}

	public void SetTimeRemaining(long millis, bool coolingDown)
	{
		_coolingDown = coolingDown;
		_timeRemaining = millis;
		// A new countdown re-arms the zero-time notification.
		_noTimeNotified = false;
		_timeLabel.text = L10NUtils.LocalizeTime(millis);
		
		_timeLabel.color = _coolingDown ? Color.gray : Utilities.KOTR_Blue_Color;

		UpdateDescriptionText();
	}

	public UIEventListener GetRealmEventListener()
	{
		return _realmButton;
	}
	
	public UIEventListener GetGlobalEventListener()
	{
		return _globalButton;
	}
	
	public UIEventListener GetBattleEventListener()
	{
		return _battleButton;
	}
	
	public UIEventListener GetMilitaryEventListener()
	{
		return _militaryButton;
	}
	
	public UIEventListener GetEconomyEventListener()
	{
		return _economyButton;
	}
	
	public UIEventListener GetKillsEventListener()
	{
		return _killsButton;
	}
	#endregion Tabs and Buttons
}
