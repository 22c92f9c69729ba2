/*
 * Drops everything from the last dot onward, so "map/tile.png" gives "map/tile"; a path without a
 * dot is returned unchanged.
 */
using System;

namespace Belvevik.Kotr.Utility 
{
	public class PathUtils
	{
		public static string GetPathnameWithoutExtension(string path)
		{
			Utils.Assert(!(path == null));
			Utils.Assert(path.Length > 0);
			int lastDot = path.LastIndexOf('.');
			if (lastDot == -1)
			{
				return path;
			}
			
			return path.Substring(0, lastDot);
		}
	}
}
