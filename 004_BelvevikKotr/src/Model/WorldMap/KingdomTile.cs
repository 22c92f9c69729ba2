/*
 * Builds a kingdom tile from JSON, recording the owning user's ID; the constructor is private, so
 * FromJson, with the fixed id "K", is the only way in.
 */
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;

using UnityEngine;

namespace Belvevik.Kotr.Model.WorldMap {
public class KingdomTile : Tile {
    private KingdomTile(string id, int x, int y, string userId ) : base(id,x,y) {
        UserId = userId;
    }

    /// <summary>
    /// Point's kingdom's user ID.
    /// </summary>
    public string UserId { get; protected set; }

    public static KingdomTile FromJson(int x, int y, JsonNode json) {
        string id = "K";
        string userId = json["user_id"].str;
        return new KingdomTile(id,x,y,userId);
    }

    public override bool IsKingdom() {
        return true;
    }
}
}
