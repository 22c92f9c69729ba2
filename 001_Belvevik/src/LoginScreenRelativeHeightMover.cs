/*
 * Shifts a target transform vertically by a share of the screen height that grows with the screen,
 * recomputing on each screen-size change event. The original local position is saved in Awake, and
 * every move offsets from it, so moves don't accumulate. The handler is removed in OnDestroy.
 */
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using UnityEngine;

public class LoginScreenRelativeHeightMover : MonoBehaviour
{
	[SerializeField]
    private Transform _targetTransform;

	[SerializeField]
    private float _percentage;

    private Vector3 _originalPosition;

    private void Awake()
    {
        _originalPosition = _targetTransform.localPosition;

        // Removing before adding keeps a single subscription to the static event.
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= OnScreenSizeChange;
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += OnScreenSizeChange;

        MoveTarget(UnityEngine.Screen.height);
    }

    private void OnDestroy()
    {
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= OnScreenSizeChange;
    }

    private void OnScreenSizeChange(ScreenInfo oldInfo, ScreenInfo newInfo)
    {
        MoveTarget(newInfo.screenHeight);
    }

    private void MoveTarget(int screenHeight)
    {
        // Screens taller than 1000 px use the original position unchanged.
        if(screenHeight > 1000)
        {
            _targetTransform.localPosition = _originalPosition;
            return;
        }

        screenHeight = Mathf.Clamp(screenHeight, 540, 1000);
        // Maps heights 540..1000 to 0..about 0.85. Heights below 540 are clamped to 540 and give
        // no move. Example: a height of 770 gives (770 - 540) / 540 ≈ 0.426.
        float percent = (screenHeight - 540.0f) / (540.0f);

        float maxP = Mathf.Clamp(Mathf.Lerp(0.0f, _percentage, percent), -100.0f, 100.0f);
        // Example: with _percentage 10 at a height of 770, maxP ≈ 4.26 and the move is 770 * 4.26
        // / 100 ≈ 32.8, before rounding by RoundFloatNormal.
        float moveVal = Utilities.RoundFloatNormal(((float)screenHeight) * maxP / 100.0f);

        _targetTransform.localPosition = new Vector3(_originalPosition.x, _originalPosition.y + moveVal, _originalPosition.z);
    }
}
