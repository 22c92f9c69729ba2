using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Model.WorldMap;

/// <summary>
/// The realm tower's click area on the map. It keeps the tower's tiles as the grid reports them:
/// the gatehouse (wall) tiles in the order first seen, their holders' kingdom info, and the main
/// tower tile whose holder is the realm's king.
/// </summary>
public class RealmTowerClick : MonoBehaviour
{
	public List<Tile> Tiles = new List<Tile>();
	public Dictionary<MapPoint, KingdomInfo> Occupiers = new Dictionary<MapPoint, KingdomInfo>();
	public Tile _bigTowerTile;

	/// <summary>
	/// Adds a gatehouse tile, or replaces the stored one at the same place with the newer copy.
	/// </summary>
	public void AddWallTile(Tile tile)
	{
		int index = Tiles.FindIndex(t => t.Point == tile.Point);
		if (index >= 0)
		{
			Tiles[index] = tile;
		}
		else
		{
			Tiles.Add(tile);
		}
	}

	/// <summary>
	/// Stores the holder's info of a gatehouse; null info clears it.
	/// </summary>
	public void AddKingdomInfo(ConquerableTile tile, KingdomInfo info)
	{
		if (info == null)
		{
			Occupiers.Remove(tile.Point);
		}
		else
		{
			Occupiers[tile.Point] = info;
		}
	}

	public void SetTowerTile(ConquerableTile tile)
	{
		_bigTowerTile = tile;
	}

	/// <summary>
	/// The tower opens to the player once every held gatehouse is held by the player's alliance, or
	/// by the player alone when not in an alliance. Unheld gatehouses do not block it.
	/// </summary>
	public bool CanAttackTower()
	{
		foreach (Tile tile in Tiles)
		{
			ConquerableTile wall = tile as ConquerableTile;
			if (wall == null || wall.UserInfo == null || string.IsNullOrEmpty(wall.UserInfo.UserId))
			{
				continue;
			}
			if (DigitKingdomTile.ownAlliance != null && !DigitKingdomTile.ownAlliance.Members.Contains(wall.UserInfo.UserId))
			{
				return false;
			}
			if (DigitKingdomTile.ownAlliance == null && wall.UserInfo.UserId != DigitKingdomTile.ownKingdomId)
			{
				return false;
			}
		}
		return true;
	}

	public bool IsCurrentPlayerKing()
	{
		ConquerableTile tower = _bigTowerTile as ConquerableTile;
		return tower != null && tower.UserInfo != null && !string.IsNullOrEmpty(tower.UserInfo.UserId)
			&& tower.UserInfo.UserId == DigitKingdomTile.ownKingdomId;
	}
}
