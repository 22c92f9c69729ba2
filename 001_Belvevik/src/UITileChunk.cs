using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;

/// <summary>
/// A square block of the map holding the interactive tiles drawn in it. TopLeft is inclusive and
/// BottomRight exclusive. A tile is found by its current position, so a kingdom tile that moves
/// within the chunk is still found.
/// </summary>
public class UITileChunk
{
	private List<DigitBaseTile> _tiles = new List<DigitBaseTile>();

	public MapPoint TopLeft { get; private set; }
	public MapPoint BottomRight { get; private set; }
	public bool ShouldRender { get; set; }

	public List<DigitBaseTile> Tiles
	{
		get { return _tiles; }
	}

	public void SetMapPoints(int left, int top, int right, int bottom)
	{
		TopLeft = new MapPoint(left, top);
		BottomRight = new MapPoint(right, bottom);
	}

	public DigitBaseTile GetTile(MapPoint point)
	{
		foreach (DigitBaseTile tile in _tiles)
		{
			if (tile.TilePosition == point)
			{
				return tile;
			}
		}
		return null;
	}

	public void AddTile(DigitBaseTile tile)
	{
		if (!_tiles.Contains(tile))
		{
			_tiles.Add(tile);
		}
	}

	public void RemoveTile(DigitBaseTile tile)
	{
		_tiles.Remove(tile);
	}

	/// <summary>
	/// Drops the tiles whose drawing failed, so they are built again the next time the chunk fills.
	/// </summary>
	public void ProcessErrorTiles()
	{
		_tiles.RemoveAll(tile => tile.HasError);
	}
}
