using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Sigil;

namespace Belvevik.Kotr.Services
{
	/// <summary>
	/// Keeps every known player's sigil (the string the server sends) and the player's own config,
	/// and hands sigil sprites to those who ask once the sigil atlas holds them. A request made
	/// before that waits until RenderSigils finds the sprite.
	/// </summary>
	public class SigilManager
	{
		public delegate void SigilReady(string userId, UIAtlas.Sprite sprite);
		public delegate void PlayerSigilChanged();

		public event PlayerSigilChanged OnPlayerSigilChanged;

		Dictionary<string, string> _serializedSigils = new Dictionary<string, string>();
		Dictionary<string, List<SigilReady>> _pendingRequests = new Dictionary<string, List<SigilReady>>();
		SigilConfig _playerConfig;
		UIAtlas _atlas;

		public bool DebugEnabled { get; set; }

		public bool IsPlayerSigilRenderingAvailable
		{
			get { return _atlas != null && _atlas.GetSprite(KotrContext.Instance.Model.Kingdom.UserId) != null; }
		}

		public UIAtlas GetAtlas()
		{
			return _atlas;
		}

		public bool HasSigilConfig(string userId)
		{
			return _serializedSigils.ContainsKey(userId);
		}

		public void UpdateSerializedSigil(string userId, string sigil)
		{
			_serializedSigils[userId] = sigil;
		}

		/// <summary>
		/// The player's sigil as last set, else as the server holds it, else the default for the
		/// player's id.
		/// </summary>
		public SigilConfig GetPlayerSigilConfig()
		{
			if (_playerConfig == null)
			{
				string serialized = HasPlayerCustomSigilConfig() ? SettlementService().GetOurSigilConfig() : SigilConfig.GenerateDefaultSigil(KotrContext.Instance.Model.Kingdom.UserId);
				_playerConfig = SigilConfigConverter.StringToSigilConfig(serialized);
			}
			return _playerConfig;
		}

		public bool HasPlayerCustomSigilConfig()
		{
			return SettlementService().IsSigilConfigured();
		}

		/// <summary>
		/// Takes the player's new sigil; with sendToServer the server is told too.
		/// </summary>
		public void SetPlayerSigilConfig(SigilConfig config, bool sendToServer)
		{
			_playerConfig = config;
			UpdateSerializedSigil(KotrContext.Instance.Model.Kingdom.UserId, config.ConfigAsString);
			if (sendToServer)
			{
				KotrContext.Instance.Dispatch(new UpdateSigilEvent(config.ConfigAsString));
			}
			if (OnPlayerSigilChanged != null)
			{
				OnPlayerSigilChanged();
			}
		}

		public void RequestSigil(string userId, SigilReady callback)
		{
			if (!_pendingRequests.ContainsKey(userId))
			{
				_pendingRequests[userId] = new List<SigilReady>();
			}
			_pendingRequests[userId].Add(callback);
			RenderSigils();
		}

		/// <summary>
		/// Answers every waiting request whose sprite the atlas now holds.
		/// </summary>
		public void RenderSigils()
		{
			if (_atlas == null)
			{
				return;
			}
			foreach (string userId in new List<string>(_pendingRequests.Keys))
			{
				UIAtlas.Sprite sprite = _atlas.GetSprite(userId);
				if (sprite == null)
				{
					continue;
				}
				List<SigilReady> callbacks = _pendingRequests[userId];
				_pendingRequests.Remove(userId);
				foreach (SigilReady callback in callbacks)
				{
					callback(userId, sprite);
				}
			}
		}

		public List<string> GetDebugOutput()
		{
			List<string> output = new List<string>();
			output.Add("Known sigils: " + _serializedSigils.Count + ", waiting requests: " + _pendingRequests.Count);
			foreach (string userId in _serializedSigils.Keys)
			{
				output.Add(userId + " = " + _serializedSigils[userId]);
			}
			return output;
		}

		static ISettlementService SettlementService()
		{
			return (ISettlementService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.SETTLEMENT_SERVICE);
		}
	}
}
