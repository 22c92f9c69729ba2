/*
 * Base for world map radial menus. It holds the sprite names that subclasses use for segment icons
 * and sets up the centre crest for a settlement owner.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.WorldMap;
using UnityEngine;

public abstract class WorldMapRadialMenu : RadialMenu, IRadialMenu, IWorldMapRadialMenu
{
	protected const string ATTACK_ICON = "icons_20px_attack";
	protected const string SCOUT_ICON = "icon_20px_scout";
	protected const string BOOKMARK_ICON = "icons_20px_bookmark";
	protected const string SHIELD_ICON = "icons_20px_shield";
	protected const string WATCHTOWER_ICON = "icons_20px_watchtower";
	protected const string MOVEKINGDOM_ICON = "icons_20px_move";
	protected const string MAIL_ICON = "icons_20px_mail";
	protected const string SETTLMENT_ICON = "icons_20px_settlement";
	protected const string DUMMY_ICON = "";
	protected const string ALLIANCE_CREATE_ICON = "alliance_create";
	protected const string ALLIANCE_LEAVE_ICON = "alliance_leave";
	protected const string ALLIANCE_JOIN_ICON = "alliance_join";
	protected const string ALLIANCE_DECIDE_ICON = "alliance_decision";
	/// <summary>
	/// Shares its sprite name with ALLIANCE_LEAVE_ICON.
	/// </summary>
	protected const string ALLIANCE_KICK_ICON = "alliance_leave";

	/// <summary>
	/// Owner id of the crest last set by SetSettlementCrest.
	/// </summary>
	string _sigilUserID;

	public void SetSettlementCrest(string userID, string kingdomName)
	{
		_sigilUserID = userID;
		
		// The centre icon is activated before its SigilSpriteController is set up with the owner's
		// id and kingdom name.
		_centerIcon.gameObject.SetActive(true);
		_centerIcon.GetComponent<SigilSpriteController>().SetupSigilOwner(userID, kingdomName, true);
	}

	public void ReleaseSettlementCrest()
	{
		
	}
}
