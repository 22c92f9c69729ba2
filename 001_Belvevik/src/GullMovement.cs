/*
 * Flies a gull across the scene, moving right and downward at a random speed, and restarts it from
 * the left edge with new values once it passes x = 3800.
 */
using System;
using UnityEngine;

public class GullMovement : MonoBehaviour 
{
	public float _speed;
	public Vector3 _direction;

	private void RandomizeMovement() 
	{
		_speed = UnityEngine.Random.Range( 50f, 80f );
		// The x component is fixed at 5 and y is drawn from -3 to -1, so after normalizing the
		// gull always heads right and slightly down; for y = -1 the direction is about (0.98,
		// -0.20).
		_direction = new Vector3( 5f, UnityEngine.Random.Range( -3f, -1f ), 0f );
		_direction.Normalize();
		transform.localPosition = new Vector3( -3800f, UnityEngine.Random.Range( 500f, 1500f ), 0f );
	}

	void Start () 
	{
		RandomizeMovement();
	}

	void Update ()
	{
		if( transform.localPosition.x > 3800.0f )
		{
			RandomizeMovement();
		}
		else 
		{
			transform.localPosition += _direction * _speed * Time.deltaTime;
		}
	}
}
