/*
 * Warning about an active shield, with a countdown of the shield time. InitUI takes the shield
 * time, an attack callback and an overwhelmed flag; when overwhelmed only the close holder and a
 * different warning are shown, otherwise the attack and cancel buttons. Every button closes the
 * window, and the attack button also runs the caller's callback. ShowUI and HideUI play no
 * animation.
 */
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class ShieldAttackPopup : MonoBehaviour, IUIManaged
{
    public UIEventListener CancelButton;
    public UIEventListener AttackButton;
    [SerializeField] private UILabel _timeLeft;
    [SerializeField] private UILabel _warnGriefText;
    [SerializeField] private GameObject _attackCancelHolder;
    [SerializeField] private GameObject _closeHolder;
    [SerializeField] private UIEventListener _closeButton;
            
    private long _shieldTimeLeft;

    private IUIStateManager _stateManager;
        
    void Start() 
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
        // Start adds only the close handlers; the caller's attack callback is added in InitUI.
        CancelButton.onClick += this.CloseWindow;
        AttackButton.onClick += this.CloseWindow;
        _closeButton.onClick += this.CloseWindow;
    }

    public void CloseWindow(GameObject go)
    {
		_stateManager.HideUI(this.gameObject);
    }

    /// <summary>
    /// Takes milliseconds, stores them for the countdown and shows them at once.
    /// </summary>
    public void SetDate (long timeLeft)
    {
        _shieldTimeLeft = timeLeft;
        _timeLeft.text = L10NUtils.LocalizeTimePretty(_shieldTimeLeft);
    }

    void Update()
    {
        int milliseconds = (int) (Time.deltaTime * 1000);

        _shieldTimeLeft -= milliseconds;
        _timeLeft.text = L10NUtils.LocalizeTimePretty(_shieldTimeLeft);
    }

    #region IUIManaged Implementation
    
    public void InitUI(params object[] args)
    {
		// Expected args: 0 shield time as boxed long, 1 UIEventListener.VoidDelegate, 2 bool
		// overwhelmed.
		if (args.Length < 3)
		{
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("ShieldAttackPopup::InitUI() not enought args ({0})", args.Length));
			return;
		}
		
        var shieldTime = (long)args[0];
        var overwhelmed = (bool) args[2];

        _warnGriefText.text = L10NUtils.Localize(overwhelmed ? "shield_active_settlement_overwhelmed" : "shield_active_warning");
        _attackCancelHolder.SetActive(!overwhelmed);
        _closeHolder.SetActive(overwhelmed);

        var callback = (UIEventListener.VoidDelegate) args[1];
        SetDate(shieldTime);
        
        // Removing before adding keeps the same callback from being subscribed twice when InitUI
        // runs again with it.
        AttackButton.onClick -= callback;
        AttackButton.onClick += callback;
    
    }
    
    public void ShowUI(OnAnimationCompleted callback)
    { }
    
    public void HideUI(OnAnimationCompleted callback)
    { }
    
    #endregion
        
}
