using UnityEngine;
using Belvevik.Kotr.Context;

/// <summary>
/// Premium button paid in silver: a silver balance below the price does nothing, anything else
/// shows the spinner and raises OnClick.
/// </summary>
public class SilverSpeedupButton : PremiumButton
{
    protected override void UpdateSprite()
    {
        _button.normalSprite = "button_silver_speedup_normal";
        _button.hoverSprite = "button_silver_speedup_hover";
        _button.pressedSprite = "button_silver_speedup_pressed";
        _button.target.spriteName = _button.normalSprite;
    }

    protected override void OnButtonClick(GameObject go)
    {
        if (OnClick != null && !_isLocked && KotrContext.Instance.Model.Resources.Silver >= PremiumValue)
        {
            DoClick();
        }
    }
}
