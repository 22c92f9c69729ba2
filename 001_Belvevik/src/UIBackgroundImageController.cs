/*
 * Switches the background between nothing, a faded sprite and a paper texture. Each state enables
 * at most one of the two, and OFF disables both.
 */
using UnityEngine;

public class UIBackgroundImageController : MonoBehaviour {

    public enum BackgroundState {
        OFF,
        FADED,
        PAPER,
    }

    [SerializeField]
    private UISprite _bgFadeSprite;

    [SerializeField]
    private UITexture _paperTexture;

    public void SetState(BackgroundState state) {
        _bgFadeSprite.gameObject.SetActive(state == BackgroundState.FADED);
        _paperTexture.gameObject.SetActive(state == BackgroundState.PAPER);
    }
}
