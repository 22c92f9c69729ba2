using System.Collections.Generic;
using Belvevik.Shared.UI.API;
using UnityEngine;

/// <summary>
/// Keeps the mediated widgets found under a screen and creates or renews their mediators
/// together.
/// </summary>
public class CachedUIMediatorManager : MonoBehaviour
{
	private List<IMediatedWidget> _widgets = new List<IMediatedWidget>();

	public void InitWidgetList()
	{
		_widgets.Clear();
		_widgets.AddRange(GetComponentsInChildren<IMediatedWidget>(true));
	}

	public void CreateMediators()
	{
		foreach (IMediatedWidget widget in _widgets)
		{
			widget.InitWidgetMediator();
		}
	}

	/// <summary>
	/// Replaces each widget's mediator with a new one, dropping whatever the old ones held.
	/// </summary>
	public void ResetMediators()
	{
		foreach (IMediatedWidget widget in _widgets)
		{
			widget.DestroyWidgetMediator();
		}
		CreateMediators();
	}
}
