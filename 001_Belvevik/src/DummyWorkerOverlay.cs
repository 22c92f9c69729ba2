using System;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using UnityEngine;

/// <summary>
/// A script implementing IUIManaged that simulates the UI Manager's calls to 
/// GameObjects.
/// </summary>
public class DummyWorkerOverlay : MonoBehaviour, IUIManaged
{
    private WorkerSettlementManager _workerOverlay;
    // cached references.
    private IUIStateManager _stateManager;

    private void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        // Requires an object named WorkerSettlementOverlay with a WorkerSettlementManager in the
        // scene at Awake.
        _workerOverlay = GameObject.Find("WorkerSettlementOverlay").GetComponent<WorkerSettlementManager>();
        // Closing goes through the state manager so its record of visible UI stays in sync, rather
        // than toggling the overlay directly.
        UIEventListener.Get(_workerOverlay._closeButton.gameObject).onClick += OnCloseClick;
    }
    protected void OnCloseClick(GameObject go)
    {
        _stateManager.HideUI(gameObject);
    }

    /// <summary>
    /// From IUIManaged
    /// Initializes the UI
    /// </summary>
    /// <param name="args">Optional arguments needed to init UI</param>
    public void InitUI(params System.Object[] args)
    {
        
    }

    /// <summary>
    /// From IUIManaged
    /// Shows the UI in a way defined by the UI's type, 
    /// also defines when to show overlay or notification UI display
    /// </summary>
    /// <param name="callback">Optional callback when done</param>
    public void ShowUI(OnAnimationCompleted callback)
    {
        // Show and hide both toggle, so they only work if calls alternate; a repeated show hides
        // the overlay.
        _workerOverlay.ToggleWhenNotAnimatingCamera();
    }

    /// <summary>
    /// From IUIManaged
    /// Hides the UI in a way defined by the UI's type, 
    /// also defines when to hide overlay or notificatino UI display
    /// </summary>
    /// <param name="callback">Optional callback when done</param>
    public void HideUI(OnAnimationCompleted callback)
    {
        _workerOverlay.ToggleWhenNotAnimatingCamera();
    }
}
