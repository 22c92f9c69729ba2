/*
 * Handles the move-kingdom confirmation bar. A premium confirm button is created in Awake, cancel
 * returns the map to normal mode, and confirm passes the move to the world map manager and plays a
 * click sound. Showing the screen hides the HUD, and hiding it shows the HUD again.
 */
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using UnityEngine;

public class MoveKingdomScreen : MonoBehaviour, IUIManaged
{

	[SerializeField]
	private UIEventListener _moveKingdomCancel = null;

    [SerializeField]
    private string _moveClickSoundName;

    public bool ConfirmActive 
	{
		get
		{
			// Reflects whether the premium button object is active. Setting the value also resets
			// the button and its cost.
			return _moveKingdomGold.gameObject.activeSelf;
		}
		set
		{
			_moveKingdomGold.gameObject.SetActive(value);
			SetMoveKingdomCost();
		} 
	}

	private PremiumButton _moveKingdomGold;

    private AudioClip _moveClickSound;

    private IUIStateManager _stateManager;
	private WorldMapManager _mapManager;
    private AudioManager _audioManager;

	private void Awake()
	{
		ClientSingleton clientSingleton = ClientSingleton.Instance;

		// The widget is created as a child of this object and placed at a fixed local offset.
		GameObject premiumButtonObj = Belvevik.Shared.Utility.Utilities.InstantiatePrefab("PremiumbuttonWidget", gameObject, true);
		_moveKingdomGold = premiumButtonObj.GetComponent<PremiumButton>();
		_moveKingdomGold.transform.localPosition = new Vector3(112f, 0f, -5f);
		_moveKingdomGold.PremiumButtonType = PremiumButton.ButtonType.Premium;

        _moveClickSound = clientSingleton.AssetBundleManager.LoadAsset(_moveClickSoundName, typeof(AudioClip)) as AudioClip;

        _stateManager = clientSingleton.UIStateManager;
		_mapManager = _stateManager.SceneComponents["WorldMapManager"] as WorldMapManager;
        _audioManager = clientSingleton.AudioManager;

		// Handlers are removed before they are added, so running this again does not attach them
		// twice.
		_moveKingdomCancel.onClick -= OnCancel;
		_moveKingdomGold.OnClick -= OnConfirm;

		_moveKingdomCancel.onClick += OnCancel;
		_moveKingdomGold.OnClick += OnConfirm;

		int cost = 2;
		_moveKingdomGold.PremiumValue = cost;
	}

	private void SetMoveKingdomCost()
	{
        _moveKingdomGold.ResetButton();
		int cost = 2;
		_moveKingdomGold.PremiumValue = cost;
	}

	public void ResetUI()
	{
		SetMoveKingdomCost();
	}

	public void InitUI(object[] args)
	{
		ResetUI();
		ConfirmActive = false;
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
		_stateManager.SetHudActive(false);
		int cost = 2;
		_moveKingdomGold.PremiumValue = cost;
	}

	public void HideUI(OnAnimationCompleted callback)
	{
        _moveKingdomGold.ResetButton();
        _stateManager.SetHudActive(true);
	}

	private void OnCancel(GameObject button)
	{
		if (_mapManager.Mode != WorldMapManager.MapMode.Normal)
		{
			// Only a non-Normal map mode is switched back to Normal.
			_mapManager.Mode = WorldMapManager.MapMode.Normal;
		}
	}
    
	private void OnConfirm(GameObject button)
	{
		// The map manager carries out the move, and then the click sound plays.
		_mapManager.OnConfirmMoveKingdom();
        PlaySound();
    }

    public void PlaySound()
    {
        _audioManager.PlaySoundClip(_moveClickSound);
    }
}
