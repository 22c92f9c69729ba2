/*
 * Fills the kingdom column of an army marker's map panel. SetData stores the army's details and
 * decides whether the unit widget shows. RequestData then shows either the unknown-army
 * placeholder or the player info. For a perceived army with an attacker id, it chains two
 * requests: the kingdom info, then that kingdom's alliance info if it has one. Both paths end in
 * InfoReceived, which fills the player info and raises _dataReceived with this object. GetData
 * returns the last kingdom info, which is null until one has arrived.
 */
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;

/// <summary>
/// The main column of an army marker's info panel: the marching army's kingdom. An army not yet
/// perceived shows no name; the extra unit widget is shown when asked for.
/// </summary>
public class ArmyMarkerMainPanel : MonoBehaviour, IMapPanelColumn
{
	public enum ExtraInfoType
	{
		NONE,
		UNIT_WIDGET
	}

	[SerializeField]
	private MapPlayerInfo _playerInfo;
	[SerializeField]
	private GameObject _unknownArmy;
	[SerializeField]
	private GameObject _unitWidget;

	private string _attackerId;
	private bool _perceived;
	private KingdomInfo _kingdomInfo;
	private UIEventListener.VoidDelegate _dataReceived;

	public int CommanderId { get; private set; }
	public ExtraInfoType ExtraInfo { get; private set; }
	public MapBackgroundPanel MapPanel { get; set; }

	public void SetData(string attackerId, int commanderId, bool perceived, ExtraInfoType extraInfo)
	{
		_attackerId = attackerId;
		CommanderId = commanderId;
		_perceived = perceived;
		ExtraInfo = extraInfo;
		_unitWidget.SetActive(extraInfo == ExtraInfoType.UNIT_WIDGET);
	}

	public void ShowExtraInfo()
	{
		ExtraInfo = ExtraInfoType.UNIT_WIDGET;
		_unitWidget.SetActive(true);
	}

	public GameObject GetGameObject()
	{
		return gameObject;
	}

	/// <summary>
	/// Asks for the marching kingdom's info, then its alliance's; an army not yet perceived needs none.
	/// </summary>
	public void RequestData()
	{
		_unknownArmy.SetActive(!_perceived);
		_playerInfo.gameObject.SetActive(_perceived);
		// With nothing to request, listeners are still told at once, so they are never left
		// waiting.
		if (!_perceived || string.IsNullOrEmpty(_attackerId))
		{
			if (_dataReceived != null)
			{
				_dataReceived(gameObject);
			}
			return;
		}
		IInfoService<KingdomInfo> kingdomInfoService = (IInfoService<KingdomInfo>)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.KINGDOM_INFO_SERVICE);
		kingdomInfoService.Request(_attackerId, KingdomInfoReceived, false);
	}

	private void KingdomInfoReceived(string userId, KingdomInfo info)
	{
		if (info != null && !string.IsNullOrEmpty(info.Alliance))
		{
			IInfoService<AllianceInfo> allianceInfoService = (IInfoService<AllianceInfo>)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ALLIANCE_INFO_SERVICE);
			// The lambda captures userId and info, so InfoReceived gets the kingdom and its
			// alliance together. The alliance id it is passed is not used.
			allianceInfoService.Request(info.Alliance, (allianceId, alliance) => InfoReceived(userId, info, alliance), false);
			return;
		}
		// A null info, or a kingdom with no alliance, goes on with a null alliance so the callback
		// still fires.
		InfoReceived(userId, info, null);
	}

	private void InfoReceived(string userId, KingdomInfo info, AllianceInfo alliance)
	{
		_kingdomInfo = info;
		if (info != null)
		{
			// The last argument is true only when the army is not the player's own kingdom.
			_playerInfo.SetData(userId, info, alliance, userId != KotrContext.Instance.Model.Kingdom.UserId);
		}
		if (_dataReceived != null)
		{
			_dataReceived(gameObject);
		}
	}

	public void RegisterForDataReceived(UIEventListener.VoidDelegate callback)
	{
		// Removing first keeps each callback registered at most once. Registering the same one
		// twice still calls it once per event.
		_dataReceived -= callback;
		_dataReceived += callback;
	}

	public void UnregisterForDataReceived(UIEventListener.VoidDelegate callback)
	{
		_dataReceived -= callback;
	}

	public object GetData()
	{
		return _kingdomInfo;
	}
}
