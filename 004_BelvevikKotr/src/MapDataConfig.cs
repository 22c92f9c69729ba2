/*
 * Builds a map size configuration from a JSON node through FromJson, which reads the integer
 * fields world_size, region_size, chunk_size and tile_size into the matching properties.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Api;

public class MapDataConfig
{
	//
	//  This is holding the info from the gateway for the reducing regions etc
	// 
	public MapDataConfig() { }

	protected int WorldSize
	{
		set { _worldSize = value; }
	}
	int _worldSize;

	/// <summary>
	/// Only RegionSize and ChunkSize can be read from outside; all four sizes are filled by
	/// FromJson.
	/// </summary>
	public int RegionSize { get; protected set; }
	public int ChunkSize { get; protected set; }

	protected int TileSize
	{
		set { _tileSize = value; }
	}
	int _tileSize;

	public static MapDataConfig FromJson(JsonNode json)
	{
		MapDataConfig mapConfig = new MapDataConfig();

		mapConfig.WorldSize = json["world_size"].i;
		mapConfig.RegionSize = json["region_size"].i;
		mapConfig.ChunkSize = json["chunk_size"].i;
		mapConfig.TileSize = json["tile_size"].i;

		return mapConfig;
	}
}
