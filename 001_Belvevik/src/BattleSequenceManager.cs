/*
 * Builds the battle sequence list. AddRounds clears the container, creates one collapsible round
 * entry for each outer and keep round text, and adds them in order; the no-battle label shows only
 * when no entry was made. Each entry's collapse toggle calls RefreshContainer so the container
 * re-lays out for the new heights.
 */
#pragma warning disable

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using System.Collections.Generic;
using UnityEngine;

public class BattleSequenceManager : MonoBehaviour 
{
  [SerializeField]
  private DigitWidgetContainer _container;

  [SerializeField]
  private GameObject _noBattleLabel;
  
  /// <summary>
  /// Any toggle, whatever its new state, triggers the same immediate, unanimated reposition.
  /// </summary>
  public void RefreshContainer(bool collapseChange)
  {
    _container.AnimateReposition = false;
    _container.ForceReposition(false);
  }
  
  public void Clear()
  {
    _noBattleLabel.SetActive(true);
    _container.ClearWidgets(true);
  }

  /// <summary>
  /// The last index takes the final title even when it is also index 0, so a single round is titled
  /// final. Four rounds give first_round, mid_round_2, mid_round_3 and final_round. Keep rounds use
  /// the same keys with a _keep suffix.
  /// </summary>
  public void AddRounds(string[] outerRoundText, string[] keepRoundText)
  {
    _container.ClearWidgets(true);

    List<GameObject> allRounds = new List<GameObject>();

    int widgetCount = outerRoundText.Length;
    if(widgetCount > 0)
    {
      for(int i = 0; i < widgetCount; i++)
      {
        BattleRoundHeader widget = Utilities.InstantiatePrefab("BattleRoundEntry").
                                     GetComponent<BattleRoundHeader>();
        widget.CollapseChangeCallback += RefreshContainer;

        string title = string.Empty;
        if (i == widgetCount - 1)
        {
          title = L10NUtils.Localize("final_round");
        } else if (i == 0) {
          title = L10NUtils.Localize("first_round");
        } else {
          title = L10NUtils.Localize("mid_round_" + (i + 1));
        }

        widget.SetText(title, outerRoundText[i]);
        // After ForceExpand only the first entry of each section starts open; the others keep
        // their prefab state.
        if (i == 0) { // First section - expand it
          widget.ForceExpand();
        }
        allRounds.Add(widget.gameObject);
      }
    }

    widgetCount = keepRoundText.Length;
    if(widgetCount > 0)
    {
      // insert padding widget
      if (outerRoundText.Length > 0) {
        // The 800 by 20 spacer is added only when both outer and keep rounds exist, so it always
        // sits between the two sections.
        PaddingWidget paddingWidget = Utilities.InstantiatePrefab("PaddingWidget").
                                            GetComponent<PaddingWidget>();
        paddingWidget.PaddingWidthHeight = new Vector2(800, 20);
        allRounds.Add(paddingWidget.gameObject);
      }

      for(int i = 0; i < widgetCount; i++)
      {
        BattleRoundHeader widget = Utilities.InstantiatePrefab("BattleRoundEntry").
                                           GetComponent<BattleRoundHeader>();
        widget.CollapseChangeCallback += RefreshContainer;

        string title = string.Empty;
        if(i == widgetCount - 1)
        {
          title = L10NUtils.Localize("final_round_keep");
        } else if (i == 0) {
          title = L10NUtils.Localize("first_round_keep");
        } else {
          title = L10NUtils.Localize("mid_round_" + (i + 1) + "_keep");
        }

        widget.SetText(title, keepRoundText[i]);
        if (i == 0) { // First section - expand it
          widget.ForceExpand();
        }
        allRounds.Add(widget.gameObject);
      }
    }

    // The container receives the outer rounds, then the spacer, then the keep rounds, in that
    // order.
    _noBattleLabel.SetActive(allRounds.Count == 0);
    _container.AddWidgetsInOrder(allRounds, true);
  }
}
