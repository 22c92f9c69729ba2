using System;
using System.Globalization;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;

namespace Belvevik.Shared.Utility.Locale
{
	/// <summary>
	/// Localised text, numbers and durations. Keys are looked up in the current language of NGUI's
	/// Localization; a key it does not know comes back unchanged. The string and int extension
	/// calls ("key".Localize(), n.LocalizeNumber()) go through the same methods.
	/// </summary>
	public static class L10NUtils
	{
		private const string NUMBER_SEPARATOR = ",";

		public static string Localize(this string key)
		{
			return Localization.instance.GetKey(key);
		}

		/// <summary>
		/// Whole number with thousands separators, e.g. 12345 gives "12,345".
		/// </summary>
		public static string LocalizeNumber(this int number)
		{
			return LocalizeNumber((long)number);
		}

		public static string LocalizeNumber(this long number)
		{
			return number.ToString("#,0", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Undoes LocalizeNumber's separators so the text can be parsed, e.g. "12,345" gives "12345".
		/// </summary>
		public static string RemoveNumberSeparaters(string number)
		{
			return number.Replace(NUMBER_SEPARATOR, string.Empty);
		}

		/// <summary>
		/// Duration in milliseconds as hours:minutes:seconds, e.g. 3723000 gives "01:02:03".
		/// Negative durations show as zero.
		/// </summary>
		public static string LocalizeTime(long milliseconds)
		{
			TimeSpan span = TimeSpan.FromMilliseconds(Math.Max(0, milliseconds));
			return string.Format("{0:D2}:{1:D2}:{2:D2}", (long)span.TotalHours, span.Minutes, span.Seconds);
		}

		/// <summary>
		/// Duration in milliseconds as its two largest units, e.g. "2d 3h", "3h 4m" or "4m 5s".
		/// </summary>
		public static string LocalizeTimeToTwoDegrees(long milliseconds)
		{
			TimeSpan span = TimeSpan.FromMilliseconds(Math.Max(0, milliseconds));
			if (span.Days > 0)
			{
				return string.Format("{0}d {1}h", span.Days, span.Hours);
			}
			if (span.Hours > 0)
			{
				return string.Format("{0}h {1}m", span.Hours, span.Minutes);
			}
			return string.Format("{0}m {1}s", span.Minutes, span.Seconds);
		}

		/// <summary>
		/// Duration in milliseconds in every unit from its largest down to seconds, e.g.
		/// "1d 2h 3m 4s" or "3m 4s".
		/// </summary>
		public static string LocalizeTimeToSpans(long milliseconds)
		{
			TimeSpan span = TimeSpan.FromMilliseconds(Math.Max(0, milliseconds));
			if (span.Days > 0)
			{
				return string.Format("{0}d {1}h {2}m {3}s", span.Days, span.Hours, span.Minutes, span.Seconds);
			}
			if (span.Hours > 0)
			{
				return string.Format("{0}h {1}m {2}s", span.Hours, span.Minutes, span.Seconds);
			}
			return string.Format("{0}m {1}s", span.Minutes, span.Seconds);
		}

		/// <summary>
		/// Duration in milliseconds as whole minutes, e.g. 125000 gives "2m".
		/// </summary>
		public static string LocalizeTimeMinutes(long milliseconds)
		{
			return string.Format("{0}m", Math.Max(0, milliseconds) / 60000);
		}

		/// <summary>
		/// Duration in milliseconds in days from a day on ("3d 4h"), else as hours:minutes:seconds.
		/// </summary>
		public static string LocalizeTimePretty(long milliseconds)
		{
			return milliseconds >= 86400000 ? LocalizeTimeToTwoDegrees(milliseconds) : LocalizeTime(milliseconds);
		}

		/// <summary>
		/// A server time as the player's local date and time, e.g. "2014-03-01 17:05".
		/// </summary>
		public static string LocalizeTimestamp(CustomDateTime serverTime)
		{
			return new DateTime(ServerSync.ServerToLocal(serverTime).Ticks).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A number shortened to thousands or millions, e.g. 950 gives "950", 12345 gives "12.3K" and
		/// 2500000 gives "2.5M".
		/// </summary>
		public static string LocalizeNumberToThousands(int number)
		{
			if (Math.Abs(number) >= 1000000)
			{
				return (number / 1000000f).ToString("0.#", CultureInfo.InvariantCulture) + "M";
			}
			if (Math.Abs(number) >= 1000)
			{
				return (number / 1000f).ToString("0.#", CultureInfo.InvariantCulture) + "K";
			}
			return LocalizeNumber(number);
		}

		/// <summary>
		/// A price with two decimals and its currency code, e.g. "4.99 USD".
		/// </summary>
		public static string LocalizeMoney(double price, string currency)
		{
			return price.ToString("0.00", CultureInfo.InvariantCulture) + " " + currency;
		}

		/// <summary>
		/// Two-letter code of the current language (English gives "en", German "de").
		/// </summary>
		public static string GetCurrentLanguageCode()
		{
			string language = Localization.instance.GetCurrentLanguage();
			return language == "German" ? "de" : language == "English" ? "en" : language.Substring(0, 2).ToLowerInvariant();
		}

		/// <summary>
		/// Text in upper case for the game's fonts.
		/// </summary>
		public static string ToUpperDigit(this string text)
		{
			return text.ToUpperInvariant();
		}
	}
}
