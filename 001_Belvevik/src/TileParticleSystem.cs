using UnityEngine;

/// <summary>
/// Particles copied into the map's tile mesh and drawn with one sprite; the tower fires replay the
/// same particles at every fire position.
/// </summary>
public class TileParticleSystem
{
	public CachedSpriteData Sprite;
	public ParticleSystem.Particle[] Particles = new ParticleSystem.Particle[0];
	public int ParticleCount;
}
