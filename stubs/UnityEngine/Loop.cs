// Stand-in for Unity's engine API: the player loop (lifecycle messages, coroutines, invokes, destroys, level loads)
// that the start program and the tests drive, since no engine runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>Seconds that Time advances per frame (scaled by Time.timeScale).</summary>
		public static float FrameDelta = 1f / 30f;

		/// <summary>What Application.platform answers: from BELVEVIK_PLATFORM (a RuntimePlatform name), else WindowsPlayer.</summary>
		public static RuntimePlatform Platform = DefaultPlatform();

		/// <summary>Folder Resources.Load reads text assets from: BELVEVIK_RESOURCES, else "Resources" beside the program.</summary>
		public static string ResourcesFolder = Environment.GetEnvironmentVariable("BELVEVIK_RESOURCES")
			?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Asked by Resources.Load for a path with no text file (e.g. a prefab the program builds); may be null.</summary>
		public static Func<string, Type, Object> ResourceLoader;

		/// <summary>Scene names by build index (for Application.LoadLevel(int) and OnLevelWasLoaded).</summary>
		public static string[] Levels = new string[0];

		/// <summary>Called by Application.LoadLevel after the old objects are gone, to build the new scene's objects.</summary>
		public static Action<string> LevelLoader;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;

		/// <summary>Keys released during the next frame (Input.GetKeyUp answers true for them in that frame).</summary>
		public static void PressKey(KeyCode key) { s_keysUp.Add(key); }

		internal static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();

		/// <summary>A mouse wheel turn read during the next frame (Input.GetAxis("Mouse ScrollWheel")).</summary>
		public static void Scroll(float amount) { s_scroll = amount; }

		internal static float s_scroll;
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Type> s_filling = new List<Type>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		internal static readonly Stopwatch s_clock = Stopwatch.StartNew();
		static string s_pendingLevel;
		static int s_pendingLevelIndex;

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
			public float rate;
		}

		static RuntimePlatform DefaultPlatform()
		{
			string name = Environment.GetEnvironmentVariable("BELVEVIK_PLATFORM");
			return name != null && Enum.TryParse(name, true, out RuntimePlatform p) ? p : RuntimePlatform.WindowsPlayer;
		}

		// ---- driving the loop ----

		public static void RunFrame()
		{
			Time.frameCount++;
			// Time.deltaTime is the fixed FrameDelta scaled by timeScale (1/30 × 0.5 ≈ 0.0167 s at
			// half speed), not the measured frame time Unity gives, so game time moves by the same
			// step however long a real frame takes.
			Time.deltaTime = FrameDelta * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;

			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.live && !mb.started && !mb.destroyed)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.live && mb.started && !mb.destroyed) Call(mb, "Update");
			RunInvokes();
			StepCoroutines(false);
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.live && mb.started && !mb.destroyed) Call(mb, "LateUpdate");
			StepCoroutines(true);
			ProcessDestroys();
			s_keysUp.Clear();
			s_scroll = 0f;
			if (s_pendingLevel != null) LoadPendingLevel();
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) RunFrame();
		}

		/// <summary>Runs as many frames as cover the given game seconds.</summary>
		public static void RunSeconds(float seconds)
		{
			RunFrames((int)Math.Ceiling(seconds / (FrameDelta * Time.timeScale)));
		}

		/// <summary>Runs frames until the condition holds or the real-time timeout passes (waits for WWW, sockets).</summary>
		public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f)
		{
			var watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > timeoutSeconds) return false;
				RunFrame();
				System.Threading.Thread.Sleep(1);
			}
			return true;
		}

		/// <summary>Drops every object, coroutine and invoke without messages; time, PlayerPrefs, level and platform back to the start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.s_all.ToArray())
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			GameObject.s_all.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroys.Clear();
			s_filling.Clear();
			s_keysUp.Clear();
			s_pendingLevel = null;
			Time.frameCount = 0;
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.timeSinceLevelLoad = 0f;
			Time.timeScale = 1f;
			PlayerPrefs.DeleteAll();
			Application.loadedLevelName = "";
			Platform = DefaultPlatform();
			QuitRequested = false;
		}

		// ---- components and activation ----

		internal static void Register(MonoBehaviour mb) { s_behaviours.Add(mb); }

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform)) return go.transform;
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent: cannot add " + type);
				return null;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && !t.IsAbstract && go.GetComponent(t) == null) AddComponent(go, t);
			var c = (Component)Activator.CreateInstance(type, true);
			go.Attach(c);
			FillReferences(c);
			if (go.activeInHierarchy) Wake(c);
			return c;
		}

		// No scene files exist: a serialized reference left null gets a child object carrying what it names.
		static void FillReferences(Component c)
		{
			Type type = c.GetType();
			s_filling.Add(type);
			try
			{
				foreach (FieldInfo f in Serialization.SerializedFields(type))
				{
					Type ft = f.FieldType;
					if ((object)f.GetValue(c) != null) continue;
					if (ft.IsArray)
						f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(c, Activator.CreateInstance(ft));
					else if (ft == typeof(GameObject))
						f.SetValue(c, NewChild(c, f.Name));
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(Component)
						&& ft != typeof(Behaviour) && ft != typeof(MonoBehaviour) && !s_filling.Contains(ft))
					{
						// Unity leaves an unassigned GameObject or component reference null after
						// AddComponent, while this stub gives it a new child object named after
						// the field, carrying a component of the field's type, so the program's
						// null checks on such fields do not fire.
						GameObject child = NewChild(c, f.Name);
						f.SetValue(c, AddComponent(child, ft));
					}
				}
			}
			finally
			{
				s_filling.RemoveAt(s_filling.Count - 1);
			}
		}

		static GameObject NewChild(Component c, string name)
		{
			var child = new GameObject(name);
			child.transform.SetParentRaw(c.transform);
			return child;
		}

		static void Wake(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabledRaw && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.live = true;
				Call(mb, "OnEnable");
			}
		}

		static void Sleep(Component c)
		{
			if (!(c is MonoBehaviour mb) || !mb.live) return;
			mb.live = false;
			Call(mb, "OnDisable");
			StopCoroutines(mb, co => true);
		}

		/// <summary>Awake/OnEnable for a new copy's hierarchy.</summary>
		internal static void Activate(GameObject go) { ActivateTree(go); }

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			if (now) ActivateTree(go); else DeactivateTree(go);
		}

		static void ActivateTree(GameObject go)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) Wake(c);
			foreach (Transform child in go.transform.children.ToArray()) ActivateTree(child.gameObject);
		}

		static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Sleep(c);
			foreach (Transform child in go.transform.children.ToArray()) DeactivateTree(child.gameObject);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			// Unity keeps a disabled behaviour's coroutines running and stops them only on
			// deactivation or destroy, while here Sleep stops them as soon as enabled turns false.
			if (mb.enabledRaw) Wake(mb); else Sleep(mb);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ProcessDestroys()
		{
			foreach (var pair in s_destroys.ToArray())
			{
				if (pair.Value > Time.time) continue;
				s_destroys.Remove(pair);
				DestroyNow(pair.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				DeactivateTree(go);
				DestroyTree(go);
				go.transform.SetParentRaw(null);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying a Transform is not allowed.");
			}
			else if (obj is Component c)
			{
				Sleep(c);
				Finish(c);
				c.gameObject?.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToArray()) Finish(c);
			go.destroyed = true;
			GameObject.s_all.Remove(go);
		}

		static void Finish(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.awoken) Call(mb, "OnDestroy");
				s_behaviours.Remove(mb);
				StopCoroutines(mb, co => true);
				s_invokes.RemoveAll(i => i.owner == mb);
			}
			c.destroyed = true;
		}

		// ---- level loading (no scene files: the program's LevelLoader builds what a scene would hold) ----

		internal static void LoadLevel(string name, int index)
		{
			s_pendingLevel = name;
			s_pendingLevelIndex = index;
		}

		static void LoadPendingLevel()
		{
			string name = s_pendingLevel;
			s_pendingLevel = null;
			foreach (GameObject go in GameObject.s_all.ToArray())
				if (go.transform.parent == null && !go.keptOnLoad && !go.destroyed) DestroyNow(go);
			Application.loadedLevelName = name;
			Time.timeSinceLevelLoad = 0f;
			LevelLoader?.Invoke(name);
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.destroyed && mb.live) Call(mb, "OnLevelWasLoaded", s_pendingLevelIndex);
		}

		// ---- messages by reflection (the engine calls private lifecycle methods by name) ----

		static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (s_methods.TryGetValue(key, out MethodInfo m)) return m;
			m = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
			s_methods[key] = m;
			return m;
		}

		internal static void Call(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return;
			try
			{
				object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
				// Any message method that returns an IEnumerator is started as a coroutine here,
				// Awake and Update included, while Unity runs only Start (and event messages) that
				// way.
				if (result is IEnumerator routine) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		// ---- invokes ----

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
		{
			s_invokes.Add(new Invocation { owner = mb, method = method, at = Time.time + time, rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour mb, string method)
		{
			s_invokes.RemoveAll(i => i.owner == mb && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return s_invokes.Any(i => i.owner == mb && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(inv) || inv.at > Time.time) continue;
				if (inv.owner.destroyed) { s_invokes.Remove(inv); continue; }
				if (inv.rate >= 0f) inv.at = Math.Max(inv.at + inv.rate, Time.time + (inv.rate > 0f ? 0f : Time.deltaTime));
				else s_invokes.Remove(inv);
				if (FindMethod(inv.owner.GetType(), inv.method) == null)
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
				else Call(inv.owner, inv.method);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return null;
			if (mb.destroyed || !mb.gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = mb, root = routine };
			co.stack.Push(routine);
			s_coroutines.Add(co);
			Step(co, false);
			if (co.done) s_coroutines.Remove(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> match)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
				if (co.owner == mb && match(co))
				{
					co.done = true;
					s_coroutines.Remove(co);
				}
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed) { co.done = true; continue; }
				if (Ready(co, endOfFrame)) Step(co, endOfFrame);
			}
			s_coroutines.RemoveAll(co => co.done);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object wait = co.wait;
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (wait is WaitForSeconds) return Time.time >= co.resumeAt && co.steppedFrame < Time.frameCount;
			if (wait is WWW www) return www.isDone;
			if (wait is Coroutine other) return other.done;
			return co.steppedFrame < Time.frameCount;
		}

		static void Step(Coroutine co, bool endOfFrame)
		{
			co.steppedFrame = Time.frameCount;
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; return; }
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					return;
				}
				if (co.done) return;
				if (!moved) { co.stack.Pop(); continue; }
				object current = top.Current;
				if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = current;
				if (current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
				return;
			}
		}
	}
}
