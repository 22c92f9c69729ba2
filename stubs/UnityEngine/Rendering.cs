// Stand-in for Unity's engine API: rendering, audio, animation, particles, physics, GUI, profiling and asset bundle
// types as plain holders (they keep what is set on them; nothing is drawn, played, simulated or loaded).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader, unlike Unity, which returns null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class RenderTexture : Texture
	{
		bool _created;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
		public bool Create() { _created = true; return true; }
		public bool IsCreated() { return _created; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader; mainTexture = source.mainTexture; color = source.color; mainTextureOffset = source.mainTextureOffset;
			foreach (var p in source._colors) _colors[p.Key] = p.Value;
			foreach (var p in source._vectors) _vectors[p.Key] = p.Value;
		}
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
		public Vector2 mainTextureOffset { get; set; }
		public void SetColor(string name, Color value) { _colors[name] = value; }
		public Color GetColor(string name) { return _colors.TryGetValue(name, out Color c) ? c : Color.black; }
		public void SetVector(string name, Vector4 value) { _vectors[name] = value; }
		public Vector4 GetVector(string name) { return _vectors.TryGetValue(name, out Vector4 v) ? v : Vector4.zero; }
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		public void SetTexture(string name, Texture value) { _textures[name] = value; }
		public Texture GetTexture(string name) { return _textures.TryGetValue(name, out Texture t) ? t : null; }
	}

	public class Renderer : Component
	{
		Material _material;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		public Material material
		{
			get { return _material ?? (_material = sharedMaterial != null ? new Material(sharedMaterial) : null); }
			set { _material = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public Color[] colors { get; set; } = new Color[0];
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
		public void RecalculateBounds() { }
		/// <summary>The box around the vertices.</summary>
		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0) return new Bounds();
				Bounds b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
		}
		public void Optimize() { }

		/// <summary>Joins the meshes' vertex data one after another (matrices are not applied).</summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<int>();
			foreach (CombineInstance c in combine)
			{
				if (c.mesh == null) continue;
				int offset = v.Count;
				v.AddRange(c.mesh.vertices); n.AddRange(c.mesh.normals); u.AddRange(c.mesh.uv);
				foreach (int i in c.mesh.triangles) t.Add(i + offset);
			}
			vertices = v.ToArray(); normals = n.ToArray(); uv = u.ToArray(); triangles = t.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace { get; set; }
		/// <summary>
		/// These four calls store nothing, unlike Unity, where the line keeps its vertex count,
		/// widths, positions and colors.
		/// </summary>
		public void SetVertexCount(int count) { }
		public void SetWidth(float start, float end) { }
		public void SetPosition(int index, Vector3 position) { }
		public void SetColors(Color start, Color end) { }
	}

	/// <summary>The legacy particle's holder.</summary>
	public struct Particle
	{
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity;
			public float size, rotation, lifetime, startLifetime;
			public Color32 color;
		}
		public float startLifetime { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		/// <summary>
		/// No particles are ever made here: the count is 0 and GetParticles fills nothing.
		/// </summary>
		public int particleCount { get { return 0; } }
		public int GetParticles(Particle[] particles) { return 0; }
		public void SetParticles(Particle[] particles, int size) { }
	}

	public class Animation : Behaviour
	{
		/// <summary>
		/// Both overloads always return false, unlike Unity, which returns true when it finds the
		/// clip and plays it.
		/// </summary>
		public bool Play() { return false; }
		public bool Play(string animation) { return false; }
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>Evaluates straight lines between its keys (EaseInOut evaluates a smooth step).</summary>
	public class AnimationCurve
	{
		bool _ease;
		public Keyframe[] keys { get; set; }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd)) { _ease = true };
		}
		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
				{
					float t = Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time);
					return _ease ? Mathf.SmoothStep(keys[i - 1].value, keys[i].value, t) : Mathf.Lerp(keys[i - 1].value, keys[i].value, t);
				}
			return keys[keys.Length - 1].value;
		}
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play stores nothing and isPlaying stays false, unlike Unity, where a playing source
		/// reports true.
		/// </summary>
		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public struct LayerMask
	{
		public int value;
		static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		/// <summary>Known names keep fixed numbers; a new name gets the next free layer.</summary>
		public static int NameToLayer(string layerName)
		{
			// Unity returns -1 for a name it has no layer for, but here an unknown name is added
			// to the list.
			int i = s_names.IndexOf(layerName);
			if (i >= 0) return i;
			s_names.Add(layerName);
			return s_names.Count - 1;
		}
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	/// <summary>No physics world: nothing is ever hit.</summary>
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle() { }
		/// <summary>
		/// Copies only the text color, alignment and font size, so background and fixedWidth keep
		/// their defaults. Unity's copy takes every setting.
		/// </summary>
		public GUIStyle(GUIStyle other) { normal = new GUIStyleState { textColor = other.normal.textColor }; alignment = other.alignment; fontSize = other.fontSize; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public float fixedWidth { get; set; }
	}

	public class GUISkin : Object
	{
		public GUIStyle box { get; set; } = new GUIStyle();
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle textField { get; set; } = new GUIStyle();
		public GUIStyle verticalScrollbar { get; set; } = new GUIStyle();
		public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle();
	}

	public sealed class GUILayoutOption { }

	/// <summary>Immediate-mode GUI: draws nothing, no button is ever clicked.</summary>
	public static class GUI
	{
		public delegate void WindowFunction(int id);
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return value; }
		public static bool Toggle(bool value, string text, string style, params GUILayoutOption[] options) { return value; }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public static class Profiler
	{
		public static bool enabled { get; set; }
		public static int GetRuntimeMemorySize(Object o) { return 0; }
	}

	public static class Caching
	{
		public static long maximumAvailableDiskSpace { get; set; }
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// The operation reports done and full progress from the moment it is made, unlike Unity,
		/// where both rise while the work runs.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	/// <summary>A bundle holds no art of its own: a load asks EngineLoop.ResourceLoader (when the program set
	/// one) for the asset's name, as Resources.Load does.</summary>
	public class AssetBundle : Object
	{
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type)
		{
			Object found = EngineLoop.ResourceLoader?.Invoke(name, type);
			return found != null && type.IsInstanceOfType(found) ? found : null;
		}
		/// <summary>
		/// The loader is not asked here, so the request's asset stays null. In Unity it holds the
		/// loaded asset once the request is done.
		/// </summary>
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest(); }
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
