/*
 * Each DrawChunks call rebuilds every renderer's mesh from scratch. For each material, the index
 * restarts at zero and the shared buffers are filled in a fixed order: tiles of chunks marked
 * ShouldRender, then army markers, then debug squares, but only for the map atlas sprite material.
 * FillMesh then copies the filled part into that renderer's mesh before the next material
 * overwrites the buffers. A tile that throws is flagged and logged, and drawing goes on with the
 * next tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Lumberjack;

/// <summary>
/// Draws the interactive map tiles each frame. Every renderer stands for one material; for it, each
/// visible tile and army marker writes its quads into shared buffers (at most maxQuads quads per
/// material), which become that renderer's mesh. The influence material draws triangle lists; the
/// others draw quads with corners bottom-left, top-left, bottom-right, top-right.
/// </summary>
public class DynamicTileRender
{
	private const float DebugPointSize = 16f;

	private static List<KeyValuePair<MapPoint, Color>> s_debugPoints = new List<KeyValuePair<MapPoint, Color>>();

	private List<MeshRenderer> _renderers;
	private int _maxIndex;
	private Vector3[] _vertBuffer;
	private Color[] _colorBuffer;
	private Vector2[] _uvBuffer;

	public Material FontMat { get; private set; }
	public UIAtlas MapAtlas { get; private set; }
	public UIAtlas SigilAtlas { get; private set; }

	public DynamicTileRender(List<MeshRenderer> renderers, int maxQuads, Material fontMat, UIAtlas mapAtlas, UIAtlas sigilAtlas)
	{
		_renderers = renderers;
		// The buffers are sized in vertices, four per quad; for example, 500 quads give room for
		// 2000 vertices.
		_maxIndex = maxQuads * 4;
		_vertBuffer = new Vector3[_maxIndex];
		_colorBuffer = new Color[_maxIndex];
		_uvBuffer = new Vector2[_maxIndex];
		FontMat = fontMat;
		MapAtlas = mapAtlas;
		SigilAtlas = sigilAtlas;
	}

	/// <summary>
	/// Marks a tile with a coloured square in the sprite pass, to see where a computation landed.
	/// </summary>
	public static void AddDebugPoint(MapPoint point, Color color)
	{
		if (point != null)
		{
			s_debugPoints.Add(new KeyValuePair<MapPoint, Color>(point, color));
		}
	}

	public void DrawChunks(List<UITileChunk> chunks, Dictionary<UIPath, DigitArmyMarker> armyPaths, float zoom, float zoomNormalized, MapRect visibleRect)
	{
		foreach (MeshRenderer meshRenderer in _renderers)
		{
			Material material = meshRenderer.sharedMaterial;
			MeshFilter filter = meshRenderer.GetComponent<MeshFilter>();
			if (material == null || filter == null)
			{
				continue;
			}

			// Each material writes from the start of the shared buffers. The previous renderer's
			// data is already copied into its own mesh, so it can be overwritten.
			int index = 0;
			foreach (UITileChunk chunk in chunks)
			{
				if (!chunk.ShouldRender)
				{
					continue;
				}
				foreach (DigitBaseTile tile in chunk.Tiles)
				{
					Generate(tile, material, zoom, zoomNormalized, ref index);
				}
			}
			foreach (DigitArmyMarker marker in armyPaths.Values)
			{
				Generate(marker, material, zoom, zoomNormalized, ref index);
			}
			if (MapAtlas != null && material == MapAtlas.spriteMaterial)
			{
				AddDebugQuads(ref index);
			}

			// Only the influence material is treated as plain triangles; every other material is
			// turned into quads.
			FillMesh(filter, material == DigitKingdomTile.InfluenceMaterial, index);
		}
	}

	private void Generate(DigitBaseTile tile, Material material, float zoom, float zoomNormalized, ref int index)
	{
		// Catching here keeps one faulty tile from stopping the whole frame. The vertices it wrote
		// before throwing stay in the buffer.
		try
		{
			tile.GenerateMeshData(material, zoom, zoomNormalized, ref _vertBuffer, ref _colorBuffer, ref _uvBuffer, ref index, _maxIndex);
		}
		catch (Exception e)
		{
			tile.HasError = true;
			Belvevik.Lumberjack.Logger.LogUi(LogLevel.ERROR, "Could not draw map tile at " + tile.TilePosition + ": " + e);
		}
	}

	private void AddDebugQuads(ref int index)
	{
		foreach (KeyValuePair<MapPoint, Color> point in s_debugPoints)
		{
			// Adding stops once index + 4 reaches _maxIndex. With 2000 slots, a point starting at
			// index 1996 is not drawn.
			if (index + 4 >= _maxIndex)
			{
				return;
			}
			// Tiles are 128 units apart, and Y is flipped so rows grow downward. The sum is then
			// divided by 1000; tile (3,2) with corner (-16,-16) lands at (0.368, -0.272, -0.03).
			Vector3 centre = new Vector3(point.Key.X, -point.Key.Y, 0) * 128;
			for (int i = 0; i < 4; i++)
			{
				// For i = 0 to 3, this gives bottom-left, top-left, bottom-right, top-right, the
				// order FillMesh expects.
				Vector3 corner = new Vector3(i < 2 ? -DebugPointSize : DebugPointSize, i % 2 == 0 ? -DebugPointSize : DebugPointSize, -30);
				_vertBuffer[index] = (centre + corner) / 1000;
				_uvBuffer[index] = Vector2.zero;
				_colorBuffer[index] = point.Value;
				++index;
			}
		}
	}

	private void FillMesh(MeshFilter filter, bool triangleList, int count)
	{
		Mesh mesh = filter.sharedMesh;
		if (mesh == null)
		{
			mesh = new Mesh();
			filter.mesh = mesh;
		}

		// Only the first count entries are copied, so the mesh holds just this pass's vertices and
		// none left over from a longer earlier pass.
		Vector3[] vertices = new Vector3[count];
		Color[] colors = new Color[count];
		Vector2[] uvs = new Vector2[count];
		Array.Copy(_vertBuffer, vertices, count);
		Array.Copy(_colorBuffer, colors, count);
		Array.Copy(_uvBuffer, uvs, count);

		int[] triangles;
		if (triangleList)
		{
			// A trailing partial triangle is dropped; for example, 10 vertices give 9 indices,
			// which is three triangles.
			triangles = new int[count - count % 3];
			for (int i = 0; i < triangles.Length; i++)
			{
				triangles[i] = i;
			}
		}
		else
		{
			// Each quad becomes two triangles: (v, v+1, v+2) and (v+2, v+1, v+3). Any vertices
			// past the last full group of four are ignored.
			int quads = count / 4;
			triangles = new int[quads * 6];
			for (int q = 0; q < quads; q++)
			{
				int v = q * 4;
				triangles[q * 6] = v;
				triangles[q * 6 + 1] = v + 1;
				triangles[q * 6 + 2] = v + 2;
				triangles[q * 6 + 3] = v + 2;
				triangles[q * 6 + 4] = v + 1;
				triangles[q * 6 + 5] = v + 3;
			}
		}

		// The mesh is cleared first so that the old triangles never refer past the end of a
		// shorter new vertex array while it is being assigned.
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.uv = uvs;
		mesh.triangles = triangles;
	}
}
