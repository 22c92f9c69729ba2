// Stand-in for NGUI's Localization and UILocalize: language tables ("KEY = text" lines) loaded by name, the
// current language's text by key (the key itself when missing), and OnLocalize sent to the scene when the
// language changes.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInstance;

	readonly Dictionary<string, Dictionary<string, string>> mLanguages = new Dictionary<string, Dictionary<string, string>>();
	Dictionary<string, string> mTable = new Dictionary<string, string>();
	string mLanguage = "";

	/// <summary>Language the player chose himself (empty when none).</summary>
	public string userPickedLanguage = "";

	/// <summary>The scene's Localization, created (and kept across loads) when there is none.</summary>
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = Object.FindObjectOfType<Localization>();
				if (mInstance == null)
				{
					var go = new GameObject("_Localization");
					Object.DontDestroyOnLoad(go);
					mInstance = go.AddComponent<Localization>();
				}
			}
			return mInstance;
		}
	}

	public string GetCurrentLanguage() { return mLanguage; }

	/// <summary>Reads a language table: one "KEY = text" a line ("\n" in a text stands for a line break).
	/// Loading the current language again refreshes what is shown.</summary>
	public void Load(string language, byte[] bytes)
	{
		var table = new Dictionary<string, string>();
		foreach (string raw in Encoding.UTF8.GetString(bytes).Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			int eq = line.IndexOf('=');
			if (eq <= 0 || line.StartsWith("//")) continue;
			table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		mLanguages[language] = table;
		if (language == mLanguage) SetCurrentLanguage(language, false);
	}

	/// <summary>Makes a loaded language current (an unknown one leaves every key untranslated) and tells the
	/// scene (OnLocalize); reloadScene loads the current level again.</summary>
	public void SetCurrentLanguage(string language, bool reloadScene)
	{
		mLanguage = language ?? "";
		Dictionary<string, string> table;
		mTable = mLanguages.TryGetValue(mLanguage, out table) ? table : new Dictionary<string, string>();
		foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
			UICamera.Send(go, "OnLocalize", this);
		if (reloadScene) Application.LoadLevel(Application.loadedLevelName);
	}

	/// <summary>The current language's text for the key, or the key when it has none.</summary>
	public string GetKey(string key)
	{
		string text;
		return key != null && mTable.TryGetValue(key, out text) ? text : key;
	}
}

public class UILocalize : MonoBehaviour
{
	public string key;

	void OnLocalize(Localization loc) { Localize(); }

	void Start() { Localize(); }

	/// <summary>Puts the key's text on the object's label.</summary>
	public void Localize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(key)) label.text = Localization.instance.GetKey(key);
	}
}
