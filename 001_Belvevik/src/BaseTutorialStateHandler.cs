using System;
using Belvevik.Kotr.Services;
using UnityEngine;

/// <summary>
/// Puts a piece of the UI on the tutorial blackboard under FieldName (and AdditionalInfo, where
/// several share a field), so the tutorial can point its click marker at it and read its Value.
/// The owner fills the fields and then sets ReadyToRegister; the entry is there while the object is
/// enabled.
/// </summary>
public class BaseTutorialStateHandler : MonoBehaviour, ITutorialStateHandler
{
	[SerializeField] Vector2 _positionOffset;

	GameObject _attachedObject;
	bool _readyToRegister;
	bool _registered;

	public string FieldName { get; set; }

	public IComparable AdditionalInfo { get; set; }

	public virtual IComparable Value { get; set; }

	public GameObject AttachedObject
	{
		get { return _attachedObject != null ? _attachedObject : gameObject; }
		set { _attachedObject = value; }
	}

	public Vector2 PositionOffset
	{
		get { return _positionOffset; }
	}

	/// <summary>
	/// Setting it true registers the handler again, so a changed FieldName or AdditionalInfo is
	/// taken up.
	/// </summary>
	public bool ReadyToRegister
	{
		get { return _readyToRegister; }
		set
		{
			_readyToRegister = value;
			Unregister();
			if (_readyToRegister && gameObject.activeInHierarchy)
			{
				Register();
			}
		}
	}

	void OnEnable()
	{
		if (_readyToRegister)
		{
			Register();
		}
	}

	void OnDisable()
	{
		Unregister();
	}

	void Register()
	{
		if (!_registered)
		{
			ClientSingleton.Instance.TutorialManager.RegisterTutorialStateHandler(this, false);
			_registered = true;
		}
	}

	void Unregister()
	{
		if (_registered && ClientSingleton.Instance != null)
		{
			ClientSingleton.Instance.TutorialManager.UnregisterTutorialStateHandler(this);
		}
		_registered = false;
	}
}
