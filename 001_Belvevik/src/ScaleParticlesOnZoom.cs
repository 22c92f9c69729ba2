/*
 * Passes camera zoom on to particle scaling. While enabled, it subscribes to the PanZoom on the
 * object tagged "BackgroundTouch" and copies each normalized zoom value into the sibling
 * ParticleSystemsScaler's scalingFactor, which that scaler applies in its LateUpdate. References
 * are looked up in Awake, and again in Start if the scaler is still missing.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystemsScaler))]
public class ScaleParticlesOnZoom : MonoBehaviour
{
    private ParticleSystemsScaler scalingComponent;
    private PanZoom panZoomComponent;

    // Use this for initialization
    void Start()
    {
        GetScalerComponentReference();
    }

    void Awake()
    {
        GetScalerComponentReference();
    }
    private void GetScalerComponentReference()
    {
        // remember scale component reference
        if (null == scalingComponent)
        {
            scalingComponent = gameObject.GetComponent<ParticleSystemsScaler>();

            if (!scalingComponent)
            {
                Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, "Error from ParticlesGlobalScaleListener: ParticleSystemsScaler component not found on: " + gameObject.name.ToString());
            }
            else
            {
                panZoomComponent = GameObject.FindGameObjectWithTag("BackgroundTouch").GetComponent<PanZoom>();
            }
        }
    }

    private void OnEnable()
    {
        // Awake runs before OnEnable, so the PanZoom reference is already in place at the first
        // subscription.
        AddDelegates();
    }

    private void OnDisable()
    {
        RemoveDelegates();
    }

    private void AddDelegates()
    {
        if (panZoomComponent)
        {
            panZoomComponent.OnZoomNormalizedChanged += UpdateScale;
        }
    }

    private void RemoveDelegates()
    {
        if (panZoomComponent)
        {
            panZoomComponent.OnZoomNormalizedChanged -= UpdateScale;
        }
    }

    private void UpdateScale(float scaleAsPercentage)
    {
        // The value is copied unchanged, and a zero is raised to 0.001 by the scaler itself when
        // it applies the factor.
        scalingComponent.scalingFactor = scaleAsPercentage;
    }
}
