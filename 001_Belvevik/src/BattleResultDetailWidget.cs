/*
 * Shows up to three result detail lines in fixed labels. Labels beyond the number of details are
 * hidden starting from the end, the used labels get their text and are shown, and the grid then
 * re-lays them out.
 */
#pragma warning disable

using System.Collections.Generic;
using UnityEngine;

public class BattleResultDetailWidget : MonoBehaviour 
{
  private static readonly int LABEL_COUNT = 3;

  [SerializeField]
  private UIGrid _grid;

  [SerializeField]
  private UILabel[] _labelArr;

  [SerializeField]
  private Vector3[] _positions;

  /// <summary>
  /// details must hold at most LABEL_COUNT entries, and _labelArr and _positions must have at least
  /// that many. For example, one detail hides labels 2 and 1 and fills label 0.
  /// </summary>
  public void SetDetails(List<string> details)
  {
    int zeroWidgetCount = Mathf.Max(0, LABEL_COUNT - details.Count);

    if (zeroWidgetCount > 0)
    {
      int i = 0;
      int startingIndex = LABEL_COUNT - 1;

      for (; i < zeroWidgetCount; i++)
      {
        _labelArr[startingIndex].gameObject.SetActive(false);
        startingIndex--;
      }
    }

    for (int i = 0; i < details.Count; i++)
    {
      // Each pass moves this widget, so it ends at _positions[details.Count - 1]; with no details
      // its position is left unchanged.
      transform.localPosition = _positions[i];
      _labelArr[i].text = details[i];
      _labelArr[i].gameObject.SetActive(true);
    }

    _grid.Reposition(true);
  }
}
