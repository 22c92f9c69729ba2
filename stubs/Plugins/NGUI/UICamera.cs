// Stand-in for NGUI's UICamera (the plug-in's input camera): no touches are read; UICamera.Notify sends an
// event message (OnClick, OnPress, OnHover, OnSelect, OnInput...) to a GameObject the way a touch would,
// which is how a test clicks something: UICamera.Notify(go, "OnClick", null).
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>What the last touch hit (no raycasts are made: set by whoever simulates a touch).</summary>
	public static RaycastHit lastHit;

	/// <summary>Screen position of the last touch.</summary>
	public static Vector2 lastTouchPosition = Vector2.zero;

	/// <summary>Camera that sent the current event.</summary>
	public static Camera currentCamera;

	/// <summary>Sends an event message to go as a touch would: an object whose collider is disabled is not
	/// touchable and gets nothing.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null) return;
		Collider c = go.GetComponent<Collider>();
		if (c != null && !c.enabled) return;
		Send(go, funcName, obj);
	}

	/// <summary>Calls the method named funcName (no argument, or one the given obj fits) on every script of an
	/// active GameObject, as the engine's SendMessage does; a coroutine it returns is started.</summary>
	internal static void Send(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			MethodInfo m = FindHandler(mb.GetType(), funcName, obj);
			if (m == null) continue;
			try
			{
				object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { obj });
				if (result is IEnumerator routine) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}
	}

	static MethodInfo FindHandler(Type type, string name, object obj)
	{
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != name || m.IsGenericMethod) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) return m;
				if (ps.Length != 1) continue;
				Type pt = ps[0].ParameterType;
				if (obj == null ? !pt.IsValueType : pt.IsInstanceOfType(obj)) return m;
			}
		return null;
	}
}
