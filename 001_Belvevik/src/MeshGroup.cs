using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;
using UnityEngine;

/// <summary>
/// The terrain meshes of one kind, built per square block of TILES_PER_MESH_WIDTH tiles and keyed
/// by the block's top-left tile, combined into one mesh filter.
/// </summary>
public class MeshGroup
{
	public enum MeshGroupType
	{
		ENVIRONMENT,
		OPEN_TILE
	}

	public const int GroupTypeCount = 2;
	public const float TILES_PER_MESH_WIDTH = 25f;

	public MeshFilter MeshFilterObj { get; private set; }
	public UIAtlas Atlas { get; private set; }
	public MeshGroupType Type { get; private set; }
	public Dictionary<MapPoint, Mesh> MeshDict { get; private set; }

	public MeshGroup(MeshFilter meshFilter, UIAtlas atlas, MeshGroupType type)
	{
		MeshFilterObj = meshFilter;
		Atlas = atlas;
		Type = type;
		MeshDict = new Dictionary<MapPoint, Mesh>();
	}

	/// <summary>
	/// Forgets the built blocks; clearMesh also empties what the filter shows.
	/// </summary>
	public void Clear(bool clearMesh)
	{
		MeshDict.Clear();
		if (clearMesh && MeshFilterObj != null && MeshFilterObj.sharedMesh != null)
		{
			MeshFilterObj.sharedMesh.Clear();
		}
	}
}
