/*
 * Header row of one round. It owns the title, the collapse radio button and the body, and resizes
 * its collider and container bounds whenever the body's collapsed state or text changes. A
 * collapse toggle updates the body first and then calls CollapseChangeCallback, so the owning list
 * re-lays out with the new height.
 */
#pragma warning disable

using UnityEngine;

public class BattleRoundHeader : MonoBehaviour 
{
  [SerializeField]
  private BoxCollider _boxCollider;

  [SerializeField]
  private UILabel _roundTitle;

  [SerializeField]
  private RadioButton _collapse;

  [SerializeField]
  private BattleRoundBody _battleRoundBody;

  [SerializeField]
  private DigitWidgetContainerBounds _bounds;

  private int _headerHeight = 40;

  public delegate void OnCollapseChangeCallback(bool state);

  public OnCollapseChangeCallback CollapseChangeCallback;

  /// <summary>
  /// The setter resizes right after changing the body, so the collider always matches the current
  /// body height.
  /// </summary>
  public bool BodyCollapsed
  {
    get
    {
      return _battleRoundBody.Collapsed();
    }
    protected set
    {
      _battleRoundBody.Collapse(value);
      CorrectWidgetHeight();
    }
  }

  void Start()
  {
    _collapse.onStateChange -= CollapseButtonChange;
    _collapse.onStateChange += CollapseButtonChange;
  }

  /// <summary>
  /// Unchecked means expanded, because CollapseButtonChange copies the checked state straight into
  /// BodyCollapsed.
  /// </summary>
  public void ForceExpand()
  {
    _collapse.isChecked = false;
  }

  private void CollapseButtonChange(bool on, RadioButton button)
  {
    BodyCollapsed = on;

    if (CollapseChangeCallback != null)
    {
      CollapseChangeCallback(on);
    }
  }

  public void SetText(string title, string body)
  {
    _roundTitle.text = title;
    _battleRoundBody.SetText(body);

    CorrectWidgetHeight();
  }

  /// <summary>
  /// Total height is the body height plus 40. The collider is 820 wide and centered at x 410 and y
  /// -height/2, so it extends down from the top edge. For example, a collapsed body gives a height
  /// of 50 and a center y of -25.
  /// </summary>
  public void CorrectWidgetHeight()
  {
    int height = _battleRoundBody.GetHeight() + _headerHeight;
    _boxCollider.center = new Vector3 (410f, -height / 2, _boxCollider.center.z);
    _boxCollider.size = new Vector2 (820f, height);
    _bounds.Extents = new Rect(0, 0, 800, height);
  }
}
