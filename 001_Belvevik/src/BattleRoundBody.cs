/*
 * Body text of one battle round. Collapsed, it reports a fixed height of 10 to its header;
 * expanded, it reports the printed text height plus padding, which the header uses to size itself.
 */
#pragma warning disable

using UnityEngine;

public class BattleRoundBody : MonoBehaviour 
{
  [SerializeField]
  private UILabel _text;

  [SerializeField]
  private UISprite _background;
  
  private int _widgetHeight;

  private int _additionalHeight = 25;
  private int _additionalBGPadding = 15;

  private bool _collapsed = true;

  public bool Collapsed() { return _collapsed; }


  /// <summary>
  /// The height is measured from the printed text, so GetHeight is only right after text is set.
  /// For example, a printed height of 60 gives a background of 75 and an expanded height of 85.
  /// </summary>
  public void SetText(string text)
  {
    _text.text = text;
    _widgetHeight = (int)_text.printedSize.y;
    _background.height = _widgetHeight + _additionalBGPadding;
  }

  public int GetHeight()
  {
    return _collapsed ? 10 : _widgetHeight + _additionalHeight;
  }

  public void Collapse(bool collapse)
  {
    _collapsed = collapse;
    _text.gameObject.SetActive(!collapse);
    _background.gameObject.SetActive(!collapse);
  }
}
