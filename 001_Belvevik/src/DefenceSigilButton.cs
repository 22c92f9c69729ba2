/*
 * Row widget for the scrolling report list that wraps a sigil button for one attacker. On click it
 * closes the login defence report screen and opens that attack's battle report as an animated
 * popup. The scroll list drives it through Init, SetData and UpdateData, passing an object array
 * whose first element is a DefenceSigilButtonData. The owner calls SetParentClippingPanel so the
 * sigil clips and drags with the list.
 */
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using UnityEngine;

public class DefenceSigilButtonData
{
    public string userId;
    public KingdomInfo info;
    public string battleId;
}

public class DefenceSigilButton : MonoBehaviour, IDigitScrollWidget
{
	#region Variables

	[SerializeField]
	private PrefabInstantiator _sigilHolder;

	private SigilButton _sigilButton;
	private IUIStateManager _stateManager;
	private DefenceSigilButtonData _data;

	#endregion

	#region IDigitScrollWidget

	public int Index { get; set; }

	#endregion

	private void Awake()
	{
        _stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;

		_sigilButton = _sigilHolder.InstantiatePrefab<SigilButton>();
		_sigilButton.DefaultClickBehaviour = false;
		
		_sigilButton.EventListener.onClick -= OnSigilClick;
		_sigilButton.EventListener.onClick += OnSigilClick;
	}

	private void OnSigilClick(GameObject go)
	{
        _stateManager.HideUI(_stateManager.GetFromStack(LoginDefenseReportScreen.RES_ID));
        var controllerData = _stateManager.GetDefaultControllerData(BattleReportUI.RES_ID);
        // Falls back to centre anchoring when no default controller data is registered for the
        // battle report.
        if (controllerData == null)
        {
            controllerData = new ControllerData();
            controllerData.Anchor = SceneAnchor.CENTER;
        }
        controllerData.TypeOfUI = UITypes.POPUP;
        controllerData.Animated = true;

        var battleReportUI = _stateManager.InstantiateUI(BattleReportUI.RES_ID, controllerData, _data.battleId);
        _stateManager.ShowUI(battleReportUI);
	}

	public void SetParentClippingPanel(UIPanel panel, UIDraggablePanel dragPanel)
	{
		_sigilButton.SigilPanel.cascadeClipping = true;
        _sigilButton.SigilPanel.parentClippingPanel = panel;
        _sigilButton.DragContents.draggablePanel = dragPanel;
	}

	#region IDigitScrollWidget

	public void Init()
	{
		_sigilButton.Clear();
	}

	public void SetData(object[] data)
	{
		UpdateData(data);
	}

	public void UpdateData(object[] data)
	{
		// Element 0 must be a DefenceSigilButtonData, or the cast throws, and an empty array
		// throws an index error.
		_data = (DefenceSigilButtonData)data[0];
        _sigilButton.Init(_data.userId, _data.info);
	}

	#endregion
}
