/*
 * Fades an incoming-attack panel and an army token sprite toward visibility targets, and shows a
 * countdown of attack travel time. The boolean properties only set targets. Update moves each
 * alpha toward 0 or 1 by fadespeed per second, and grows or drains the optional particle line as
 * it goes. SetIncomingAttackData switches the attack panel and keeps the data. While data is held,
 * Update writes the remaining travel time to the label each frame and switches the panel off once
 * that time reaches zero.
 */
using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class DistrictDefenderPad : MonoBehaviour
{
    [SerializeField] private UISprite _armyToken;
    [SerializeField] private UISprite _armyPad;
    [SerializeField] private UISprite _pad;
    [SerializeField] private UIPanel _incomingAtkPanel;
    [SerializeField] private UILabel _incomingAtkTime;
    [SerializeField] private ParticleFollowLine _particleAnimator = null;

    public int CommanderId = -1;
    public string DistrictId;
    /// <summary>
    /// Alpha change per second; at 4, a full fade from 0 to 1 takes about 0.25 seconds.
    /// </summary>
    private float fadespeed = 4f;
    private float _targetAlpha = 0f;
    private float _targetAlphaArmyToken = 0f;
    private CommanderMapData _incomingAttackData;

    public UISprite GetHoverSprite()
    {
        return _pad;
    }
    
    /// <summary>
    /// ShowArmyToken and Enabled write the same target, so whichever is set last decides the
    /// token's visibility.
    /// </summary>
    public bool ShowArmyToken
    {
        set
        {
            _targetAlphaArmyToken = (value) ? 1f : 0f;
        }
    }

    public bool Enabled
    {
        set
        {
            _targetAlphaArmyToken = (value) ? 1f : 0f;
        }
    }

    public bool Animate
    {
        set
        {
            _targetAlpha = (value) ? 1f : 0f;
        }
    }

    void Awake()
    {
        _incomingAtkPanel.alpha = 0f;
        _pad.alpha = 0f;
    }

    public void SetIncomingAttackData(bool enabled, CommanderMapData data = null)
    {
        // The data is stored even when enabled is false, so Update still refreshes the time label;
        // passing null stops that.
        Animate = enabled;
        _incomingAttackData = data;
    }

    void Update()
    {
        if (_targetAlpha == 1f)
        {
            if (_particleAnimator != null)
            {
                // Adds 2 particles per frame, so the rate depends on frame rate and not time. The
                // count is clamped to maxParticlesNeeded. The else branch drains faster, at 3 per
                // frame.
                _particleAnimator.numParticles = Mathf.Clamp(_particleAnimator.numParticles + 2, 0, _particleAnimator.maxParticlesNeeded);
            }

            _incomingAtkPanel.alpha = Mathf.Min(_incomingAtkPanel.alpha + Time.deltaTime * fadespeed, 1.0f);
        }
        else
        {
            if (_particleAnimator != null)
            {
                _particleAnimator.numParticles = Mathf.Clamp(_particleAnimator.numParticles - 3, 0, _particleAnimator.maxParticlesNeeded);
            }

            _incomingAtkPanel.alpha = Mathf.Max(_incomingAtkPanel.alpha - Time.deltaTime * fadespeed, 0.0f);
        }
        
        if (_targetAlphaArmyToken == 1f)
        {
            _armyToken.alpha = Mathf.Min(_armyToken.alpha + Time.deltaTime * fadespeed, 1.0f);
        }
        else
        {
            _armyToken.alpha = Mathf.Max(_armyToken.alpha - Time.deltaTime * fadespeed, 0.0f);
        }

        if (_incomingAttackData != null)
        {
            // When travel time runs out, the panel fades out but the data is kept, so the label
            // keeps showing the zero or negative time.
            if (_incomingAttackData.Commander.TravelTimeRemaining <= 0)
            {
                Animate = false;
            }

            _incomingAtkTime.text = L10NUtils.LocalizeTimeToTwoDegrees(_incomingAttackData.Commander.TravelTimeRemaining);
        }
    }
}
