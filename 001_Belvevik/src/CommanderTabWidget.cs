/*
 * Adds commander-specific looks to the DigitTabWidget on the same GameObject. When the tab gets
 * data whose first argument is a CommanderTabWidgetData, one of three sprites is shown: empty,
 * injured or normal. That sprite also becomes the radio button's off sprite. The injured and empty
 * sprites are resized to the tab's dimensions whenever the tab changes size.
 */
using Belvevik.Shared.Utility;
using System;
using UnityEngine;

[RequireComponent(typeof(DigitTabWidget))]
public class CommanderTabWidget : MonoBehaviour
{
    public static readonly String RES_ID = "CommanderTabWidget";

    [SerializeField]
    private UISprite _offSprite;

    [SerializeField]
    private UISprite _injuredSprite;

    [SerializeField]
    private UISprite _emptySprite;

    private DigitTabWidget _tabWidget;

    void Awake()
    {
        // RequireComponent makes sure the tab exists. Handlers are removed before they are added,
        // so each is attached only once.
        _tabWidget = GetComponent<DigitTabWidget>();
        _tabWidget.onUpdateData -= OnTabDataChange;
        _tabWidget.onUpdateData += OnTabDataChange;
        _tabWidget.onChangeSize -= OnTabSizeChange;
        _tabWidget.onChangeSize += OnTabSizeChange;

        InitState();
    }

    private void OnTabDataChange(GameObject go)
    {
        // Data with null or empty args is ignored. A first argument of another type makes the cast
        // throw.
        if (_tabWidget.Data.args != null)
        {
            if (_tabWidget.Data.args.Length > 0)
            {
                CommanderTabWidgetData data = (CommanderTabWidgetData)_tabWidget.Data.args[0];
                UpdateState(data);
            }
        }
    }

    private void OnTabSizeChange(GameObject go)
    {
        Vector2 newDimensions = _tabWidget.Dimensions;
        // Only the injured and empty sprites follow the tab's size; the off sprite keeps its own
        // layout size.
        _injuredSprite.width = (int)Utilities.Round(newDimensions.x);
        _injuredSprite.height = (int)Utilities.Round(newDimensions.y);
        _emptySprite.width = (int)Utilities.Round(newDimensions.x);
        _emptySprite.height = (int)Utilities.Round(newDimensions.y);
    }

    public void UpdateState(CommanderTabWidgetData data)
    {
        // A missing commander shows the empty slot, and injury takes precedence over the normal
        // look.
        if (data.commanderData == null)
        {
            _injuredSprite.gameObject.SetActive(false);
            _emptySprite.gameObject.SetActive(true);
            _offSprite.gameObject.SetActive(false);

            _tabWidget.RadioButton.offSprite = _emptySprite;
        }
        else if (data.commanderData.Commander.IsInjured)
        {
            _injuredSprite.gameObject.SetActive(true);
            _emptySprite.gameObject.SetActive(false);
            _offSprite.gameObject.SetActive(false);

            _tabWidget.RadioButton.offSprite = _injuredSprite;
        }
        else
        {
            InitState();
        }
    }

    private void InitState()
    {
        // The normal look, which is also the starting look set in Awake.
        _injuredSprite.gameObject.SetActive(false);
        _emptySprite.gameObject.SetActive(false);
        _offSprite.gameObject.SetActive(true);

        _tabWidget.RadioButton.offSprite = _offSprite;
    }
}
