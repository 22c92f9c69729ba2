using Belvevik.Shared.Utility;

using Belvevik.StateManager.API;

using Belvevik.StateManager.Client.Events;

using UnityEngine;

/// <summary>
/// Shows or hides the spinner in response to the state manager's global spinner events; its
/// IUIManaged methods do nothing.
/// </summary>
public class PanelLoadingSpinnerHolder : MonoBehaviour, IUIManaged
{
    #region Unity Methods

    [SerializeField] private GameObject _spinnerObject;

    /// <summary>
    /// Awake method for the holder
    /// </summary>
    private void Awake()
    {
        // These are static events, so OnDestroy must unsubscribe or destroyed holders would stay
        // referenced and still be called.
        UIStateManagerEvents.OnSpinnerHideDelegate += HideSpinner;
        UIStateManagerEvents.OnSpinnerShownDelegate += ShowSpinner;
    }

    private void OnDestroy()
    {
        UIStateManagerEvents.OnSpinnerHideDelegate -= HideSpinner;
        UIStateManagerEvents.OnSpinnerShownDelegate -= ShowSpinner;
    }

    private void HideSpinner()
    {
        _spinnerObject.SetActive(false);
    }

    private void ShowSpinner()
    {
        _spinnerObject.SetActive(true);
    }

    #endregion

    #region IUIManaged implementation

    /// <summary>
    /// Inits the Panel Loading Spinner Holder ui with args
    /// </summary>
    /// <param name="args">Arguments.</param>
    public void InitUI(params object[] args)
    {
        // Not Used
    }

    /// <summary>
    /// Shows the Panel Loading Spinner Holder ui.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void ShowUI(OnAnimationCompleted callback)
    {
        // Not Used
    }



    /// <summary>
    /// Hides the Panel Loading Spinner Holder ui.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void HideUI(OnAnimationCompleted callback)
    {
        // Not Used
    }

    #endregion
}
