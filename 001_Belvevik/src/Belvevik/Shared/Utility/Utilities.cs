using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;

namespace Belvevik.Shared.Utility
{
	/// <summary>
	/// Helpers shared by the client's screens: prefabs, alerts, sprites, colours, district ids and
	/// small maths.
	/// </summary>
	public static class Utilities
	{
		public const string DISTRICT_KEEP = "KEEP";
		public const string DISTRICT_CIVIC = "CIVIC";
		public const string DISTRICT_FOOD_PRODUCTION = "FOOD_PRODUCTION";
		public const string DISTRICT_ORE_PRODUCTION = "ORE_PRODUCTION";
		public const string DISTRICT_STONE_PRODUCTION = "STONE_PRODUCTION";
		public const string DISTRICT_TIMBER_PRODUCTION = "TIMBER_PRODUCTION";

		public static readonly Color KOTR_Red_Color = new Color(0.8f, 0.13f, 0.13f);
		public static readonly Color KOTR_Grey_Color = new Color(0.5f, 0.5f, 0.5f);
		public static readonly Color KOTR_Yellow_Color = new Color(1f, 0.8f, 0.2f);
		public static readonly Color DisabledTextColor = new Color(0.4f, 0.4f, 0.4f);
		public static readonly Color KOTR_Green_Color = new Color(0.2f, 0.7f, 0.2f);
		public static readonly Color KOTR_Blue_Color = new Color(0.2f, 0.45f, 0.85f);
		public static readonly Color KOTR_LightGrey_Color = new Color(0.75f, 0.75f, 0.75f);
		public static readonly Color KOTR_Light_Grey_For_Attack_Screen = new Color(0.82f, 0.82f, 0.82f);
		public static readonly Color KOTR_Red_Color_On_Light = new Color(0.65f, 0.05f, 0.05f);
		public static readonly Color KOTR_WhiteHalfOpacity_Color = new Color(1f, 1f, 1f, 0.5f);
		public static readonly Color KOTR_Transparent_Color = new Color(1f, 1f, 1f, 0f);
		public static readonly Color KOTR_Alliance_Own_Color = new Color(0.25f, 0.6f, 1f);
		public static readonly Color KOTR_Alliance_Other_Color = new Color(1f, 0.55f, 0.1f);
		public static readonly Color KOTR_Alliance_OnBlack_Own_Color = new Color(0.45f, 0.75f, 1f);
		public static readonly Color KOTR_Alliance_OnBlack_Other_Color = new Color(1f, 0.7f, 0.35f);
		public static readonly Color KOTR_CommanderXP = new Color(0.55f, 0.3f, 0.85f);
		public static readonly Color KOTR_ArmySize_Decrease = KOTR_Red_Color;
		public static readonly Color CompleteGreenColor = new Color(0.3f, 0.85f, 0.3f);
		public static readonly Color KOTR_SILVER_Color = new Color(0.8f, 0.8f, 0.85f);
		public static readonly Color KOTR_FOOD_Color = new Color(0.9f, 0.75f, 0.2f);
		public static readonly Color KOTR_STONE_Color = new Color(0.6f, 0.6f, 0.6f);
		public static readonly Color KOTR_TIMBER_Color = new Color(0.6f, 0.4f, 0.2f);
		public static readonly Color KOTR_ORE_Color = new Color(0.45f, 0.55f, 0.7f);

		/// <summary>
		/// Colours of army paths on the world map, by what the army is doing and who can see it.
		/// </summary>
		public static readonly Color DefaultPathColor = Color.white;
		public static readonly Color TravellingPathColor = new Color(0.3f, 0.8f, 0.3f);
		public static readonly Color AttackingPathColor = new Color(0.85f, 0.15f, 0.15f);
		public static readonly Color ReturningPathColor = new Color(0.3f, 0.55f, 0.9f);
		public static readonly Color StationedPathColor = new Color(0.9f, 0.8f, 0.2f);
		public static readonly Color PublicPathColor = new Color(0.7f, 0.7f, 0.7f);
		public static readonly Color HiddenPublicPathColor = new Color(0.7f, 0.7f, 0.7f, 0.4f);
		public static readonly Color IncomingDetectedPathColor = new Color(1f, 0.3f, 0.1f);
		public static readonly Color IncomingUndetectedPathColor = new Color(1f, 0.3f, 0.1f, 0.4f);
		public static readonly Color PassingWatchTowerPathColor = new Color(1f, 0.6f, 0.2f);

		/// <summary>
		/// NGUI colour codes for label text; COLOR_End closes the last one opened.
		/// </summary>
		public const string COLOR_End = "[-]";
		public const string COLOR_White = "[ffffff]";
		public const string COLOR_Red = "[ff0000]";
		public const string COLOR_Grey = "[808080]";
		public const string COLOR_KOTR_Green = "[33b333]";
		public const string COLOR_KOTR_Red = "[cc2121]";
		public const string COLOR_KOTR_Yellow = "[ffcc33]";
		public const string COLOR_KOTR_Grey = "[808080]";
		public const string COLOR_CompleteGreen = "[4dd94d]";
		public const string COLOR_Alliance_own = "[4099ff]";
		public const string COLOR_Alliance_other = "[ff8c1a]";

		/// <summary>
		/// The districts a PVE battle report names as plundered, one per resource.
		/// </summary>
		public const string PVE_SILVER = DISTRICT_CIVIC;
		public const string PVE_FOOD = DISTRICT_FOOD_PRODUCTION;
		public const string PVE_ORE = DISTRICT_ORE_PRODUCTION;
		public const string PVE_STONE = DISTRICT_STONE_PRODUCTION;
		public const string PVE_TIMBER = DISTRICT_TIMBER_PRODUCTION;

		public const string WATCHTOWER_UPGRADE_LVL_PREFIX = "WATCHTOWER_";

		/// <summary>
		/// Height in pixels the UI is laid out for.
		/// </summary>
		private const float UI_DESIGN_HEIGHT = 640f;

		/// <summary>
		/// Logs an error when condition is false; the caller carries on.
		/// </summary>
		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Debug.LogError("Assertion failed");
			}
		}

		public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
		{
			if (value.CompareTo(min) < 0)
			{
				return min;
			}
			if (value.CompareTo(max) > 0)
			{
				return max;
			}
			return value;
		}

		/// <summary>
		/// Maps value from the range [inMin, inMax] onto [outMin, outMax], e.g. 5 in 0..10 onto
		/// 0..1 gives 0.5.
		/// </summary>
		public static float LinearMap(float value, float inMin, float inMax, float outMin, float outMax)
		{
			return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
		}

		public static float RoundFloatNormal(float value)
		{
			return (float)Math.Round(value, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// UI units per screen pixel.
		/// </summary>
		public static float GetInputScale()
		{
			return Screen.height > 0 ? UI_DESIGN_HEIGHT / Screen.height : 1f;
		}

		/// <summary>
		/// Byte count as text, e.g. 1536 gives "1.5 KB".
		/// </summary>
		public static string FormatMemoryUsage(int bytes)
		{
			if (bytes >= 1024 * 1024)
			{
				return (bytes / (1024f * 1024f)).ToString("0.##") + " MB";
			}
			if (bytes >= 1024)
			{
				return (bytes / 1024f).ToString("0.##") + " KB";
			}
			return bytes + " B";
		}

		/// <summary>
		/// Keeps letters, digits, spaces, dots, dashes and underscores.
		/// </summary>
		public static string RemoveSpecialCharacters(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in text)
			{
				if (char.IsLetterOrDigit(c) || c == ' ' || c == '.' || c == '-' || c == '_')
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Creates the prefab of that name, under parent when one is given; resetTransform puts it
		/// at the parent's origin with scale one.
		/// </summary>
		public static GameObject InstantiatePrefab(string prefabName, GameObject parent = null, bool resetTransform = false)
		{
			GameObject prefab = ClientSingleton.Instance.AssetBundleManager.ResourcesLoad(prefabName) as GameObject;
			return InstantiatePrefab(prefab, parent, resetTransform);
		}

		/// <summary>
		/// Creates a copy of the prefab, placed as InstantiatePrefab by name does.
		/// </summary>
		public static GameObject InstantiatePrefab(GameObject prefab, GameObject parent, bool resetTransform)
		{
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
			}
			if (resetTransform)
			{
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;
			}
			return go;
		}

		public static void DestroyChildren(GameObject parent)
		{
			foreach (Transform child in parent.transform)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}

		public static void ChangeSprite(this UISprite sprite, string spriteName)
		{
			sprite.spriteName = spriteName;
		}

		/// <summary>
		/// Scales the crest sprite to the given height, keeping its width in proportion.
		/// </summary>
		public static void ScaleCrest(UISprite sprite, float height)
		{
			Vector3 scale = sprite.transform.localScale;
			if (scale.y != 0f)
			{
				sprite.transform.localScale = new Vector3(scale.x * height / scale.y, height, scale.z);
			}
		}

		/// <summary>
		/// The screen's size in the units the UI is laid out in (the design height), not in pixels.
		/// </summary>
		public static Vector2 GetNonRetinaScreenSize()
		{
			return new Vector2(Screen.width, Screen.height) * GetInputScale();
		}

		/// <summary>
		/// Drag momentum is scaled like input, so a flick travels as far on any screen.
		/// </summary>
		public static float GetMomentumScale()
		{
			return GetInputScale();
		}

		public static float Round(this float value)
		{
			return Mathf.Round(value);
		}

		public static bool InMobileRuntime()
		{
			return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
		}

		/// <summary>
		/// The commanders platform this client runs on: its own store's plus the cross-platform ones.
		/// </summary>
		public static CommanderSpec.Platform GetCurrentPlatformMask()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
					return CommanderSpec.Platform.CROSS | CommanderSpec.Platform.IOS;
				case RuntimePlatform.Android:
					return CommanderSpec.Platform.CROSS | CommanderSpec.Platform.ANDROID;
				default:
					return CommanderSpec.Platform.ALL;
			}
		}

		/// <summary>
		/// Server texts may name the store as {store}; it becomes this platform's store name.
		/// </summary>
		public static string ProcessPlatformString(string text)
		{
			string store = Application.platform == RuntimePlatform.IPhonePlayer ? "App Store" : "Google Play";
			return text == null ? null : text.Replace("{store}", store);
		}

		public static string GetAccountId()
		{
			return KotrContext.Instance.Model.Kingdom.UserId;
		}

		public static Color GetResourceColor(ResourceTypes type)
		{
			switch (type)
			{
				case ResourceTypes.FOOD:
					return KOTR_FOOD_Color;
				case ResourceTypes.ORE:
					return KOTR_ORE_Color;
				case ResourceTypes.STONE:
					return KOTR_STONE_Color;
				case ResourceTypes.TIMBER:
					return KOTR_TIMBER_Color;
				case ResourceTypes.SILVER:
					return KOTR_SILVER_Color;
				default:
					return Color.white;
			}
		}

		/// <summary>
		/// Splits the new list against the old one: what is only in the new one is added, what is
		/// only in the old one is removed, and what is in both is unchanged.
		/// </summary>
		public static void CreateDiffLists<T>(List<T> newList, List<T> oldList, out List<T> added, out List<T> removed, out List<T> unchanged)
		{
			added = new List<T>();
			removed = new List<T>();
			unchanged = new List<T>();
			foreach (T item in newList)
			{
				if (oldList.Contains(item))
				{
					unchanged.Add(item);
				}
				else
				{
					added.Add(item);
				}
			}
			foreach (T item in oldList)
			{
				if (!newList.Contains(item))
				{
					removed.Add(item);
				}
			}
		}

		/// <summary>
		/// Calls the handler when the scene's background (the object tagged BackgroundTouch) is
		/// tapped.
		/// </summary>
		public static void RegisterBackgroundTouchClickHandler(Action handler)
		{
			GameObject background = GameObject.FindWithTag("BackgroundTouch");
			if (background != null)
			{
				UIEventListener.Get(background).onClick += delegate(GameObject go) { handler(); };
			}
		}

		/// <summary>
		/// Shows the shared pop-up with a text input; callback receives the button pressed and the
		/// text entered.
		/// </summary>
		public static void ShowInputAlert(string title, string body, string placeholder, int maxLength, bool noSpaces, InputAlert.InputAlertDismissedCallBack callback)
		{
			IUIStateManager stateManager = ClientSingleton.Instance.UIStateManager;
			stateManager.ShowUI(stateManager.InstantiateUI("InputAlert", body, title, placeholder, callback, maxLength, noSpaces));
		}

		/// <summary>
		/// Shows the shared Alert pop-up; callback receives the button pressed.
		/// </summary>
		public static void ShowAlert(Alert.AlertType type, string title, string body, Alert.AlertDismissedCallBack callback = null)
		{
			IUIStateManager stateManager = ClientSingleton.Instance.UIStateManager;
			stateManager.ShowUI(stateManager.InstantiateUI("Alert", body, title, (int)type, callback));
		}
	}
}
