using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Servers;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests
{
	/// <summary>
	/// The client started as start/ starts it: the loading scene's DynamicLoadingNGUI on a GameObject and the
	/// engine loop run on an Android device against the server stand-ins, whose free ports the client reads
	/// from its own game-config (a copy of 001's Resources in a temp folder). Scene loads are recorded.
	/// </summary>
	[Collection("Engine")]
	public class ClientStartTests : IDisposable
	{
		static readonly FieldInfo ContextInstance = typeof(KotrContext).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
		readonly KotrContext _saved = (KotrContext)ContextInstance.GetValue(null);
		readonly string _savedFolder = EngineLoop.ResourcesFolder;
		readonly StubServers _servers = StubServers.Start();
		readonly string _resources = Path.Combine(Path.GetTempPath(), "belvevik-" + Guid.NewGuid().ToString("N"));
		readonly List<string> _scenes = new List<string>();

		public ClientStartTests()
		{
			EngineLoop.Reset();
			EngineLoop.Platform = RuntimePlatform.Android;
			// A loaded scene holds the state manager's background object; the loading scene holds DynamicLoadingNGUI.
			EngineLoop.Levels = new[] { "dynamicloading", "settlement" };
			EngineLoop.LevelLoader = name =>
			{
				_scenes.Add(name);
				new GameObject("UIStateManagerBG");
				if (name == "dynamicloading") new GameObject(name).AddComponent<DynamicLoadingNGUI>();
			};
			Directory.CreateDirectory(_resources);
			foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources")))
				File.Copy(file, Path.Combine(_resources, Path.GetFileName(file)));
			EngineLoop.ResourcesFolder = _resources;
		}

		/// <summary>Points game-config at the stand-ins; with the accounts server down, at a closed port and no endpoints list.</summary>
		void Configure(bool accountsDown)
		{
			string path = Path.Combine(_resources, "game-config.json");
			string text = File.ReadAllText(path);
			int[] live = { _servers.GamePort, accountsDown ? ClosedPort() : _servers.AccountsPort, _servers.ServicesPort, _servers.PaymentsPort, _servers.EndpointsPort, _servers.ChatPort };
			for (int i = 0; i < live.Length; i++)
				text = text.Replace("127.0.0.1:" + StubServers.DefaultPorts[i], "127.0.0.1:" + live[i]);
			if (accountsDown)
				text = Regex.Replace(text, "\"endpoints_url\": \"[^\"]*\"", "\"endpoints_url\": \"\"");
			File.WriteAllText(path, text);
		}

		static int ClosedPort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>A new process: a new KotrContext, no scene asked for yet, then the first scene loaded.</summary>
		DynamicLoadingNGUI StartClient()
		{
			ContextInstance.SetValue(null, null);
			typeof(TransitionManager).GetField("s_currentScene", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
			Application.LoadLevel(0);
			EngineLoop.RunFrame();
			return UnityEngine.Object.FindObjectOfType<DynamicLoadingNGUI>();
		}

		/// <summary>The program ends (every object goes, PlayerPrefs stay) and the next start gets a new KotrContext.</summary>
		void Restart()
		{
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
				if (go.transform.parent == null) UnityEngine.Object.DestroyImmediate(go);
			_scenes.Clear();
		}

		static GameObject Part(Component ui, string field) { return ui.transform.Find(field).gameObject; }

		static bool Shown(Component ui, string path)
		{
			Transform t = ui.transform.Find(path);
			return t != null && t.gameObject.activeInHierarchy;
		}

		static bool RunUntil(Func<bool> condition) { return EngineLoop.RunUntil(condition, 30f); }

		[Fact]
		public void ANewPlayerGetsAnAccountAndTheSettlementAndComesBackToItOnTheNextStart()
		{
			Configure(false);
			DynamicLoadingNGUI ui = StartClient();
			Assert.True(RunUntil(() => Shown(ui, "_startNewGameButton") && !Shown(ui, "_progressBarHolder")), "no new-game button");
			UICamera.Notify(Part(ui, "_startNewGameButton"), "OnClick", null);
			Assert.True(RunUntil(() => _scenes.Contains("settlement")), "settlement not requested");
			string userId = KotrContext.Instance.Model.Kingdom.UserId;
			Assert.False(string.IsNullOrEmpty(userId));

			Restart();
			ui = StartClient();
			Assert.True(RunUntil(() => Shown(ui, "_continueOnlyOption") && !Shown(ui, "_startNewGameButton")), "no continue button");
			UICamera.Notify(Part(ui, "_continueOnlyOption"), "OnClick", null);
			Assert.True(RunUntil(() => _scenes.Contains("settlement")), "settlement not requested again");
			Assert.Equal(userId, KotrContext.Instance.Model.Kingdom.UserId);
		}

		/// <summary>A debug build's account screen signs in to an account with a name and password; the
		/// name is kept on the device, the password is not.</summary>
		[Fact]
		public void SigningInWithANameAndPasswordKeepsTheNameButNotThePassword()
		{
			Configure(false);
			string config = Path.Combine(_resources, "game-config.json");
			// The account screen shows in debug builds.
			File.WriteAllText(config, File.ReadAllText(config).Replace("\"debug\": false", "\"debug\": true"));
			DynamicLoadingNGUI ui = StartClient();
			Assert.True(RunUntil(() => Shown(ui, "_startNewGameButton") && !Shown(ui, "_progressBarHolder")), "no new-game button");
			UICamera.Notify(Part(ui, "_startNewGameButton"), "OnClick", null);
			Assert.True(RunUntil(() => _scenes.Contains("settlement")), "settlement not requested");
			// The account also gets a name-and-password login, as adding one on the accounts server does.
			Account device = _servers.State.Accounts[0];
			_servers.State.Accounts.Add(new Account { MasterId = device.MasterId, AccountId = device.AccountId, Name = device.Name, InstanceId = device.InstanceId, Username = "ann", Password = "secret" });

			Restart();
			ui = StartClient();
			Assert.True(RunUntil(() => Shown(ui, "_continueWithManage") && !Shown(ui, "_continueOnlyOption")), "no account button");
			UICamera.Notify(Part(ui, "_accountButton"), "OnClick", null);
			LoginNGUI login = ui.transform.Find("_debugLoginArea").GetComponent<LoginNGUI>();
			Assert.True(RunUntil(() => login.gameObject.activeInHierarchy && !Shown(ui, "_accountManagementGO")), "no sign-in area");
			foreach (var (input, typed) in new[] { (login._username, "ann"), (login._password, "secret") })
			{
				input.text = "";
				UICamera.Notify(input.gameObject, "OnInput", typed);
			}
			login.Submit();
			Assert.True(RunUntil(() => _scenes.Contains("settlement")), "settlement not requested again");
			Assert.Equal("ann", PlayerPrefs.GetString("username"));
			Assert.False(PlayerPrefs.HasKey("password"));
		}

		[Fact]
		public void WithTheAccountsServerDownTheScreenShowsTheErrorAndItsRetryButtonReloadsTheScene()
		{
			Configure(true);
			DynamicLoadingNGUI ui = StartClient();
			Assert.True(RunUntil(() => Shown(ui, "_errorGroup") && !Shown(ui, "_progressBarHolder")), "no error shown");
			Assert.False(Shown(ui, "_accountManagementGO"));
			Assert.Equal("download_error_offline", ui.transform.Find("_errorTextDisplay").GetComponent<UILabel>().text);

			UICamera.Notify(Part(ui, "_restartButton"), "OnClick", null);
			Assert.True(RunUntil(() => _scenes.FindAll(n => n == "dynamicloading").Count == 2), "no reload");
		}

		public void Dispose()
		{
			_servers.Stop();
			EngineLoop.Reset();
			EngineLoop.LevelLoader = null;
			EngineLoop.Levels = new string[0];
			EngineLoop.ResourcesFolder = _savedFolder;
			ContextInstance.SetValue(null, _saved);
			Directory.Delete(_resources, true);
		}
	}
}
