using UnityEngine;

/// <summary>
/// Represents a single line of text within the leaderboard
/// </summary>
public class SingleLineTextWidget : MonoBehaviour
{
  [SerializeField]
  private DigitWidgetContainerBounds _bounds = null;
  [SerializeField]
  private UILabel _label = null;

  public int MaxWidthFromBounds
  {
    get
    {
      // Rounds the bounds width to whole pixels, for example 80.6 to 81.
      return Mathf.RoundToInt(this._bounds.Extents.width);
    }
  }

  /// <summary>
  /// Adjusts the info based off the settings (mainly needed for scroll tables)
  /// </summary>
  /// <param name="bounds">The bounds of the widget</param>
  public void Init(Rect bounds, int indentLabelX, int indentLabelY)
  {
    this._bounds.Extents = bounds;
    // Only x and y change; z is kept so draw depth stays the same.
    float z = this._label.gameObject.transform.localPosition.z;
    this._label.gameObject.transform.localPosition = new Vector3(indentLabelX, indentLabelY, z);
  }

  public void SetLabelText(string text, UIWidget.Pivot pivot, int maxWidth, Color color)
  {
    this._label.width = maxWidth;
    this._label.text = text;
    this._label.pivot = pivot;
    this._label.color = color;
  }
}
