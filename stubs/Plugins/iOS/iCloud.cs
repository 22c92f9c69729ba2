// Stand-in for the iOS native plug-ins (iCloudManager with iCloudData, IOSNative): iCloud is unavailable, so
// nothing is stored and no data is ever returned; a native message box is written to the log instead.
using UnityEngine;

public class iCloudManager
{
	static readonly iCloudManager s_instance = new iCloudManager();

	public static iCloudManager instance { get { return s_instance; } }

	/// <summary>No iCloud: no data is returned for the key.</summary>
	public void requestDataForKey(string key) { }

	/// <summary>No iCloud: the value is not stored.</summary>
	public void setString(string key, string value) { }
}

/// <summary>A value read from iCloud under a key.</summary>
public class iCloudData
{
	public iCloudData(string key, string value)
	{
		this.key = key;
		this.value = value;
	}

	public string key { get; private set; }
	string value;

	public bool IsEmpty { get { return string.IsNullOrEmpty(value); } }
}

public static class IOSNative
{
	public static void showMessage(string title, string message)
	{
		Debug.Log("[" + title + "] " + message);
	}
}
