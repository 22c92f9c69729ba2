using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
	/// <summary>
	/// Moves the game between its scenes (dynamicloading, settlement, worldmap, maintenance, ...).
	/// Arguments handed to a scene load stay readable through GetSceneArg until the next load with
	/// arguments replaces them.
	/// </summary>
	public class TransitionManager
	{
		private static string s_currentScene = string.Empty;

		private Dictionary<string, object> _sceneArgs = new Dictionary<string, object>();

		/// <summary>
		/// The scene last requested, or the one the engine reports as loaded before any request.
		/// </summary>
		public static string CurrentScene
		{
			get { return string.IsNullOrEmpty(s_currentScene) ? Application.loadedLevelName : s_currentScene; }
		}

		public string GetCurrentSceneName()
		{
			return CurrentScene;
		}

		/// <summary>
		/// showSpinner shows the scene-switch spinner until the new scene has loaded.
		/// </summary>
		public void LoadScene(string sceneName, bool showSpinner)
		{
			s_currentScene = sceneName;
			if (showSpinner)
			{
				SceneSwitchSpinner spinner = ClientSingleton.Instance.GetComponent<SceneSwitchSpinner>();
				if (spinner != null)
				{
					spinner.Show();
				}
			}
			Application.LoadLevel(sceneName);
		}

		/// <summary>
		/// replaceArgs drops the arguments of earlier loads; otherwise the new ones are added to them.
		/// </summary>
		public void LoadSceneWithArgs(string sceneName, bool showSpinner, Dictionary<string, object> args, bool replaceArgs)
		{
			if (replaceArgs)
			{
				_sceneArgs.Clear();
			}
			ForceSetSceneArgs(args);
			LoadScene(sceneName, showSpinner);
		}

		/// <summary>
		/// Sets arguments for the current scene without loading anything.
		/// </summary>
		public void ForceSetSceneArgs(Dictionary<string, object> args)
		{
			foreach (KeyValuePair<string, object> arg in args)
			{
				_sceneArgs[arg.Key] = arg.Value;
			}
		}

		/// <summary>
		/// The argument of that name, or null.
		/// </summary>
		public object GetSceneArg(string name)
		{
			object value;
			return _sceneArgs.TryGetValue(name, out value) ? value : null;
		}

		public void ReloadCurrentScene()
		{
			LoadScene(CurrentScene, true);
		}

		public void LevelWasLoaded(int level)
		{
			s_currentScene = Application.loadedLevelName;
			SceneSwitchSpinner spinner = ClientSingleton.Instance.GetComponent<SceneSwitchSpinner>();
			if (spinner != null)
			{
				spinner.Hide();
			}
			Belvevik.Kotr.Events.App.TriggerOnSceneLoaded(s_currentScene);
		}
	}
}
