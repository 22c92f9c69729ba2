/*
 * Base for UI that owns a radial menu. Start instantiates the menu prefab under this object, hands
 * it to the subclass through MenuLoaded, and then listens to its states and presses.
 * ShowHideRadialMenu toggles the menu, dismissing other radial menus in the scene and disabling
 * panning while this one is open. Menu state changes are forwarded to the registered displayed and
 * dismissed listeners.
 */
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;

public abstract class RadialMediatedUI : MediatedUi
{
    public delegate void OnRadialMenuDisplayed();
    public delegate void OnRadialMenuDismissed();
    public delegate void OnRadialMenuClicked(string menuID);

    private OnRadialMenuDisplayed _menuDisplayedCallback;
    private OnRadialMenuDismissed _menuDismissedCallback;

    public OnRadialMenuClicked radialMenuClickedCallback;

    /// <summary>
    /// Suppresses the dismissed listeners for the next dismissal only; OnStateChange clears it
    /// afterwards.
    /// </summary>
    private bool _silentDismiss;

    public abstract IRadialMenu GetMenu();

    protected abstract string GetMenuId();

    protected abstract void MenuLoaded(GameObject menuObject);

    protected abstract void DisablePan(bool disable);

    public void SetSilentDismissal(bool silent)
    {
        _silentDismiss = silent;
    }

    protected virtual void Start()
    {
        // GetMenu must return the menu once MenuLoaded has run, since it is used right after.
        GameObject radialMenu = Utilities.InstantiatePrefab(GetMenuId());
        radialMenu.transform.parent = transform;
        radialMenu.transform.localPosition = Vector3.zero;
        radialMenu.transform.localScale = Vector3.one;
        MenuLoaded(radialMenu);
        GetMenu().AddStateListener(OnStateChange, true);
        GetMenu().SetMenuPressedHandler(HandleMenuPressed);
    }

    public void ShowHideRadialMenu(bool show)
    {
        if (show)
        {
            IRadialMenu menu = GetMenu();

            // Every other RadialMenu in the scene is dismissed, so only this one can stay open.
            RadialMenu[] menus = FindObjectsOfType(typeof(RadialMenu)) as RadialMenu[];

            foreach (RadialMenu otherMenu in menus)
            {
                if (!otherMenu.Equals(menu))
                {
                    otherMenu.Dismiss();
                }
            }

            // Showing acts as a toggle: a visible menu is dismissed and panning is enabled again.
            if (menu.IsVisible())
            {
                menu.Dismiss();
                DisablePan(false);
            }
            else
            {
                menu.Appear();
                DisablePan(true);
            }
        }
        else
        {
            if (GetMenu() != null)
            {
                GetMenu().Dismiss();
            }

            DisablePan(false);
        }
    }

    public void AddMenuDisplayedListener(OnRadialMenuDisplayed listener)
    {
        // Removing first keeps a listener from being added twice.
        _menuDisplayedCallback -= listener;
        _menuDisplayedCallback += listener;
    }

    public void AddMenuDismissedListener(OnRadialMenuDismissed listener)
    {
        _menuDismissedCallback -= listener;
        _menuDismissedCallback += listener;
    }

    protected void OnStateChange(RadialState state)
    {
        switch (state)
        {
            // Both appeared states count as displayed.
            case RadialState.kAppearedNoSegmentSelected:
            case RadialState.kAppearedSegmentSelected:
                if (_menuDisplayedCallback != null)
                {
                    _menuDisplayedCallback();
                }
                break;
            case RadialState.kDismissed:
                if (_menuDismissedCallback != null && !_silentDismiss)
                {
                    _menuDismissedCallback();
                }

                // Cleared on every dismissal, whether it was silenced or not.
                _silentDismiss = false;
                break;
        }
    }

    protected void HandleMenuPressed()
    {
        if (radialMenuClickedCallback != null)
        {
            radialMenuClickedCallback(GetMenu().MenuId);
        }
    }
}
