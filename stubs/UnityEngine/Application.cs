// Stand-in for Unity's engine API: Application, Time, Debug, PlayerPrefs (in memory), Screen and SystemInfo (fixed
// values), Resources (text assets from a folder) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, NaCl = 12, LinuxPlayer = 13,
		FlashPlayer = 15, MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21, BB10Player = 22
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown, Hungarian = Hugarian
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return EngineLoop.Platform; } }
		/// <summary>
		/// Always true here, where Unity gives false when code runs in the editor outside play
		/// mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return platform == RuntimePlatform.WindowsWebPlayer || platform == RuntimePlatform.OSXWebPlayer; } }
		/// <summary>
		/// Fixed to English, where Unity reports the device's own language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string loadedLevelName { get; internal set; } = "";

		public static void LoadLevel(string name)
		{
			// A name not in EngineLoop.Levels gives IndexOf -1, raised to index 0, so the call
			// still goes ahead with that name. Unity refuses to load a level it cannot find.
			EngineLoop.LoadLevel(name, Math.Max(0, Array.IndexOf(EngineLoop.Levels, name)));
		}

		public static void LoadLevel(int index)
		{
			EngineLoop.LoadLevel(index < EngineLoop.Levels.Length ? EngineLoop.Levels[index] : index.ToString(), index);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.QuitRequested = true;
		}

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback s_logCallback;
		/// <summary>The handler gets every Debug.Log/LogWarning/LogError message after it is written.</summary>
		public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }

		/// <summary>
		/// Only logs the URL. Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		/// <summary>
		/// Both are empty, where Unity's web player runs the call in the page's JavaScript.
		/// </summary>
		public static void ExternalCall(string functionName, params object[] args) { }
		public static void ExternalEval(string script) { }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)EngineLoop.s_clock.Elapsed.TotalSeconds; } }
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); Application.s_logCallback?.Invoke("" + message, "", LogType.Log); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); Application.s_logCallback?.Invoke("" + message, "", LogType.Warning); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); Application.s_logCallback?.Invoke("" + message, "", LogType.Error); }
		public static void LogError(object message, Object context) { LogError(message); }
		/// <summary>
		/// Unlike Unity, this never reaches the RegisterLogCallback handler. The other Debug
		/// methods pass that handler an empty stack trace.
		/// </summary>
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() { return Environment.StackTrace; }
	}

	/// <summary>Kept in memory only; EngineLoop.Reset (or DeleteAll) empties it.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

		public static void SetInt(string key, int value) { s_values[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetFloat(string key, float value) { s_values[key] = value; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return s_values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static void SetString(string key, string value) { s_values[key] = value; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return s_values.ContainsKey(key); }
		public static void DeleteKey(string key) { s_values.Remove(key); }
		public static void DeleteAll() { s_values.Clear(); }
		/// <summary>
		/// Does nothing, where Unity writes the prefs to disk.
		/// </summary>
		public static void Save() { }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static float dpi { get { return 132f; } }
		public static bool fullScreen { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		/// <summary>
		/// Ignored: the size stays at the fixed 1024 by 768.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { }
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		/// <summary>
		/// The same fixed id on every machine, where Unity gives one per device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "0123456789abcdef0123456789abcdef"; } }
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return 4096; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return "x86_64"; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static string graphicsDeviceName { get { return "None"; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "None"; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static int graphicsPixelFillrate { get { return -1; } }
		public static bool supportsStencil { get { return false; } }
		public static bool supportsRenderTextures { get { return false; } }
		public static bool supportsLocationService { get { return false; } }
		public static bool supportsImageEffects { get { return false; } }
		public static bool npotSupport { get { return false; } }
		public static int maxTextureSize { get { return 2048; } }
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return false; }
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(_bytes); } }
		public byte[] bytes { get { return _bytes; } }
		public override string ToString() { return text; }
	}

	/// <summary>Text assets are files under EngineLoop.ResourcesFolder, named by their path without extension;
	/// anything else comes from EngineLoop.ResourceLoader when the program set one.</summary>
	public static class Resources
	{
		static readonly string[] s_textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string baseName = Path.Combine(EngineLoop.ResourcesFolder, path);
				foreach (string ext in s_textExtensions)
					if (File.Exists(baseName + ext))
						return new TextAsset(File.ReadAllBytes(baseName + ext)) { name = Path.GetFileName(path) };
			}
			Object found = EngineLoop.ResourceLoader?.Invoke(path, type);
			return found != null && type.IsInstanceOfType(found) ? found : null;
		}

		public static Object LoadAssetAtPath(string assetPath, Type type) { return null; }

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			// Only GameObjects in GameObject.s_all and their components are searched, where Unity
			// also returns loaded assets.
			var found = new List<Object>();
			foreach (GameObject go in GameObject.s_all)
			{
				if (type.IsInstanceOfType(go)) found.Add(go);
				found.AddRange(go.components.Where(type.IsInstanceOfType));
			}
			return found.ToArray();
		}
	}
}
