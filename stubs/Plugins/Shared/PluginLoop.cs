// Not a stand-in for any plug-in: shared plumbing of the plug-in stand-ins. Callbacks that the real plug-ins
// deliver later (socket events from a worker thread, billing and sign-in answers) are queued here and run on
// the engine loop's thread by a hidden MonoBehaviour's Update, i.e. inside EngineLoop.RunFrame.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace StandIns
{
	internal static class PluginLoop
	{
		static readonly ConcurrentQueue<Action> s_queue = new ConcurrentQueue<Action>();
		static Pump s_pump;

		/// <summary>Call from the loop's thread (e.g. where a plug-in call starts) so the hidden pump exists.</summary>
		public static void EnsurePump()
		{
			if (s_pump != null) return;
			var go = new GameObject("PluginLoop (stand-in)");
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_pump = go.AddComponent<Pump>();
		}

		/// <summary>Safe from any thread: the action runs during the next frame's Update.</summary>
		public static void Post(Action action) { s_queue.Enqueue(action); }

		internal static void Drain()
		{
			while (s_queue.TryDequeue(out Action action))
			{
				try { action(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal sealed class Pump : MonoBehaviour
		{
			void Update() { Drain(); }
		}
	}
}
