/*
 * Ramps two groups of particle lines and a light sprite up or down every frame, toward targets set
 * by DistrictEnabled and KeepEnabled. The district group and the pad light grow while the district
 * is enabled and shrink otherwise. The keep group grows only when the keep is enabled, the
 * district is enabled, and every non-null district line has reached its maxParticlesNeeded. As a
 * result, keep particles start only after the district ones have filled. Counts change per frame
 * by particleSpawnSpeed or particleSpawnFadeOutSpeed, clamped to 0..maxParticlesNeeded.
 */
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// Control the Textures we need for a District display
/// </summary>
public class DistrictPad : MonoBehaviour
{
    [SerializeField] private UISprite _armyPad;
    [SerializeField] private UISprite _pad;
    [SerializeField] private UISprite _padLight;

    [SerializeField] private System.Collections.Generic.List<ParticleFollowLine> _particleAnimator;
    [SerializeField] private System.Collections.Generic.List<ParticleFollowLine> _keepParticleAnimator;

    private float fadespeed = 4f;
    private float _targetAlpha = 0f;
    private float _targetKeepAlpha = 0f;

    /// <summary>
    /// Particles added to each line per frame while ramping up. For example, a line with a maximum
    /// of 40 fills in 10 frames at speed 4.
    /// </summary>
    public int particleSpawnSpeed = 4;
    public int particleSpawnFadeOutSpeed = 4;
    /// <summary>
    /// Recomputed every Update; it is true only in a frame where all district lines are full.
    /// </summary>
    private bool _districtMaxedOut = false;

    public bool DistrictEnabled
    {
        get { return _targetAlpha == 1; }
        set { _targetAlpha = (value) ? 1f : 0f; }
    }

    public bool KeepEnabled
    {
        set { _targetKeepAlpha = (value) ? 1f : 0f; }
    }

    void Update()
    {
        if (_targetAlpha == 1f)
        {
            // Starts true and is ANDed with each line's full state. With an empty list or only
            // null entries it stays true.
            _districtMaxedOut = true;
            foreach (ParticleFollowLine particle in _particleAnimator)
            {
                if (particle != null)
                {
                    particle.numParticles = Mathf.Clamp(particle.numParticles + particleSpawnSpeed, 0, particle.maxParticlesNeeded);
                    _districtMaxedOut &= (particle.numParticles == particle.maxParticlesNeeded);
                }
            }
            
            _padLight.alpha = Mathf.Min(_padLight.alpha + Time.deltaTime * fadespeed, 1.0f);
        }
        else
        {
            // Cleared while the district is disabled, so the keep group starts draining in the
            // same frame.
            _districtMaxedOut = false;
            foreach (ParticleFollowLine particle in _particleAnimator)
            {
                if (particle != null)
                {
                    particle.numParticles = Mathf.Clamp(particle.numParticles - particleSpawnFadeOutSpeed, 0, particle.maxParticlesNeeded);
                }
            }
            
            _padLight.alpha = Mathf.Max(_padLight.alpha - Time.deltaTime * fadespeed, 0.0f);
        }

        // All three conditions are required, so turning the district off drains the keep particles
        // even while KeepEnabled is still set.
        if (_targetKeepAlpha == 1f && _targetAlpha == 1f && _districtMaxedOut)
        {
            foreach (ParticleFollowLine particle in _keepParticleAnimator)
            {
                if (particle != null)
                {
                    particle.numParticles = Mathf.Clamp(particle.numParticles + particleSpawnSpeed, 0, particle.maxParticlesNeeded);
                }
            }
        }
        else
        {
            foreach (ParticleFollowLine particle in _keepParticleAnimator)
            {
                if (particle != null)
                {
                    particle.numParticles = Mathf.Clamp(particle.numParticles - particleSpawnFadeOutSpeed, 0, particle.maxParticlesNeeded);
                }
            }
        }
    }
}
