/*
 * Tints the icon with the enabled color when this component is enabled, and with the disabled
 * color when it is disabled or its object is deactivated.
 */
using UnityEngine;

public class EnableDisableIcon : MonoBehaviour
{
    [SerializeField]
    private UISprite _icon;
    
    [SerializeField]
    private Color _enabledColor = Color.white;
    
    [SerializeField]
    private Color _disabledColor = Color.grey;
    
    private void OnEnable()
    {
        _icon.color = _enabledColor;
    }

    private void OnDisable()
    {
        _icon.color = _disabledColor;
    }
}
