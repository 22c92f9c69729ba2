/*
 * Shows rotating localized hints while an object named "SpinnerGroup" is active. Start shuffles
 * the keys once. Update starts ChangeText when the spinner is active and the label is hidden;
 * ChangeText shows the label and background and then cycles through the keys every
 * _timeBetweenHints seconds without end. Because the label becomes active at once, Update does not
 * start a second coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Belvevik.Shared.Utility.Locale;
using System;

public class LoginGameHints : MonoBehaviour
{
	public UILabel _label;
	public UISprite _bg;
	public List< string > _locaKeys;
	public float _timeBetweenHints = 7f;
	
	/// <summary>
	/// Fisher–Yates shuffle in place, seeded from the current ticks cast to int; lists with 0 or 1
	/// items are left unchanged.
	/// </summary>
	public static void Shuffle<T>(List<T> list)  
	{  
		System.Random rng = new System.Random((int)System.DateTime.Now.Ticks);  
		int n = list.Count;  
		while (n > 1) {  
			n--;  
			int k = rng.Next(n + 1);  
			T value = list[k];  
			list[k] = list[n];  
			list[n] = value;  
		}  
	}
	
	void Start()
	{
		Shuffle(_locaKeys);
	}

	void Update()
	{
		// Searched by name on every frame.
		GameObject spinnerObj = GameObject.Find("SpinnerGroup");
		if(spinnerObj != null && spinnerObj.activeInHierarchy && !_label.gameObject.activeSelf)
		{
			StartCoroutine(ChangeText());
		}
	}
	
	IEnumerator ChangeText()
	{
		_label.gameObject.SetActive(true);
		_bg.gameObject.SetActive(true);
		var i = 0;
		while(true)
		{
			_label.text = L10NUtils.Localize(_locaKeys[i]);
			yield return new WaitForSeconds(_timeBetweenHints);
			// Wraps to the start: with 3 keys, index 2 moves to 0. At least one key is required,
			// because index 0 is read first.
			i = (i + 1) % _locaKeys.Count;
		}
	}
}
