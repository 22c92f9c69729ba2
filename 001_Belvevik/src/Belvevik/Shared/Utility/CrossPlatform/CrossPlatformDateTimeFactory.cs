/*
 * Creates CustomDateTime values from System.DateTime and formats stored ticks as UTC or local
 * text.
 */
using System;
using Belvevik.Kotr.Utility.CrossPlatform;
using Belvevik.Kotr.Utility;

namespace Belvevik.Shared.Utility.CrossPlatform
{
	using UnityDateTime=System.DateTime;

	/// <summary>
	/// CrossPlatformFactory
	///
	/// Provides CrossPlatformDateTime objects.
	/// </summary>
	public class CrossPlatformDateTimeFactory : IDateTimeFactory
	{
		public CrossPlatformDateTimeFactory () {}

		#region ICrossPlatformDateTimeFactory implementation

		public CustomDateTime Parse (string str)
		{
			// DateTime.Parse uses the current culture and throws FormatException on text it cannot
			// parse.
			return new CustomDateTime(UnityDateTime.Parse(str));
		}

		public CustomDateTime UtcNow {
			get {
				return new CustomDateTime(UnityDateTime.UtcNow);
			}
		}

		public string LocalizedTimestamp(CustomDateTime time) {
			// The ticks are always read as UTC before being converted to local time, so the result
			// depends on the device's time zone.
			return new UnityDateTime(time.Ticks, DateTimeKind.Utc).ToLocalTime().ToString();
		}

		public string UtcTimestamp(CustomDateTime time) {
			return new UnityDateTime(time.Ticks, DateTimeKind.Utc).ToString();
		}
		#endregion
	}
}
