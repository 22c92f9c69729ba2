/*
 * Wraps a button whose sprite names follow its type: beige sprites for VIEW_ON_MAP and blue
 * sprites for VIEW_MEMBERS. Setting Button swaps the normal, hover and pressed sprites together.
 * Label sets the text, and GetEventListener exposes the listener that callers use for clicks.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

public class LeaderboardButtonWidget : MonoBehaviour {

public enum ButtonType {
VIEW_ON_MAP,
VIEW_MEMBERS
}

[SerializeField]
private UIImageButton _button;
[SerializeField]
private UIEventListener _buttonListener;
[SerializeField]
private UILabel _label;

private ButtonType _type;
private static readonly string VIEW_ON_MAP_NORMAL = "button_30px_beige_normal";
private static readonly string VIEW_ON_MAP_HOVER = "button_30px_beige_hover";
private static readonly string VIEW_ON_MAP_PRESSED = "button_30px_beige_pressed";
private static readonly string VIEW_MEMBERS_NORMAL = "button_30px_blue_normal";
private static readonly string VIEW_MEMBERS_HOVER = "button_30px_blue_hover";
private static readonly string VIEW_MEMBERS_PRESSED = "button_30px_blue_pressed";

/// <summary>
/// The serialized _button must be assigned before this setter runs. The getter returns only the
/// stored type.
/// </summary>
public ButtonType Button {
get { return _type; }
set {
_type = value;
if (_type == ButtonType.VIEW_MEMBERS) {
_button.normalSprite = VIEW_MEMBERS_NORMAL;
_button.hoverSprite = VIEW_MEMBERS_HOVER;
_button.pressedSprite = VIEW_MEMBERS_PRESSED;
} else if (_type == ButtonType.VIEW_ON_MAP) {
_button.normalSprite = VIEW_ON_MAP_NORMAL;
_button.hoverSprite = VIEW_ON_MAP_HOVER;
_button.pressedSprite = VIEW_ON_MAP_PRESSED;
}
}
}

public string Label {
set {
_label.text = value;
}
}

public UIEventListener GetEventListener() {
return _buttonListener;
}
}
