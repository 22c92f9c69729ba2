using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Belvevik.Kotr.Utility
{
	public class Utils
	{
		public static bool InFlashRuntime()
		{
			return Application.platform == RuntimePlatform.FlashPlayer;
		}

		/// <summary>
		/// Stops the caller when a condition it relies on does not hold.
		/// </summary>
		public static void Assert(bool condition)
		{
			if (!condition)
			{
				throw new Exception("Assertion failed");
			}
		}

		public static float Clamp01(float value)
		{
			return Mathf.Clamp01(value);
		}

		/// <summary>
		/// Gold to finish the remaining time at the given cost per minute, rounded up; nothing once
		/// no time is left. For example, 90 s at 2 per minute costs 3.
		/// </summary>
		public static int GetSpeedupCost(int secondsLeft, float costPerMinute)
		{
			if (secondsLeft <= 0)
			{
				return 0;
			}
			return Mathf.CeilToInt(secondsLeft / 60f * costPerMinute);
		}

		/// <summary>
		/// Silver is paid per started minute, so 61 s at 10 per minute costs 20.
		/// </summary>
		public static int GetSilverSpeedupCost(int secondsLeft, float costPerMinute)
		{
			if (secondsLeft <= 0)
			{
				return 0;
			}
			return Mathf.CeilToInt(Mathf.CeilToInt(secondsLeft / 60f) * costPerMinute);
		}

		/// <summary>
		/// Form encoding, "key=value" pairs joined with '&amp;', keys and values escaped.
		/// </summary>
		public static string GetUrlEncodedString(Dictionary<string, string> values)
		{
			StringBuilder builder = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in values)
			{
				if (builder.Length > 0)
				{
					builder.Append('&');
				}
				builder.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value ?? string.Empty));
			}
			return builder.ToString();
		}
	}
}
