/*
 * Message-only exception that WatchTowerMediator throws when no further watchtower upgrade exists.
 */
namespace Belvevik.Kotr.View.WorldMap.Mediators
{
	using System;

	public class UpgradeInvalidException : Exception
	{
		public UpgradeInvalidException(string message)
		: base(message)
		{
		}
	}
}
