/*
 * A button that opens the market trade screen through the UI state manager, with a description
 * whose locale key can be set at runtime.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Shared.Mil2;
using UnityEngine;
using Belvevik.StateManager.API;

public class BuyResourcesButton : MonoBehaviour
{
	[SerializeField] private UILocalize _localeDescription;
	[SerializeField] private UILabel _descriptionLabel;
	[SerializeField] private UIEventListener _buttonEventListener;

	private IUIStateManager _stateManager;

    /// <summary>
    /// Write-only: setting the key re-localizes the description immediately.
    /// </summary>
    public string DescriptionLocaleKey
    {       
        set
        {
            _localeDescription.key = value;
            _localeDescription.Localize();
        }
    }

	private void Awake()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;

		// Removing before adding keeps a single OnClick subscription even if this handler was
		// already attached.
		_buttonEventListener.onClick -= OnClick;
		_buttonEventListener.onClick += OnClick;
	}

	private void OnClick(GameObject go)
	{
		GameObject buyresources = _stateManager.InstantiateUI("MarketTradeScreen", 1);
		_stateManager.ShowUI(buyresources);
	}
}
