using UnityEngine;

/// <summary>
/// A flat disk as a triangle list (centre and two rim points per slice), used to draw an
/// alliance's area of influence under its tiles.
/// </summary>
public class CachedDiskData
{
	public Vector3[] vertices = new Vector3[0];

	public void FillData(int slices, float depth, float radius)
	{
		vertices = new Vector3[slices * 3];
		for (int i = 0; i < slices; i++)
		{
			float a0 = Mathf.PI * 2f * i / slices;
			float a1 = Mathf.PI * 2f * (i + 1) / slices;
			vertices[i * 3] = new Vector3(0, 0, depth);
			vertices[i * 3 + 1] = new Vector3(Mathf.Cos(a1) * radius, Mathf.Sin(a1) * radius, depth);
			vertices[i * 3 + 2] = new Vector3(Mathf.Cos(a0) * radius, Mathf.Sin(a0) * radius, depth);
		}
	}
}
