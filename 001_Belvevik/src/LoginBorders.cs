/*
 * Each frame, sizes the left and right border textures to cover the screen width outside a 1.76
 * width-to-height area. The borders are hidden when the screen is not wider than that area.
 */
using Belvevik.Shared.Utility;
using UnityEngine;

public class LoginBorders : MonoBehaviour
{
    [SerializeField] private UITexture _leftBorder;
    [SerializeField] private UITexture _rightBorder;
    
    private UIRoot _root;
    /// <summary>
    /// Width-to-height ratio of the scene area. For example, a 1080 px tall screen gives a scene
    /// area 1900.8 px wide.
    /// </summary>
    private float sceneAspectRatio = 1.76f;

    private void Start()
    {
        _root = Object.FindObjectOfType<UIRoot>();
    }

    void Update()
    {
        float horizontalDimensionWithCorrectAspectRatio = sceneAspectRatio*Screen.height;
        // Half the leftover width goes to each side, scaled by the input scale. Example: a
        // 2400x1080 screen at scale 1 gives 0.5 * (2400 - 1900.8) = 249.6, rounded up to 250.
        float correctBarWidthPx = Utilities.GetInputScale() * 0.5f * (Screen.width - horizontalDimensionWithCorrectAspectRatio);

        _leftBorder.height = Screen.height;
        _rightBorder.height = Screen.height;

        if (Screen.height > _root.minimumHeight)
        {
            _leftBorder.width = Mathf.CeilToInt(correctBarWidthPx);
            _rightBorder.width = Mathf.CeilToInt(correctBarWidthPx);
        }
        else
        {
            // Below the root's minimum height, widths are multiplied by
            // minimumHeight/Screen.height and the height becomes minimumHeight.
            _leftBorder.width = Mathf.CeilToInt(correctBarWidthPx * _root.minimumHeight/Screen.height);
            _rightBorder.width = Mathf.CeilToInt(correctBarWidthPx * _root.minimumHeight/Screen.height);

            _leftBorder.height = Mathf.CeilToInt(Screen.height*_root.minimumHeight/Screen.height);
            _rightBorder.height = Mathf.CeilToInt(Screen.height*_root.minimumHeight/Screen.height);
        }
        
        // Borders show only when the screen is wider than the scene area.
        _leftBorder.enabled = horizontalDimensionWithCorrectAspectRatio < Screen.width;
        _rightBorder.enabled = horizontalDimensionWithCorrectAspectRatio < Screen.width;   
    }
}
