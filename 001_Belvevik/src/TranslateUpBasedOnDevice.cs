using UnityEngine;

/// <summary>
/// Will translate the GameObject to which it's attached UP a little on high-density iPhone screens.
/// </summary>
public class TranslateUpBasedOnDevice : MonoBehaviour
{
    private void Awake()
    {
        // All three checks must pass: iPhone player, dpi above 60 and a model name containing
        // "iphone".
        if (Application.platform == RuntimePlatform.IPhonePlayer && Screen.dpi > 60.0f
                                                                 &&
                                                                 SystemInfo.deviceModel.ToLower().Contains("iphone"))
        {
            // Moves up half a unit in local space, once only, on Awake.
            gameObject.transform.Translate(new Vector3(0f, 0.5f, 0f), Space.Self);
        }
    }
}
