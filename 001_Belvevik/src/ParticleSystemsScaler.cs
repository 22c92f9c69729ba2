using UnityEngine;
using System.Collections.Generic;

public class ParticleSystemsScaler : MonoBehaviour
{	
    /// <summary>
    /// The particle buffer starts at 100 entries and grows to hold every live particle.
    /// </summary>
    private const int _maxParticles = 100;
    
    private float _currentScalingFactor;
    private int _arraySize;
    private int _i = 0;
    private Particle _particle;
    private float _particleNormalizedTimeProgress;
    private float _combinedScaleFactor;
    public float scalingFactor = 1;
    public AnimationCurve scaleCurve = new AnimationCurve();
    
    private List<PSScalingParamSet> _listOfTargets = new List<PSScalingParamSet>();
    private ParticleSystem.Particle[] _particleArray = new ParticleSystem.Particle[_maxParticles];
	
	/// <summary>
	/// Original values captured once, so each rescale is relative to the authored setup, not to the
	/// last scaled state.
	/// </summary>
	struct PSScalingParamSet
	{
		public GameObject owner;
		public ParticleSystem target;
		public Vector3    localScale;
		public Vector3    localPosition;
		public float startSpeed;
		public float startSize;
        public float startLifeTime;
	}
	
	private void Setup()
	{
		// clear the list before adding to it, to protect agains possible multiple setup calls
		_listOfTargets.Clear();
		
		// This Repopulates the list of components to be fetched 
		ParticleSystem[] temp = gameObject.GetComponentsInChildren<ParticleSystem>();
		
		// Populate the list
		foreach(ParticleSystem pS in temp)
		{
			// Fill the struct
			PSScalingParamSet tempParamSet; 
			tempParamSet = new PSScalingParamSet();
			tempParamSet.owner = pS.gameObject;
			tempParamSet.target = pS;
			tempParamSet.localPosition = pS.transform.localPosition;
			tempParamSet.startSpeed = pS.startSpeed;
			tempParamSet.startSize = pS.startSize;
            tempParamSet.startLifeTime = pS.startLifetime;
			tempParamSet.localScale = pS.transform.localScale;
			_listOfTargets.Add(tempParamSet);
		}
	}
	
	// Use this for initialization
	void Start()
	{	
		Setup();
	}
	
	// Update is called once per frame
    void LateUpdate()
	{
        // apply factor
        ApplyScalingFactor();
    }

    // The actual scaling-logic
    private void ApplyScalingFactor()
    {
        // Might be different from 1 at some point, NGUI - KOTR
        if (scalingFactor == 0.0f)
        {
            // Zero is clamped to 0.001 before it is fed to the curve.
            scalingFactor = 0.001f;
        }

        if (_currentScalingFactor != scalingFactor)
        {
            // The curve maps the incoming factor to the actual multiplier; with an empty curve
            // Evaluate returns 0 and every size and speed collapses.
            _combinedScaleFactor = scaleCurve.Evaluate(scalingFactor);

            // Apply scale to _listOfTargets
            foreach (PSScalingParamSet paramSet in _listOfTargets)
            {
                paramSet.target.startSize = paramSet.startSize * _combinedScaleFactor;
                paramSet.target.startSpeed = paramSet.startSpeed * _combinedScaleFactor;

                if (_particleArray.Length < paramSet.target.particleCount)
                {
                    _particleArray = new ParticleSystem.Particle[paramSet.target.particleCount];
                }

                // Get all the particles
                _arraySize = paramSet.target.GetParticles(_particleArray);
                _i = 0;
                while (_i < _arraySize)
                {
                    // normalized time progress of the particle (0 - fresh, 1 - about to get deleted)
                    _particleNormalizedTimeProgress = (1 - _particleArray[_i].lifetime / _particleArray[_i].startLifetime);
                    // apply scale curve, i.e. make size dependent on lifetime
                    _particleArray[_i].size = _particleNormalizedTimeProgress * paramSet.startSize * _combinedScaleFactor;

                    // Rescales the lifetime too; this changes the ratio used above for the next
                    // pass.
                    _particleArray[_i].startLifetime = paramSet.startLifeTime * (_combinedScaleFactor);

                    // Lerp the aprticles or simply scale them up or down depending on what the 'end-game' should look like
                    _particleArray[_i].velocity = _particleArray[_i].velocity.normalized * (paramSet.startSpeed) * _combinedScaleFactor;
                    ++_i;
                }

                // Push back the particles to be evaluated!
                paramSet.target.SetParticles(_particleArray, _arraySize);
            }
        }

        _currentScalingFactor = scalingFactor;
    }
}
