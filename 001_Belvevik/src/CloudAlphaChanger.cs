/*
 * Fades a scene particle-system alpha scaler as the camera zooms. While enabled, it listens to the
 * PanZoom's normalized zoom event, sets the scaler to the inverse zoom, and applies the current
 * zoom at once.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystemsAlphaScaler))]
public class CloudAlphaChanger : MonoBehaviour {

    public PanZoom _panZoomComponent;
    ParticleSystemsAlphaScaler _alphaChangeComponent;


    void UpdateAlpha(float scaleAsPercentage)
    {
        // A zoom of 0.25 gives a scaling factor of 0.75, and a zoom of 1 gives 0.
        _alphaChangeComponent.scalingFactor = (1.0f - scaleAsPercentage);
    }

    void OnEnable()
    {
        AddDelegates();
    }

    void OnDisable()
    {
        RemoveDelegates();
    }

    void AddDelegates()
    {
        if (_panZoomComponent)
        {
            // The scaler is only looked up when a PanZoom is assigned.
            _alphaChangeComponent = (ParticleSystemsAlphaScaler)FindObjectOfType(typeof(ParticleSystemsAlphaScaler));
            _panZoomComponent.OnZoomNormalizedChanged += UpdateAlpha;
            UpdateAlpha(_panZoomComponent.GetZoomAsPercentOfMinMax());
        }
    }

    void RemoveDelegates()
    {
        if (_panZoomComponent)
        {
            _panZoomComponent.OnZoomNormalizedChanged -= UpdateAlpha;
        }
    }
}
