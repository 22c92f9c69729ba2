using UnityEngine;

/// <summary>
/// This class gets placed on a button, and simply disables the BoxCollider onClick. This effectively 
/// make the button un-interactable.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UIEventListener))]
public class DisableOnClick : MonoBehaviour 
{
    void Start()
    {
        // Only the collider is turned off, so the button keeps looking enabled but ignores further
        // clicks.
        GetComponent<UIEventListener>().onClick += delegate {
            GetComponent<BoxCollider>().enabled = false;
        };
    }
}
