using UnityEngine;

/// <summary>
/// Particles that run along a line between two pads: numParticles of them are shown, up to
/// maxParticlesNeeded, which fills the line. Drawing is the engine's part.
/// </summary>
public class ParticleFollowLine : MonoBehaviour
{
	public int numParticles;
	public int maxParticlesNeeded = 10;
}
