// Stand-in for the Vectrosity line-drawing plug-in (Vectrosity.VectorLine, LineType, Joins): nothing is drawn;
// a line is a plain holder of its points and settings with an (empty) GameObject of its own, and the shape
// helpers fill the points.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete }

	public enum Joins { None, Weld }

	public class VectorLine
	{
		public GameObject vectorObject;
		public Vector2[] points2;
		public Vector3[] points3;
		public Joins joins = Joins.None;
		public float maxWeldDistance = 2f;
		public int drawStart;
		public int drawEnd;
		readonly LineType lineType;

		public VectorLine(string name, Vector2[] points, Material material, float width, LineType lineType)
		{
			vectorObject = new GameObject(name);
			points2 = points;
			this.lineType = lineType;
			drawEnd = points.Length - 1;
		}

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
		{
			vectorObject = new GameObject(name);
			points3 = points;
			this.lineType = lineType;
			drawEnd = points.Length - 1;
		}

		public int layer { get { return vectorObject.layer; } set { vectorObject.layer = value; } }

		public bool active { get { return vectorObject.activeSelf; } set { vectorObject.SetActive(value); } }

		int PointCount { get { return points3 != null ? points3.Length : points2.Length; } }

		public static void SetCamera(Camera camera) { }
		public static void SetCamera3D(Camera camera) { }

		public void Draw() { }
		public void Draw3D() { }
		public void SetColor(Color color) { }
		public void SetColors(Color[] colors) { }
		public void SetColorsSmooth(Color[] colors) { }
		public void SetTextureScale(float scale) { }

		/// <summary>Segments of the line: between each point and the next (continuous) or per pair (discrete).</summary>
		public int GetSegmentNumber()
		{
			return lineType == LineType.Continuous ? PointCount - 1 : PointCount / 2;
		}

		/// <summary>Puts the points evenly on a circle round origin in the x-y plane, the last closing it.</summary>
		public void MakeCircle(Vector3 origin, float radius)
		{
			int n = PointCount - 1;
			for (int i = 0; i <= n; i++)
			{
				float a = n > 0 ? 2f * Mathf.PI * i / n : 0f;
				Vector3 p = origin + new Vector3(Mathf.Cos(a) * radius, Mathf.Sin(a) * radius, 0f);
				if (points3 != null) points3[i] = p;
				else points2[i] = new Vector2(p.x, p.y);
			}
		}

		/// <summary>Spreads the line's points evenly along the path through the given points.</summary>
		public void MakeSpline(Vector3[] splinePoints)
		{
			for (int i = 0; i < points3.Length; i++)
				points3[i] = PointAlong(splinePoints, points3.Length > 1 ? (float)i / (points3.Length - 1) : 0f);
		}

		/// <summary>The point at the given fraction (0..1) of the line's length.</summary>
		public Vector3 GetPoint3D01(float distance) { return PointAlong(points3, distance); }

		/// <summary>Index of the segment that holds the point at the given fraction of the line's length.</summary>
		public int GetSegmentIndexNearest01(float distance)
		{
			float total = Length(points3), target = Mathf.Clamp01(distance) * total, run = 0f;
			for (int i = 0; i < points3.Length - 1; i++)
			{
				run += Vector3.Distance(points3[i], points3[i + 1]);
				if (run >= target) return i;
			}
			return Mathf.Max(0, points3.Length - 2);
		}

		static float Length(Vector3[] path)
		{
			float total = 0f;
			for (int i = 0; i < path.Length - 1; i++) total += Vector3.Distance(path[i], path[i + 1]);
			return total;
		}

		static Vector3 PointAlong(Vector3[] path, float fraction)
		{
			if (path.Length == 0) return Vector3.zero;
			float target = Mathf.Clamp01(fraction) * Length(path);
			for (int i = 0; i < path.Length - 1; i++)
			{
				float seg = Vector3.Distance(path[i], path[i + 1]);
				if (target <= seg) return seg > 0f ? Vector3.Lerp(path[i], path[i + 1], target / seg) : path[i];
				target -= seg;
			}
			return path[path.Length - 1];
		}

		/// <summary>Destroys the line's object and clears the reference.</summary>
		public static void Destroy(ref VectorLine line)
		{
			if (line != null) Object.Destroy(line.vectorObject);
			line = null;
		}

		/// <summary>Destroys the line (as Destroy(ref line)) and the given object with it.</summary>
		public static void Destroy(ref VectorLine line, GameObject go)
		{
			Destroy(ref line);
			if (go != null) Object.Destroy(go);
		}
	}
}
