/*
 * Each frame, sizes the two divider sprites so that they and the label's printed text width fill
 * _maxWidth, split evenly on either side of the label.
 */
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class DividerWidthLabelMiddle : MonoBehaviour
{
    [SerializeField] private UILabel _resizeLabel;
    [SerializeField] private UISprite _divLeft;
    [SerializeField] private UISprite _divRight;
    [SerializeField] private float _maxWidth;
    
    void Update()
    {
        if (_resizeLabel.font != null)
        {
            var w = _resizeLabel.font.CalculatePrintedSize(_resizeLabel.text, true, UIFont.SymbolStyle.None).x;
            // Example: with _maxWidth 300 and a text width of 101, each side gets ceil(99.5) =
            // 100.
            _divLeft.width = Mathf.CeilToInt((_maxWidth - w)*.5f);
            _divRight.width = Mathf.CeilToInt((_maxWidth - w)*.5f);
        }
    }
}
