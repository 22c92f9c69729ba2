using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Belvevik.Start
{
	/// <summary>
	/// Plays the engine's part for the game client: starts the server stand-ins (or uses the ones already
	/// running on the ports the client's settings name), loads the first scene, then runs the engine
	/// stand-in's player loop at its frame rate. A scene load creates what each scene holds for the
	/// client: the state manager's background object and the scene's root component. The platform is
	/// Android unless BELVEVIK_PLATFORM names another. On a device the loading screen waits for the player
	/// to tap its start-new-game button; the start taps it once, as a new player would. Stops on
	/// Application.Quit or after the frames given.
	/// </summary>
	public static class Program
	{
		static readonly Dictionary<string, Type> SceneRoots = new Dictionary<string, Type>
		{
			{ "dynamicloading", typeof(DynamicLoadingNGUI) },
			{ "settlement", typeof(SettlementManager) },
			{ "worldmap", typeof(WorldMapManager) },
		};

		public static int Main(string[] args)
		{
			int frames = args.Length > 0 ? int.Parse(args[0]) : 900;
			Servers.StubServers servers = null;
			if (Listening(Servers.StubServers.DefaultPorts[0]))
			{
				Console.WriteLine("[start] using the servers already running on 127.0.0.1");
			}
			else
			{
				int[] p = Servers.StubServers.DefaultPorts;
				servers = Servers.StubServers.Start(p[0], p[1], p[2], p[3], p[4], p[5]);
				Console.WriteLine("[start] server stand-ins started on 127.0.0.1, ports " + string.Join(", ", p));
			}

			if (Environment.GetEnvironmentVariable("BELVEVIK_PLATFORM") == null)
			{
				EngineLoop.Platform = RuntimePlatform.Android;
			}
			EngineLoop.Levels = new List<string>(SceneRoots.Keys).ToArray();
			EngineLoop.LevelLoader = LoadScene;
			Application.LoadLevel(0);

			var clock = Stopwatch.StartNew();
			int frame = 0;
			bool tapped = false;
			while (frame < frames && !EngineLoop.QuitRequested)
			{
				EngineLoop.RunFrame();
				frame++;
				if (!tapped)
				{
					tapped = TapStartNewGame();
				}
				int ahead = (int)(frame * EngineLoop.FrameDelta * 1000 - clock.ElapsedMilliseconds);
				if (ahead > 0)
				{
					Thread.Sleep(ahead);
				}
			}
			Console.WriteLine(EngineLoop.QuitRequested ? "[start] the client quit after " + frame + " frames" : "[start] stopped at the frame limit (" + frames + ")");
			if (servers != null)
			{
				servers.Stop();
			}
			return 0;
		}

		static void LoadScene(string name)
		{
			Console.WriteLine("[start] scene: " + name);
			new GameObject("UIStateManagerBG");
			Type root;
			if (!SceneRoots.TryGetValue(name, out root))
			{
				Console.WriteLine("[start] the scene " + name + " has no root component in the build");
				return;
			}
			new GameObject(name).AddComponent(root);
		}

		static bool TapStartNewGame()
		{
			DynamicLoadingNGUI loading = UnityEngine.Object.FindObjectOfType<DynamicLoadingNGUI>();
			Transform button = loading == null ? null : loading.transform.Find("_startNewGameButton");
			Transform progress = loading == null ? null : loading.transform.Find("_progressBarHolder");
			if (button == null || !button.gameObject.activeInHierarchy || (progress != null && progress.gameObject.activeInHierarchy))
			{
				return false;
			}
			Console.WriteLine("[start] the loading screen offers a new game: tapping its button");
			UICamera.Notify(button.gameObject, "OnClick", null);
			return true;
		}

		static bool Listening(int port)
		{
			try
			{
				using (var client = new TcpClient())
				{
					client.Connect("127.0.0.1", port);
					return true;
				}
			}
			catch (SocketException)
			{
				return false;
			}
		}
	}
}
