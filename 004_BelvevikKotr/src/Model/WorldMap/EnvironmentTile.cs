/*
 * Builds an environment tile from a JSON node, with a variation number and a decoration string,
 * and answers true to IsEnvironment.
 */
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;

using UnityEngine;

namespace Belvevik.Kotr.Model.WorldMap {
public class EnvironmentTile : Tile {
    private int _variation;
    private string _decoration;
    public EnvironmentTile(string id, int x, int y, int variation, string decoration) : base(id,x,y) {
        Utils.Assert(decoration != null);

        _variation = variation;
        _decoration = decoration;
    }

    public int Variation { get { return _variation; } }

    /// <summary>
    /// Every field is optional: missing ones fall back to variation 0, id "M" and an empty
    /// decoration, so the constructor's non-null assertion holds.
    /// </summary>
    public static EnvironmentTile FromJson(int x, int y, JsonNode json) {
        int variation = 0;
        string id = "M";
        string decoration = "";

        if (json.HasField("variation")) {
            // Variation arrives as a string, so int.Parse throws on non-numeric text.
            variation = int.Parse(json["variation"].str);
        }

        if (json.HasField("type_id")) { 
            id = json["type_id"].str;
        }

        if (json.HasField("decoration")) {
            decoration = json["decoration"].str;
        }

        return new EnvironmentTile(id,x,y,variation,decoration);
    }

    public override bool IsEnvironment() {
        return true;
    }
}   
}
