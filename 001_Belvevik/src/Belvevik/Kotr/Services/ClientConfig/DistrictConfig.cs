/*
 * Describes one district by its name, its flag position and its flag_building string. FromJson
 * reads name, flag_x, flag_y and flag_building from a JSON node and checks each with
 * Utilities.Assert.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
namespace Belvevik.Kotr.Services.ClientConfig
{
	public class DistrictConfig
	{
		protected string _name;
		public DistrictConfig(string name, Vector2 flagPosition, string flagBuilding)
		{
			_name = name;
			this.FlagPosition = flagPosition;
			this.FlagBuilding = flagBuilding;
		}

		public string Name
		{
			get { return _name; }
		}
		public Vector2 FlagPosition { get; protected set; }
		public string FlagBuilding { get; protected set; }

		public static DistrictConfig FromJson(JsonNode json)
		{
			string name = json.GetField("name").str;
			Utilities.Assert(name != null);
			Utilities.Assert(json.HasField("flag_x"));
			float fx = json.GetField("flag_x").f;
			Utilities.Assert(json.HasField("flag_y"));
			float fy = json.GetField("flag_y").f;
			// The two floats combine into FlagPosition, so flag_x 3.5 and flag_y 7 give (3.5, 7).
			Vector2 flagx = new Vector2(fx, fy);
			Utilities.Assert(json.HasField("flag_building"));
			string flagBuild = json.GetField("flag_building").str;
			return new DistrictConfig(name, flagx, flagBuild);
		}
	}
}
