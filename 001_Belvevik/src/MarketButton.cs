/*
 * Wraps a market button that has a caption above it and sets that caption's text, the button
 * label, and an enabled or disabled look.
 */
using Belvevik.Kotr;
using Belvevik.Kotr.Services;
using UnityEngine;

public class MarketButton : MonoBehaviour
{
    public UINetworkImageButton _button;
    public UISprite _buttonIcon;
    public UISprite _topBg;
    public UILabel _topLabel;
    public UISprite _topIcon;

    public void SetTopText(string text)
    {
        _topLabel.text = text;
    }

    public void SetButtonLabelText(string text)
    {
        _button._label.text = text;
    }

    public void SetState(bool enabled)
    {
        // Disabled state shows the top caption in red and switches the network button to
        // kDisabled; enabled restores white and kNormal.
        _topLabel.color = enabled ? Color.white : Color.red;
        _button.SetState(enabled ? UINetworkImageButton.State.kNormal : UINetworkImageButton.State.kDisabled);
    }
}
