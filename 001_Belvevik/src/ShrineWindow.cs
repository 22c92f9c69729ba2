using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model.Buffs;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.StateManager.API;

/// <summary>
/// The window listing the realm's shrines; each ShrineWidget row asks for its shrine's data, shows
/// it on the map, and reads the shrine's buffs through the delegates below.
/// </summary>
public class ShrineWindow : MonoBehaviour, IUIManaged
{
	public delegate void ShrineDataReceived(string CID, ShrineInfo shrineInfo, KingdomInfo kingdomInfo, string userId, AllianceInfo allianceInfo);
	public delegate void ShrineDataCall(string CID, ShrineDataReceived callback);
	public delegate void ViewShrineOnMapCall(int index, ShrineInfo shrineInfo);
	public delegate List<Buff> ShrineBuffCall(ShrineInfo shrineInfo);

	public void InitUI(params object[] args)
	{
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
		gameObject.SetActive(true);
		if (callback != null)
		{
			callback(this);
		}
	}

	public void HideUI(OnAnimationCompleted callback)
	{
		gameObject.SetActive(false);
		if (callback != null)
		{
			callback(this);
		}
	}
}
