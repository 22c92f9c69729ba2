using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemsAlphaScaler : MonoBehaviour
{	
    /// <summary>
    /// GetParticles copies at most this many particles per system, so only the first 100 live
    /// particles of a system are recoloured.
    /// </summary>
    private const int _maxParticles = 100;
    private const float _minScaleFactor = .001f;
    
    private float _currentScalingFactor;
    private int _arraySize;
    private int _i = 0;
    private Particle _particle;
    private float _particleNormalizedTimeProgress;
    private float _combinedScaleFactor;
    public float scalingFactor = 1.0f;
    public AnimationCurve scaleCurve = new AnimationCurve();
    
    private List<PSScalingAlphaParamSet> _listOfTargets = new List<PSScalingAlphaParamSet>();
    private ParticleSystem.Particle[] _particleArray = new ParticleSystem.Particle[_maxParticles];
	
	/// <summary>
	/// Snapshot of each child system taken once in Setup, so every later alpha change scales from
	/// the original colour instead of compounding.
	/// </summary>
	struct PSScalingAlphaParamSet
	{
		public GameObject owner;
		public ParticleSystem target;
        public float startLifeTime;
		public Color startColor;
	}
	
	/// <summary>
	/// Covers the ParticleSystems on this object and all of its children; systems added later are
	/// not seen until Setup runs again.
	/// </summary>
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
			PSScalingAlphaParamSet tempParamSet; 
			tempParamSet = new PSScalingAlphaParamSet();
			tempParamSet.owner = pS.gameObject;
			tempParamSet.target = pS;
            tempParamSet.startColor = pS.startColor;
            tempParamSet.startLifeTime = pS.startLifetime;
			_listOfTargets.Add(tempParamSet);
		}
	}
	
	// Use this for initialization
	void Start()
	{	
		Setup();
        // Applies once before the first frame; _currentScalingFactor starts at 0, so this first
        // call always differs and writes every system.
        ApplySclaingFactor();
	}
	
	// Update is called once per frame
	void LateUpdate()
	{
		// apply factor
		ApplySclaingFactor();
	}

    // The actual alpha-control logic
    private void ApplySclaingFactor()
    {
        // Might be different from 1 at some point, NGUI - KOTR
        if (scalingFactor == 0.0f)
        {
            // Zero is replaced by the minimum, so the minimum doubles as the "hidden" marker
            // checked further down.
            scalingFactor = _minScaleFactor;
        }

        // Work is done only when the factor changes, so a steady factor costs one comparison per
        // frame.
        if (_currentScalingFactor != scalingFactor)
        {
            // Apply alpha-change to _listOfTargets
            foreach (PSScalingAlphaParamSet paramSet in _listOfTargets)
            {
                // New particles get the scaled alpha; the loop below recolours particles already
                // alive.
                paramSet.target.startColor = new Color(paramSet.startColor.r, paramSet.startColor.g, paramSet.startColor.b, paramSet.startColor.a * scalingFactor);

                // Get all the particles
                _arraySize = paramSet.target.GetParticles(_particleArray);
                _i = 0;
                while (_i < _arraySize)
                {
                    _particleArray[_i].color = new Color(paramSet.startColor.r, paramSet.startColor.g, paramSet.startColor.b, paramSet.startColor.a * scalingFactor);
                    ++_i;
                }

                // Push back the particles to be evaluated!
                paramSet.target.SetParticles(_particleArray, _arraySize);

                // At the minimum factor the renderer is switched off rather than drawing
                // near-invisible particles; any other value turns it back on.
                if (scalingFactor == _minScaleFactor)
                {
                    paramSet.target.renderer.enabled = false;
                }
                else
                {
                    paramSet.target.renderer.enabled = true;
                }
            }
        }

        _currentScalingFactor = scalingFactor;
    }
    
    /// <summary>
    /// Flips each renderer on its own, so it can undo the hide at minimum factor until the next
    /// factor change re-enables or hides it.
    /// </summary>
    public void Toggle()
    {
        // Toggle render status of ALL children
        foreach (PSScalingAlphaParamSet paramSet in _listOfTargets)
        {
            paramSet.target.renderer.enabled = !paramSet.target.renderer.enabled;
        }
    }
}
