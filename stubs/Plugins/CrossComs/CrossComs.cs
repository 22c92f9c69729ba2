// Stand-in for the device's native side (CrossComs, Android and iOS: store, partner ids, sign-in tokens,
// local notifications): there is no device here, so queries answer empty or false and requests do nothing.
public static class CrossComs
{
	public static string GetPrivetorNaid()
	{
		return string.Empty;
	}

	public static string GetAndroidGooglePlusToken(string userName, object apiClient, bool retry)
	{
		return string.Empty;
	}

	public static string GetRetriedToken()
	{
		return string.Empty;
	}

	public static bool CheckIfUserInteractionRequired()
	{
		return false;
	}

	public static bool CheckIfAuthCodeIntentReturned()
	{
		return false;
	}

	public static void NotifyNanigansTutorialComplete()
	{
	}

	public static void GoToAppStore()
	{
	}

	public static void SetBadgeCount(int count)
	{
	}

	public static void CreateLocalNotification(string title, string body, string sound, string id, long delayMillis)
	{
	}

	public static void ClearLocalNotificationsPending()
	{
	}

	public static void ScheduleNotification(string body, int badge, string action, string id, int delaySeconds)
	{
	}

	public static void RateApp()
	{
	}

	public static void LogSaleAdx(string price, string currency)
	{
	}

	public static string GetCarrierName()
	{
		return string.Empty;
	}

	public static bool IsWelvodexDebugMode()
	{
		return false;
	}

	public static string GetUserLanguageForPayment()
	{
		return string.Empty;
	}

	public static string GetUserCountryForPayment()
	{
		return string.Empty;
	}

	public static string GetPrivetorUserId()
	{
		return string.Empty;
	}

	public static string GetPrivetorUserDeviceId()
	{
		return string.Empty;
	}

	public static string GetPrivetorDateJoined()
	{
		return string.Empty;
	}

	public static string GetPrivetorCountryCode()
	{
		return string.Empty;
	}
}
